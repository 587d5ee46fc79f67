/*
 * Response body of a first-login validation call, which carries the issued AppID and Token as XML
 * elements.
 */
using System.Xml.Serialization;
using OneV.HttpSDK;

namespace D9.Master.Models
{
    public class FirstLoginValidateResponse : AopResponse
    {
        [XmlElement("AppID")]
        public string AppID { get; set; }

        [XmlElement("Token")]
        public string Token { get; set; }
    }
}
