/*
 * Request payload for setting a goods item's stock quantity in a shop. Every value is a string,
 * the quantity included, and each property maps to the same lowercase XML and JSON key. Callers
 * must format qty and hasprops themselves, because nothing here converts or checks them.
 */
using System.Xml.Serialization;
using D9.Interface.Model;
using Newtonsoft.Json;

namespace D9.Model.OSMgt
{
    /// <summary>
    /// 更新库存
    /// </summary>
    public class PtypeUpdateQty : IModel
    {

        #region Model

        private string eshopId;//购物商城ID
        private string numIid;//商品编号
        private string outerId;//商品编码
        /// <summary>
        /// A private field named Qty backs the lowercase property qty. The two names differ only by
        /// case, so be sure which one is meant when editing.
        /// </summary>
        private string Qty;//变更的库存数量
        private string hasProps;//是否有属性
        /// <summary>
        /// This field has no initializer, so skuid stays null unless it is set. In
        /// PtypeUpdateOuterID, by contrast, skuid starts as "0".
        /// </summary>
        private string Skuid;
        /// <summary>
        /// Skuid
        /// </summary>
        [XmlElement("skuid")]
        [JsonProperty("skuid")]
        public string skuid
        {
            get { return Skuid; }
            set { Skuid = value; }
        }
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
        /// 商品编码
        /// </summary>
        [XmlElement("outerid")]
        [JsonProperty("outerid")]
        public string Outerid
        {
            set { outerId = value; }
            get { return outerId; }
        }
        /// <summary>
        /// 变更的库存数量
        /// </summary>
        [XmlElement("qty")]
        [JsonProperty("qty")]
        public string qty
        {
            set { Qty = value; }
            get { return Qty; }
        }
        /// <summary>
        /// 是否有属性
        /// </summary>
        [XmlElement("hasprops")]
        [JsonProperty("hasprops")]
        public string hasprops
        {
            set { hasProps = value; }
            get { return hasProps; }
        }
        #endregion Model


    }
}
