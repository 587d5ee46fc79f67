using System.Xml.Serialization;
using OneV.HttpSDK;
namespace D9.Model.Api
{
    /// <summary>
    /// TOP API: check response.
    /// </summary>
    public class CheckAccountInfoResponse : AopResponse
    {
        /// <summary>
        /// 系统提供
        /// </summary>
        [XmlElement("CustomerKey")]
        public string CustomerKey { get; set; }

        /// <summary>
        /// 应用ID
        /// </summary>
        [XmlElement("AppID")]
        public string AppID { get; set; }

        /// <summary>
        /// 用户数量
        /// </summary>
        [XmlElement("UserCount")]
        public string UserCount { get; set; }
        /// <summary>
        /// 到期时间,可返回null
        /// </summary>
        [XmlElement("ExpTime")]
        public string ExpTime { get; set; }

        /// <summary>
        /// 子系统可以不用返回
        /// </summary>
        [XmlElement("CreateTime")]
        public string CreateTime { get; set; }

        /// <summary>
        /// 调用令牌：MD5（Userkey或机器码 RTime customerkey,可返回null
        /// </summary>
        [XmlElement("Authorkey")]
        public string Authorkey { get; set; }

        /// <summary>
        /// 主板ID
        /// </summary>
        [XmlElement("Pcid")]
        public string Pcid { get; set; }

        /// <summary>
        /// 账套名称
        /// </summary>
        [XmlElement("ztname")]
        public string ZTName { get; set; }

        /// <summary>
        /// 授权公钥
        /// </summary>
        [XmlElement("PublicKey")]
        public string PublicKey { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [XmlElement("RTime")]
        public string RTime { get; set; }

        /// <summary>
        /// End time, paired with RTime as the start; kept as a raw string like the other dates.
        /// </summary>
        [XmlElement("ETime")]
        public string ETime { get; set; }

        /// <summary>
        /// 第三方帐套密码
        /// </summary>
        [XmlElement("ZTSecret")]
        public string ZTSecret { get; set; }
        /// <summary>
        /// 授权签名
        /// </summary>
        [XmlElement("SignData")]
        public string SignData { get; set; }

        /// <summary>
        /// 单据限额
        /// </summary>
        [XmlElement("UNumber")]
        public string UNumber { get; set; }
    }
}
