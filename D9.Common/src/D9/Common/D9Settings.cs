using System.Configuration;

namespace D9.Common
{
    /// <summary>
    /// 系统设置
    /// Values set once at application start, and the settings of Web.config the business code
    /// reads.
    /// </summary>
    public static class D9Settings
    {
        /// <summary>
        /// Whether the business caches are used; set at application start.
        /// </summary>
        public static bool EnableCache { get; set; }

        /// <summary>
        /// Style of the labels of required fields; set at application start.
        /// </summary>
        public static string LabelStyle { get; set; }

        /// <summary>
        /// Address of the licence service (appSettings "ApiUrl").
        /// </summary>
        public static string ApiUrl
        {
            get { return ConfigurationManager.AppSettings["ApiUrl"] ?? string.Empty; }
        }
    }
}
