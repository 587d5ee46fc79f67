/*
 * Request payload for changing a goods item's outer code in a shop, optionally for a single
 * variant. eshopid, numiid, outerid, props and skuid each map to the identical XML and JSON key.
 * The properties are lowercase to match those keys.
 */
using System;
using System.Xml.Serialization;
using D9.Interface.Model;
using Newtonsoft.Json;

namespace D9.Model.OSMgt
{
    /// <summary>
    /// 类PtypeUpdateOuterID 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    public class PtypeUpdateOuterID : IModel
    {
        #region Model

        private string eshopId;//购物商城ID
        private string numIid;//商品编号
        private string outerId;//新的商品编码
        private string properties;//变更的属性
        /// <summary>
        /// This is the only field with an initializer. skuid starts as the string "0" rather than
        /// null and keeps that value unless a caller or a payload sets it.
        /// </summary>
        private string skuId = "0";//变更的skuid





        /// <summary>
        /// 购物商城ID
        /// </summary>
        [XmlElement("eshopid")]
        [JsonProperty("eshopid")]
        public string eshopid
        {
            set { eshopId = value; }
            get { return eshopId; }
        }
        /// <summary>
        /// 商品编号
        /// </summary>
        [XmlElement("numiid")]
        [JsonProperty("numiid")]
        public string numiid
        {
            set { numIid = value; }
            get { return numIid; }
        }
        /// <summary>
        /// 新的商品编码
        /// </summary>
        [XmlElement("outerid")]
        [JsonProperty("outerid")]
        public string outerid
        {
            set { outerId = value; }
            get { return outerId; }
        }
        /// <summary>
        /// 变更的属性
        /// </summary>
        [XmlElement("props")]
        [JsonProperty("props")]
        public string props
        {
            // The props key reads and writes the field named properties, so a search for a props
            // field finds nothing.
            set { properties = value; }
            get { return properties; }
        }
        /// <summary>
        /// 变更的skuid
        /// </summary>
        [XmlElement("skuid")]
        [JsonProperty("skuid")]
        public string skuid
        {
            set { skuId = value; }
            get { return skuId; }
        }
        #endregion Model
    }
}
