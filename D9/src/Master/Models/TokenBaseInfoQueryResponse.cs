/*
 * Maps the XML reply of the token detail query: the token and its refresh code, when it expires
 * and when it was refreshed, and the product line and user it belongs to.
 */
using System;
using OneV.HttpSDK;
using System.Xml.Serialization;

namespace D9.Master.Models
{
    /// <summary>
    /// The properties Appid and Usercode differ in case from their elements AppID and UserCode; the
    /// XmlElement attributes, not the property names, decide the mapping.
    /// </summary>
    public class TokenBaseInfoQueryResponse:AopResponse
    {
        /// <summary>
        /// 获取授权成功时IS是授权码，获取失败该值为空
        /// </summary>
        [XmlElement("TokenCode")]
        public string TokenCode { get; set; }

        /// <summary>
        /// TOKEN失效时间
        /// </summary>
        [XmlElement("ExpTime")]
        public DateTime ExpTime { get; set; }

        /// <summary>
        /// TOKEN刷新时间
        /// </summary>
        [XmlElement("RefreshTime")]
        public DateTime RefreshTime { get; set; }

        /// <summary>
        /// 产品线ID
        /// </summary>
        [XmlElement("AppID")]
        public string Appid { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        [XmlElement("UserCode")]
        public string Usercode { get; set; }

        /// <summary>
        /// 刷新TOKEN代码
        /// </summary>
        [XmlElement("RefreshCode")]
        public string RefreshCode { get; set; }
    }
}
