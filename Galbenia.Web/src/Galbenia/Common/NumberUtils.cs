/*
 * Converts numbers into Chinese capital numerals in a money form or a plain number form, and
 * offers small rounding and NaN helpers. GetUpperCase converts the input to decimal, rounds it and
 * splits integer and fractional digits. IntegerToUpper reads the integer part in four-digit groups
 * using the Digits, Units and Sections tables, collapsing runs of zeros into one.
 */
using System;
using System.Globalization;
using System.Text;

namespace Galbenia.Common
{
    /// <summary>
    /// 数字转大写的方式
    /// </summary>
    public enum NumberUpperCaseKind
    {
        /// <summary>
        /// 金额：壹佰贰拾叁元肆角伍分，没有角分时以“整”结尾。
        /// </summary>
        Money = 1,

        /// <summary>
        /// 数值：壹佰贰拾叁点肆伍。
        /// </summary>
        Number = 2
    }

    /// <summary>
    /// 数字辅助方法
    /// </summary>
    public static class NumberUtils
    {
        private static readonly string[] Digits = { "零", "壹", "贰", "叁", "肆", "伍", "陆", "柒", "捌", "玖" };
        private static readonly string[] Units = { "", "拾", "佰", "仟" };
        private static readonly string[] Sections = { "", "万", "亿", "万亿" };

        /// <summary>
        /// 四舍五入（中点远离零），保留 digits 位小数。
        /// </summary>
        public static decimal Round(decimal value, int digits)
        {
            // AwayFromZero makes 2.5 round to 3 and -2.5 to -3, where the default banker's
            // rounding gives 2 and -2.
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 是否为 double/float 的无穷大或 NaN。
        /// </summary>
        public static bool IsInfinityOrNaN(object value)
        {
            if (value is double)
            {
                double d = (double)value;
                return double.IsNaN(d) || double.IsInfinity(d);
            }
            if (value is float)
            {
                float f = (float)value;
                return float.IsNaN(f) || float.IsInfinity(f);
            }
            return false;
        }

        /// <summary>
        /// 数字转中文大写。null、DBNull 或非数字原样返回。
        /// 金额方式最多保留两位（角、分）。
        /// </summary>
        public static object GetUpperCase(object value, int decimalDigits, NumberUpperCaseKind kind)
        {
            if (value == null || value is DBNull) return value;
            decimal number;
            try
            {
                number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                // Values that cannot become a decimal, such as non-numeric strings, come back
                // unchanged rather than throwing.
                return value;
            }
            catch (InvalidCastException)
            {
                return value;
            }

            // Money allows at most jiao and fen, so 4 or -1 becomes 2; for Number a negative count
            // becomes 0.
            if (kind == NumberUpperCaseKind.Money && (decimalDigits > 2 || decimalDigits < 0)) decimalDigits = 2;
            if (decimalDigits < 0) decimalDigits = 0;
            number = Round(number, decimalDigits);

            StringBuilder sb = new StringBuilder();
            if (number < 0)
            {
                sb.Append("负");
                number = -number;
            }
            decimal integerPart = decimal.Truncate(number);
            // Formatting with exactly decimalDigits places keeps leading zeros: 0.05 with 2 digits
            // gives "0.05", so fractionDigits is "05" and its first character is the jiao digit.
            string fraction = (number - integerPart).ToString("F" + decimalDigits, CultureInfo.InvariantCulture);
            string fractionDigits = decimalDigits > 0 ? fraction.Substring(fraction.IndexOf('.') + 1) : string.Empty;

            if (kind == NumberUpperCaseKind.Money)
            {
                bool hasFraction = fractionDigits.Trim('0').Length > 0;
                // The yuan part is left out only when there is a fraction and no integer part. So
                // 0.05 gives 伍分, 0 gives 零元整 and 123 gives 壹佰贰拾叁元整.
                if (integerPart > 0 || !hasFraction)
                    sb.Append(IntegerToUpper(integerPart)).Append("元");
                if (!hasFraction)
                {
                    sb.Append("整");
                }
                else
                {
                    int jiao = fractionDigits[0] - '0';
                    int fen = fractionDigits.Length > 1 ? fractionDigits[1] - '0' : 0;
                    if (jiao > 0) sb.Append(Digits[jiao]).Append("角");
                    else if (integerPart > 0) sb.Append("零");
                    if (fen > 0) sb.Append(Digits[fen]).Append("分");
                }
            }
            else
            {
                sb.Append(IntegerToUpper(integerPart));
                // Trailing zeros are dropped, so 123.450 with 3 digits reads 壹佰贰拾叁点肆伍 and 5.00
                // reads just 伍.
                string trimmed = fractionDigits.TrimEnd('0');
                if (trimmed.Length > 0)
                {
                    sb.Append("点");
                    foreach (char c in trimmed) sb.Append(Digits[c - '0']);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 非负整数转大写，按四位一节（万、亿）读，节内和节间的零只读一个。
        /// </summary>
        private static string IntegerToUpper(decimal value)
        {
            if (value == 0) return Digits[0];
            string text = value.ToString("0", CultureInfo.InvariantCulture);
            StringBuilder sb = new StringBuilder();
            // Groups are counted from the right: "10005" has two, "1" then "0005".
            int sectionCount = (text.Length + 3) / 4;
            bool pendingZero = false;
            for (int s = 0; s < sectionCount; s++)
            {
                int end = text.Length - (sectionCount - 1 - s) * 4;
                int start = Math.Max(0, end - 4);
                string section = text.Substring(start, end - start);
                bool sectionHasValue = false;
                for (int i = 0; i < section.Length; i++)
                {
                    int d = section[i] - '0';
                    int unit = section.Length - 1 - i;
                    if (d == 0)
                    {
                        // A zero is remembered only once something has been written, so leading
                        // zeros vanish. A run of zeros, even one crossing groups, produces a
                        // single 零 before the next nonzero digit, so "10005" gives 壹万零伍.
                        pendingZero = sb.Length > 0;
                        continue;
                    }
                    if (pendingZero) sb.Append(Digits[0]);
                    pendingZero = false;
                    sb.Append(Digits[d]).Append(Units[unit]);
                    sectionHasValue = true;
                }
                int sectionIndex = sectionCount - 1 - s;
                // A group of all zeros gets no group word, and group positions beyond the table's
                // end reuse its last entry.
                if (sectionHasValue && sectionIndex > 0) sb.Append(Sections[Math.Min(sectionIndex, Sections.Length - 1)]);
            }
            return sb.ToString();
        }
    }
}
