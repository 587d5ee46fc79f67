/*
 * Formats a date value for display with the invariant culture. Null or DBNull gives an empty
 * string, and a value exactly at midnight gives only year-month-day. Any other time of day adds
 * hours, minutes and seconds in 24-hour form.
 */
using System;
using System.Globalization;

namespace Galbenia.Common
{
    /// <summary>
    /// 日期辅助方法
    /// </summary>
    public static class DateUtils
    {
        /// <summary>
        /// 界面上 "MinValue" 表示的最小年份。
        /// </summary>
        public const int DateYearMinValue = 1900;

        /// <summary>
        /// 日期时间转成字符串：没有时间部分时为 yyyy-MM-dd，否则为 yyyy-MM-dd HH:mm:ss。
        /// </summary>
        public static string DateTimeToStr(object value)
        {
            if (value == null || value is DBNull) return string.Empty;
            // Strings are parsed with the invariant culture, and values that cannot convert throw
            // from Convert.ToDateTime.
            DateTime t = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            return t.TimeOfDay == TimeSpan.Zero
                ? t.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                : t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
