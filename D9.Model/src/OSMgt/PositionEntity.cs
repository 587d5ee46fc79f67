/*
 * Carries a storage position (its code, its name and its warehouse code) for XML or JSON exchange.
 * XmlElement and JsonProperty give each property the same lowercase key in both formats.
 */
using System;
using System.Xml.Serialization;
using D9.Interface.Model;
using Newtonsoft.Json;

namespace D9.Model.OSMgt
{
    [Serializable]
    public class PositionEntity : IModel
    {

        #region Model
        /// <summary>
        /// None of these fields has an initializer, so each stays null until a caller or a payload
        /// sets it.
        /// </summary>
        private string outerid;//库位编码
        private string ktypeouterid;//仓库编码
        private string position;//库位名称
        private bool isDelete;


        /// <summary>
        /// 库位编码
        /// </summary>
        [XmlElement("outerid")]
        [JsonProperty("outerid")]
        public string OuterId
        {
            set { outerid = value; }
            get { return outerid; }
        }

        /// <summary>
        /// 库位名称
        /// </summary>
        [XmlElement("position")]
        [JsonProperty("position")]
        public string Position
        {
            set { position = value; }
            get { return position; }
        }
        /// <summary>
        /// 仓库编码
        /// </summary>
        [XmlElement("ktypeouterid")]
        [JsonProperty("ktypeouterid")]
        public string KtypeOuterid
        {
            // The key ktypeouterid is fixed by the attributes, so renaming the property does not
            // change the wire format.
            set { ktypeouterid = value; }
            get { return ktypeouterid; }
        }

       
        #endregion Model
    }
}
