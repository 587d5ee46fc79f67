using D9.Interface.Model;

namespace D9.Model.Api
{
    /// <summary>
    /// 服务器登记
    /// </summary>
    public class ServerRegisterModel : IModel
    {
        /// <summary>
        /// 服务器ID
        /// </summary>
        public string ServerID { get; set; }
        /// <summary>
        /// 服务器域名
        /// </summary>
        public string DoMainName { get; set; }
        /// <summary>
        /// 服务器vkey
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// servkey
        /// </summary>
        public string ServerKey { get; set; }
        /// <summary>
        /// 最后访问时间
        /// </summary>
        public string Lasttime { get; set; }
        /// <summary>
        /// 普通授权码
        /// </summary>
        public string GenSign { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string states { get; set; }
        /// <summary>
        ///登录验证加密
        /// </summary>
        public string encrykey { get; set; }
        /// <summary>
        /// 锁串号
        /// </summary>
        public string uuid { get; set; }
        /// <summary>
        /// 正式授权码
        /// </summary>
        public string linsencekey { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string version { get; set; }
        /// <summary>
        /// API版本
        /// </summary>
        public string APIVersion { get; set; }
    }
}
