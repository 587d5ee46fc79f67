using System;
using D9.Interface.Model;

namespace D9.Model.D9Master
{
    /// <summary>
    /// 自有服务器列表
    /// </summary>
    [Serializable]
    public class ServersRegist : IModel
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int ServerID { get; set; }

        /// <summary>
        /// 域名
        /// </summary>
        public string DoMainName { get; set; }

        /// <summary>
        /// 应用程序标识
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 服务器KEY,类似许可证
        /// </summary>
        public string ServerKey { get; set; }

        /// <summary>
        /// 最后登录
        /// </summary>
        public DateTime Lasttime { get; set; }

        /// <summary>
        /// 密钥
        /// </summary>
        public string Encrykey { get; set; }

        /// <summary>
        /// 站点KEY
        /// </summary>
        //站点KEY，为客户给服务器分配的加密密钥，用于生成许可证
        public string Linsencekey { get; set; }

        /// <summary>
        /// 应用程序版本
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// RefreshCode
        /// </summary>
        public string RefreshCode { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpTime { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime RefreshTime { get; set; }

    }
}
