using System;
using D9.Interface.Model;

namespace D9.Model.D9Master
{
    /// <summary>
    /// 信息发送记录
    /// </summary>
    [Serializable]
    public class SendMessageModel : IModel
    {
        /// <summary>
        /// 发送人ID
        /// </summary>
        public int SenderID { get; set; }

        /// <summary>
        /// 信息
        /// </summary>
        public string MessageInfo { get; set; }

        /// <summary>
        /// 经销商信息
        /// </summary>
        public string ZTInfo { get; set; }

        /// <summary>
        /// 发送日期
        /// </summary>
        public DateTime SendDate { get; set; }
    }
}
