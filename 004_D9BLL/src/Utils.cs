using System;
using System.Text;

namespace D9.BLL
{
    /// <summary>
    /// 页面公用方法：报表的默认日期、查询区间的起止时间，登录数据的 Base64 编码。
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// 当前日期（不含时间）
        /// </summary>
        public static DateTime GetCruDate()
        {
            return DateTime.Now.Date;
        }

        /// <summary>
        /// 本月月初
        /// </summary>
        public static DateTime GetCruMonthFirstDate()
        {
            DateTime today = GetCruDate();
            return new DateTime(today.Year, today.Month, 1);
        }

        /// <summary>
        /// 报表的默认日期：'B' 为开始日期（本月月初），'E' 为结束日期（今天）。
        /// </summary>
        public static DateTime getRepDate(char type)
        {
            switch (char.ToUpperInvariant(type))
            {
                case 'B':
                    return GetCruMonthFirstDate();
                case 'E':
                    return GetCruDate();
                default:
                    throw new ArgumentException("报表日期类型只能是 B（开始）或 E（结束）", "type");
            }
        }

        /// <summary>
        /// 取对应天的开始时间（00:00:00）
        /// </summary>
        public static DateTime GetStartDate(DateTime date)
        {
            return date.Date;
        }

        /// <summary>
        /// 取对应天的结束时间：23:59:59.997，SQL Server 的 datetime 在同一天内能表示的最后时刻。
        /// </summary>
        public static DateTime GetEndDate(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59, 997);
        }

        /// <summary>
        /// 把文本按指定编码转为 Base64（例如登录时在服务器间传递的用户数据）。
        /// </summary>
        public static string EncodeBase64(Encoding encoding, string source)
        {
            return Convert.ToBase64String(encoding.GetBytes(source ?? string.Empty));
        }

        /// <summary>
        /// 把 Base64 文本按指定编码还原。
        /// </summary>
        public static string DecodeBase64(Encoding encoding, string base64)
        {
            return encoding.GetString(Convert.FromBase64String(base64 ?? string.Empty));
        }
    }
}
