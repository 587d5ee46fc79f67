using D9.Interface.Model;

namespace D9.Model.Api
{
    /// <summary>
    /// 双机热备实体
    /// </summary>
    public class LinkPath_Model : IModel
    {
        /// <summary>
        /// 双机热备
        /// </summary>
        public string[] linkpath { get; set; }
        /// <summary>
        /// 服务器ID
        /// </summary>
        public int serverid { get; set; }
    }
}
