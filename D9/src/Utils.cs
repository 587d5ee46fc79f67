/*
 * Static helpers for report pages. They give the default date range (first of the month to today)
 * and the start and end of a day for queries, convert text to and from Base64 in a given encoding,
 * and add unit-conversion columns to report rows. ConvfactorData sorts each row's three units with
 * SortUnits, counts the named ones, then builds the ratio text with FactorText and the split
 * quantity with SplitQty. All dates come from the local clock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using D9.Common;

namespace D9
{
    /// <summary>
    /// 页面公用方法：报表的默认日期、查询区间的起止时间，登录数据的 Base64 编码，报表行的单位换算显示。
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
            // Case is ignored, so 'b' also gives the first of the month. Any other character
            // throws ArgumentException.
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
            // SQL Server datetime stores time in steps of 1/300 second, so .998 and .999 would
            // round up to midnight of the next day.
            return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59, 997);
        }

        /// <summary>
        /// 查询的结束时间：日期类型 0（正常日期）原样传递，其它（实时日期）加一秒。
        /// </summary>
        /// <param name="date">结束时间</param>
        /// <param name="dateType">日期类型</param>
        public static DateTime DoEndDate(DateTime date, int dateType)
        {
            // For example, with dateType 1, 10:00:00 becomes 10:00:01.
            return dateType == 0 ? date : date.AddSeconds(1);
        }

        /// <summary>
        /// 按指定编码把文本转成Base64（多服务器登录时随地址传递登录信息）
        /// </summary>
        /// <param name="encoding">文本的编码</param>
        /// <param name="source">原文</param>
        public static string EncodeBase64(Encoding encoding, string source)
        {
            // A null source is encoded as an empty string, which gives "".
            return Convert.ToBase64String(encoding.GetBytes(source ?? string.Empty));
        }

        /// <summary>
        /// EncodeBase64的逆运算：Base64还原成指定编码的文本
        /// </summary>
        /// <param name="encoding">文本的编码</param>
        /// <param name="result">Base64文本</param>
        public static string DecodeBase64(Encoding encoding, string result)
        {
            // A null input gives ""; text that is not valid Base64 throws FormatException.
            return encoding.GetString(Convert.FromBase64String(result ?? string.Empty));
        }
        /// <summary>
        /// 计算换算关系显示及辅助数量（与单据页面的同名方法同一规则）：每行的三个单位
        /// （Unit1..3、Convfactor1..3）按换算系数由大到小排列，ConvfactorShow 为 "1箱=6盒=24个"，
        /// AuQty 为计价数量 BSQty 拆成各单位的数量，如 59 个为 "2箱1盒5个"，负数前加 "-"。
        /// </summary>
        /// <param name="dt">报表过程返回的行</param>
        /// <returns>加上 ConvfactorShow、AuQty 两列的同一张表</returns>
        public static DataTable ConvfactorData(DataTable dt)
        {
            // The columns are added to the caller's table itself. Calling this twice on the same
            // table throws, because the columns already exist.
            dt.Columns.Add("ConvfactorShow", typeof(string));
            dt.Columns.Add("AuQty", typeof(string));
            foreach (DataRow dr in dt.Rows)
            {
                var units = new List<KeyValuePair<string, decimal>>();
                for (int i = 1; i <= 3; i++)
                {
                    // Each row must have Unit1..3, Convfactor1..3 and BSQty. A DBNull factor makes
                    // Convert.ToDecimal throw.
                    units.Add(new KeyValuePair<string, decimal>(dr["Unit" + i].ToString(), Convert.ToDecimal(dr["Convfactor" + i])));
                }
                SortUnits(units);
                // 有几个单位：第二、三单位名称为空时不算
                int count = units[1].Key == "" && units[2].Key == "" ? 1 : (units[2].Key == "" ? 2 : 3);

                StringBuilder show = new StringBuilder("1" + units[0].Key);
                for (int i = 1; i < count; i++)
                {
                    // Each ratio is the largest factor divided by this unit's factor. For example,
                    // 24/4 = 6 and 24/1 = 24 give "1箱=6盒=24个". A counted unit with factor 0 throws
                    // DivideByZeroException.
                    show.Append("=").Append(FactorText(units[0].Value / units[i].Value)).Append(units[i].Key);
                }
                dr["ConvfactorShow"] = show.ToString();

                decimal qty = Convert.ToDecimal(dr["BSQty"]);
                // The absolute value is split and the sign is put in front. For example, -59 gives
                // "-" followed by the text for 59.
                dr["AuQty"] = qty < 0 ? "-" + SplitQty(-qty, units, count) : SplitQty(qty, units, count);
            }
            return dt;
        }

        /// <summary>
        /// 按换算系数由大到小排列单位；名称为空的单位不往前换
        /// </summary>
        private static void SortUnits(List<KeyValuePair<string, decimal>> units)
        {
            // Each position i takes the largest named factor found after it by swapping. An
            // unnamed unit can be swapped backwards but never forwards, so named units gather at
            // the front.
            for (int i = 0; i < units.Count; i++)
            {
                for (int j = i + 1; j < units.Count; j++)
                {
                    if (units[j].Key != "" && units[i].Value < units[j].Value)
                    {
                        var bigger = units[j];
                        units[j] = units[i];
                        units[i] = bigger;
                    }
                }
            }
        }

        /// <summary>
        /// 换算比例最多两位小数，整数不带小数点
        /// </summary>
        private static string FactorText(decimal factor)
        {
            // For example, 6 prints as "6" and 2.5 prints as "2.5".
            return factor.ToString("#.##").TrimEnd('.');
        }

        /// <summary>
        /// 数量拆成各单位：前面的单位取整数个，最后一个单位取余下的数（不足一个时保留4位小数）；
        /// 只有一个单位时直接是数量除以换算系数
        /// </summary>
        private static string SplitQty(decimal qty, List<KeyValuePair<string, decimal>> units, int count)
        {
            if (count == 1)
            {
                // The result is not rounded. For example, 59 with a single factor of 24 gives the
                // full decimal quotient.
                return (qty / units[0].Value) + units[0].Key;
            }
            StringBuilder text = new StringBuilder();
            decimal rest = qty;
            for (int i = 0; i < count; i++)
            {
                // For example, 59 with factors 24, 4, 1 goes like this: 59/24 gives whole 2 (2箱)
                // and leaves 11; 11/4 gives whole 2 (2盒) and leaves 3; then 3/1 gives 3 (3个). The
                // result is "2箱2盒3个".
                decimal part = rest / units[i].Value;
                decimal whole = Math.Truncate(part);
                if (i < count - 1)
                {
                    // A higher unit with zero whole parts is left out, so 5 with the factors above
                    // gives just "5个". A quantity of 0 gives an empty string.
                    if (whole != 0)
                    {
                        text.Append(whole).Append(units[i].Key);
                    }
                    rest -= units[i].Value * whole;
                }
                else if (whole != 0)
                {
                    // For the last unit, the full quotient is appended unrounded once it reaches
                    // at least one unit. For example, a remainder of 3.5 with factor 1 gives
                    // "3.5个".
                    text.Append(part).Append(units[i].Key);
                }
                else if (part != 0)
                {
                    text.Append(Math_D9.roundTo(part, 4)).Append(units[i].Key);
                }
            }
            return text.ToString();
        }
    }
}
