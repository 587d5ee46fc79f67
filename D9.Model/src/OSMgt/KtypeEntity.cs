/*
 * Serializable record like EtypeEntity but without a user code, holding an ID, full name and
 * delete flag, each backed by a private field and serialized under a fixed lowercase XML and JSON
 * name.
 */
using System;
using System.Xml.Serialization;
using D9.Interface.Model;
using Newtonsoft.Json;

namespace D9.Model.OSMgt
{
    [Serializable]
    public class KtypeEntity : IModel
    {
        private string typeId;
        [XmlElement("typeid"), JsonProperty("typeid")]
        public string typeid
        {
            get { return this.typeId; }
            set { this.typeId = value; }
        }
        private string fullName;
        [XmlElement("fullname"), JsonProperty("fullname")]
        public string fullname
        {
            get { return this.fullName; }
            set { this.fullName = value; }
        }
        /// <summary>
        /// When isdelete is missing from the input, it keeps its default of false.
        /// </summary>
        private bool isDelete;
        [XmlElement("isdelete"), JsonProperty("isdelete")]
        public bool isdelete
        {
            get { return this.isDelete; }
            set { this.isDelete = value; }
        }
    }
}
