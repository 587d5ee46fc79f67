/*
 * Static accessors for the web store's database name, phone code and account set name, read from
 * appSettings on every access rather than cached.
 */
using System.Configuration;

namespace SoltaVel.CodeClass.WebClass.MethodClass
{
    /// <summary>
    /// 微商城（网页端）方法类的基类：本机的账套库、手机编码和账套名取自 Web.config 的 appSettings
    /// </summary>
    public class WebBaseClass
    {
        /// <summary>
        /// 账套数据库名（appSettings：DbName）
        /// </summary>
        public static string DbName
        {
            get { return Setting("DbName"); }
        }

        /// <summary>
        /// 本机的手机端编码（appSettings：D9PhoneCode）
        /// </summary>
        public static string D9PhoneCode
        {
            get { return Setting("D9PhoneCode"); }
        }

        /// <summary>
        /// 账套名称（appSettings：D9ZtName）
        /// </summary>
        public static string D9ZtName
        {
            get { return Setting("D9ZtName"); }
        }

        private static string Setting(string key)
        {
            // A missing key gives an empty string instead of null, so callers need no null check,
            // but a key that is set to empty looks the same as a missing one.
            return ConfigurationManager.AppSettings[key] ?? string.Empty;
        }
    }
}
