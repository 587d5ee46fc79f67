/*
 * Holds registration data. RegistryResponse maps the XML elements of a registration reply: a
 * sub-status code and message, plus license, key and date values, all kept as text.
 * RegistrySignModel groups the values that identify an installation and its account set.
 */
using System.Xml.Serialization;
using OneV.HttpSDK;

namespace D9.Master.Models
{
    public class RegistryResponse : AopResponse
    {
        [XmlElement("Sub_Code")]
        public int Sub_Code { get; set; }

        [XmlElement("Sub_Msg")]
        public string Sub_Msg { get; set; }

        [XmlElement("AppID")]
        public string AppID { get; set; }

        [XmlElement("CompanyName")]
        public string CompanyName { get; set; }

        [XmlElement("UserNum")]
        public string UserNum { get; set; }

        /// <summary>
        /// ExpiringDate, CreatDate, RTime and ETime are kept as raw strings, so callers must parse
        /// them themselves.
        /// </summary>
        [XmlElement("ExpiringDate")]
        public string ExpiringDate { get; set; }

        [XmlElement("AuthorKey")]
        public string AuthorKey { get; set; }

        [XmlElement("PublickKey")]
        public string PublickKey { get; set; }

        [XmlElement("CustomerID")]
        public string CustomerID { get; set; }

        [XmlElement("LinsenceKey")]
        public string LinsenceKey { get; set; }

        [XmlElement("CreatDate")]
        public string CreatDate { get; set; }

        [XmlElement("RTime")]
        public string RTime { get; set; }

        [XmlElement("ETime")]
        public string ETime { get; set; }

        [XmlElement("ZTSecret")]
        public string ZTSecret { get; set; }

        [XmlElement("SignData")]
        public string SignData { get; set; }

        [XmlElement("UNumber")]
        public string UNumber { get; set; }
    }

    /// <summary>
    /// Plain data carrier with no XML mapping. First.AccountActive builds a dictionary with some of
    /// the same key names: RegistrationCode, CustomerKey, DBName and ZTCode.
    /// </summary>
    public class RegistrySignModel
    {
        public string RegistrationCode { get; set; }
        public string CustomerKey { get; set; }
        public string ServerName { get; set; }
        public string SiteName { get; set; }
        public string DBName { get; set; }
        public string ZTCode { get; set; }
        public string ConnString { get; set; }
        public string UUID { get; set; }
    }
    
}
