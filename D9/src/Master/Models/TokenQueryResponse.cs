/*
 * Maps the reply of Api.Get.Token, whose only field is the issued TokenCode.
 */
using System.Xml.Serialization;
using OneV.HttpSDK;

namespace D9.Master.Models
{
    public class TokenQueryResponse:AopResponse
    {

        [XmlElement("TokenCode")]
        public string TokenCode { get; set; }

    }
}
