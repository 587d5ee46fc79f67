/*
 * Describes one goods item as it is exchanged in XML or JSON. Each property wraps a private field
 * and carries matching XmlElement and JsonProperty names, so both serializers use the same
 * lowercase keys. Price, unit conversions and codes travel as text, while the stop and delete
 * flags are integers. Variants are listed in Skus as PtypeProps items, each with its own code,
 * barcode and delete flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace D9.Model.OSMgt
{
    #region PtypeEntity
    /// <summary>
    /// 实体类PtypeEntity 。(属性说明自动提取数据库字段的描述信息)
    /// </summary>
    [Serializable]
    public class PtypeEntity : Interface.Model.IModel
    {
        #region Model
        private string fullname;//商品名称
        private string name;//简称
        private string outerid;//商品编码
        private string usercode;//卖家编码
        /// <summary>
        /// The price is kept as text, so any numeric use has to parse it, and nothing here checks
        /// for an empty or malformed value.
        /// </summary>
        private string price;//售价
        private string type;//基本单位
        private string standard;//规格
        private string area;//国家
        private string unit;//单位
        private string unit1;//箱规单位
        private string unit2;//中包装单位
        /// <summary>
        /// Both conversion rates are also text, such as "12", and nothing here validates or
        /// converts them.
        /// </summary>
        private string unitrate1;//箱规换算
        private string unitrate2;//中包装单位换算
        /// <summary>
        /// A payload that lacks these integer flags leaves them at 0, while the string fields stay
        /// null.
        /// </summary>
        private int isstop;//禁用
        private int isdelete;//删除
        /// <summary>
        /// This field has no initializer, so Skus is null unless the payload contains a skus array
        /// or a caller assigns a list.
        /// </summary>
        private List<PtypeProps> skus;//商品属性


        /// <summary>
        /// 商品名称
        /// </summary>
        [XmlElement("fullname")]
        [JsonProperty("fullname")]
        public string FullName
        {
            set { fullname = value; }
            get { return fullname; }
        }
        /// <summary>
        /// 简称
        /// </summary>
        [XmlElement("name")]
        [JsonProperty("name")]
        public string Name
        {
            set { name = value; }
            get { return name; }
        }

        /// <summary>
        /// 基本单位
        /// </summary>
        [XmlElement("type")]
        [JsonProperty("type")]
        public string Type
        {
            set { type = value; }
            get { return type; }
        }
        /// <summary>
        /// 规格
        /// </summary>
        [XmlElement("standard")]
        [JsonProperty("standard")]
        public string Standard
        {
            set { standard = value; }
            get { return standard; }
        }
        /// <summary>
        /// 国家
        /// </summary>
        [XmlElement("area")]
        [JsonProperty("area")]
        public string Area
        {
            set { area = value; }
            get { return area; }
        }
        /// <summary>
        /// 单位
        /// </summary>
        [XmlElement("unit")]
        [JsonProperty("unit")]
        public string Unit
        {
            set { unit = value; }
            get { return unit; }
        }

        /// <summary>
        /// 箱规单位
        /// </summary>
        [XmlElement("unit1")]
        [JsonProperty("unit1")]
        public string Unit1
        {
            set { unit1 = value; }
            get { return unit1; }
        }

        /// <summary>
        /// 中包装单位
        /// </summary>
        [XmlElement("unit2")]
        [JsonProperty("unit2")]
        public string Unit2
        {
            set { unit2 = value; }
            get { return unit2; }
        }

        /// <summary>
        /// 箱规换算
        /// </summary>
        [XmlElement("unitrate1")]
        [JsonProperty("unitrate1")]
        public string Unitrate1
        {
            set { unitrate1 = value; }
            get { return unitrate1; }
        }

        /// <summary>
        /// 中包装单位换算
        /// </summary>
        [XmlElement("unitrate2")]
        [JsonProperty("unitrate2")]
        public string Unitrate2
        {
            set { unitrate2 = value; }
            get { return unitrate2; }
        }



        /// <summary>
        /// 商品编码
        /// </summary>
        [XmlElement("outerid")]
        [JsonProperty("outerid")]
        public string OuterId
        {
            // OuterId carries the item-level goods code. Each PtypeProps in Skus carries its own
            // OuterId for its variant.
            set { outerid = value; }
            get { return outerid; }
        }
        /// <summary>
        /// 供应商编号
        /// </summary>
        [XmlElement("usercode")]
        [JsonProperty("usercode")]
        public string UserCode
        {
            set { usercode = value; }
            get { return usercode; }
        }
        /// <summary>
        /// 售价
        /// </summary>
        [XmlElement("price")]
        [JsonProperty("price")]
        public string Price
        {
            set { price = value; }
            get { return price; }
        }
        /// <summary>
        /// 是否禁用
        /// </summary>
        [XmlElement("isstop")]
        [JsonProperty("isstop")]
        public int isStop
        {
            // The XML and JSON keys are fixed by the attributes, so the casing of property names
            // such as isStop and isDelete does not affect the wire format.
            set { isstop = value; }
            get { return isstop; }
        }
        /// <summary>
        /// 是否删除
        /// </summary>
        [XmlElement("isdelete")]
        [JsonProperty("isdelete")]
        public int isDelete
        {
            set { isdelete = value; }
            get { return isdelete; }
        }

        /// <summary>
        /// skus
        /// </summary>
        [XmlArray("skus")]
        [JsonProperty("skus")]
        [XmlArrayItem("sku")]
        public List<PtypeProps> Skus
        {
            // In XML, XmlArray and XmlArrayItem nest the variants as a skus element holding one
            // sku element per variant. In JSON the same data is a plain skus array of objects.
            set { skus = value; }
            get { return skus; }
        }
        #endregion Model
    }

    #endregion
}
