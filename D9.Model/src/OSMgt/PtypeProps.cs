/*
 * Describes one variant of a goods item and is nested in PtypeEntity.Skus. Each property wraps a
 * private field, and the attributes fix its lowercase XML and JSON key, so an instance reads the
 * same from either format.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace D9.Model.OSMgt
{
    /// <summary>
    ///  ptypeProps
    /// </summary>
    [Serializable]
    public class PtypeProps
    {
        #region Model
        private string skuname;//尺寸
        private string outerid;//商品编码
        private string barcode;//条形码
        /// <summary>
        /// IsDelete is an int, so a variant without the key deserializes as 0, while the string
        /// fields stay null.
        /// </summary>
        private int isdelete;

        /// <summary>
        /// 属性名称
        /// </summary>
        [XmlElement("skuname")]
        [JsonProperty("skuname")]
        public string SkuName
        {
            set { skuname = value; }
            get { return skuname; }
        }
        /// <summary>
        /// 商品编号
        /// </summary>
        [XmlElement("outerid")]
        [JsonProperty("outerid")]
        public string OuterId
        {
            set { outerid = value; }
            get { return outerid; }
        }

        /// <summary>
        /// 商家编码
        /// </summary>
        [XmlElement("barcode")]
        [JsonProperty("barcode")]
        public string BarCode
        {
            // The barcode key maps to BarCode, separate from OuterId, so a variant can carry both.
            set { barcode = value; }
            get { return barcode; }
        }

        /// <summary>
        /// 是否删除
        /// </summary>
        [XmlElement("isdelete")]
        [JsonProperty("isdelete")]
        public int IsDelete
        {
            set { isdelete = value; }
            get { return isdelete; }
        }
        #endregion Model

    }
}
