using System;
using System.Xml.Serialization;
using OneV.HttpSDK;

namespace D9.Model.SysSet
{
    /// <summary>
    /// 授权信息回复
    /// </summary>
    public class CheckAuthorizationInfoResponse : AopResponse
    {
        /// <summary>
        /// 客户密钥
        /// </summary>
        [XmlElement("CustomerKey")]
        public string CustomerKey { get; set; }

        /// <summary>
        /// AppID
        /// </summary>
        [XmlElement("AppID")]
        public string AppID { get; set; }

        /// <summary>
        /// 授权用户数
        /// </summary>
        [XmlElement("UserCount")]
        public string UserCount { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        [XmlElement("ExpTime")]
        public DateTime ExpTime { get; set; }

        /// <summary>
        /// 授权创建时间
        /// </summary>
        [XmlElement("CreateTime")]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        [XmlElement("Authorkey")]
        public string Authorkey { get; set; }

        /// <summary>
        /// PCID
        /// </summary>
        [XmlElement("Pcid")]
        public string Pcid { get; set; }
    }
}
