/*
 * Reads appSettings values through ConfigurationManager and turns them into typed values. GetInt
 * and GetBool both go through GetString and use the caller's default when the value is missing or
 * whitespace. When the text cannot be converted, they throw ConfigurationErrorsException, naming
 * the key and the raw text.
 */
using System;
using System.Configuration;
using System.Globalization;

namespace Galbenia.Configuration
{
    /// <summary>
    /// 读取配置文件 appSettings 节中的设置。每次调用都重新读取，修改配置后即时生效。
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// 设置的原始文字；没有该设置时为 null。
        /// </summary>
        public static string GetString(string key)
        {
            if (key == null) throw new ArgumentNullException("key");
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 整数设置；没有或为空白时返回 defaultValue，不是整数时抛出 <see cref="ConfigurationErrorsException"/>。
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            string text = GetString(key);
            if (string.IsNullOrWhiteSpace(text)) return defaultValue;
            int value;
            // The text is trimmed and parsed with the invariant culture and integer style, so " 42
            // " gives 42, while "1,000" or "4.2" throws.
            if (!int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                throw new ConfigurationErrorsException(string.Format("配置项“{0}”的值“{1}”不是整数", key, text));
            return value;
        }

        /// <summary>
        /// 布尔设置：true/false（忽略大小写）或 1/0；没有或为空白时返回 defaultValue，其它值抛出
        /// <see cref="ConfigurationErrorsException"/>。
        /// </summary>
        public static bool GetBool(string key, bool defaultValue = false)
        {
            string text = GetString(key);
            if (string.IsNullOrWhiteSpace(text)) return defaultValue;
            text = text.Trim();
            // The digit forms are checked before bool.TryParse, which accepts only true and false
            // text. For example, " 1 " becomes true after trimming.
            if (text == "1") return true;
            if (text == "0") return false;
            bool value;
            if (!bool.TryParse(text, out value))
                throw new ConfigurationErrorsException(string.Format("配置项“{0}”的值“{1}”不是布尔值", key, text));
            return value;
        }
    }
}
