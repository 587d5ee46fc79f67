/*
 * Request model for fetching a token, serialized with lower-case XML element names for the
 * security key, password, URL and machine ID.
 */
using OneV.HttpSDK;
using System.Xml.Serialization;

namespace D9.Master.Models
{
    public class TokenQueryModel : AopObject
    {
        [XmlElement("securitykey")]
        public string SecurityKey { get; set; }

        [XmlElement("securitypwd")]
        public string SecurityPwd { get; set; }

        [XmlElement("url")]
        public string Url { get; set; }

        [XmlElement("pcid")]
        public string PCID { get; set; }
    }
}
