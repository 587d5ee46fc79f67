/*
 * Serializable record with a type ID, user code, full name and delete flag, each property wrapping
 * a private field and bound to the same lowercase name for both XML and Json.NET.
 */
using System;
using System.Xml.Serialization;
using D9.Interface.Model;
using Newtonsoft.Json;

namespace D9.Model.OSMgt
{
    [Serializable]
    public class EtypeEntity : IModel
    {
        private string typeId;
        /// <summary>
        /// The attributes fix the XML element and JSON key, so renaming a property or its field
        /// does not change the serialized name.
        /// </summary>
        [XmlElement("typeid"), JsonProperty("typeid")]
        public string typeid
        {
            get { return this.typeId; }
            set { this.typeId = value; }
        }
        private string userCode;
        [XmlElement("usercode"), JsonProperty("usercode")]
        public string usercode
        {
            get { return this.userCode; }
            set { this.userCode = value; }
        }
        private string fullName;
        [XmlElement("fullname"), JsonProperty("fullname")]
        public string fullname
        {
            get { return this.fullName; }
            set { this.fullName = value; }
        }
        private bool isDelete;
        [XmlElement("isdelete"), JsonProperty("isdelete")]
        public bool isdelete
        {
            get { return this.isDelete; }
            set { this.isDelete = value; }
        }
    }
}
