/*
 * Turns raw report cell values into display values, with one DataFormatter subclass per kind of
 * column. Format produces the value, and GetCustomFormat can supply a format pattern for what
 * Format returned. The date, number and drop-down formatters use the shared GetIsEmpty test to
 * show null, DBNull and empty strings as an empty string. The date and number formatters return
 * string inputs unchanged rather than reparsing them. NumberFormatter works in two steps: Format
 * rounds and scales the number, and GetCustomFormat builds the matching pattern with thousands
 * separator and percent sign.
 */
using System;

using Galbenia.Common;

namespace Galbenia.Web.UI.Report
{
    using Script;

    abstract class DataFormatter : IDataFormatter
    {
        public abstract object Format(object value);

        /// <summary>
        /// A null result means the value has no custom format.
        /// </summary>
        public virtual string GetCustomFormat(object value)
        {
            return null;
        }

        /// <summary>
        /// Only null, DBNull and the empty string count as empty. Whitespace and values of other
        /// types do not.
        /// </summary>
        internal static bool GetIsEmpty(object value)
        {
            if (value == null || value == DBNull.Value)
                return true;
            else if (value.GetType() == typeof(string) && string.IsNullOrEmpty((string)value))
                return true;
            return false;
        }
    }
    class ReplaceTextFormatter : DataFormatter
    {
        string replaceText;
        public ReplaceTextFormatter(string replaceText)
        {
            this.replaceText = replaceText;
        }

        /// <summary>
        /// The value is ignored: every cell shows the same fixed text.
        /// </summary>
        public override object Format(object value)
        {
            return replaceText;
        }
    }
    class DateTimeFormatter : DataFormatter
    {
        bool isDate;
        public DateTimeFormatter(bool isDate)
        {
            this.isDate = isDate;
        }

        /// <summary>
        /// Non-string values go through Convert.ToDateTime, which throws if the value can't be
        /// converted. isDate chooses date-only output or date and time.
        /// </summary>
        public override object Format(object value)
        {
            if (GetIsEmpty(value))
                return string.Empty;
            else if (value.GetType() == typeof(string))
                return value;
            else
            {
                DateTime t = Convert.ToDateTime(value);
                return t.ToString(isDate ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss");
            }
        }
    }
    class NumberUpperCaseFormatter : DataFormatter
    {
        int decimalDigits;
        NumberUpperCaseKind upperCaseKind;
        public NumberUpperCaseFormatter(int decimalDigits, NumberUpperCaseKind upperCaseKind)
        {
            this.decimalDigits = decimalDigits;
            this.upperCaseKind = upperCaseKind;
        }

        /// <summary>
        /// Empty-value handling is left to NumberUtils.GetUpperCase.
        /// </summary>
        public override object Format(object value)
        {
            return NumberUtils.GetUpperCase(value, decimalDigits, upperCaseKind);
        }
    }
    class NumberFormatter : DataFormatter
    {
        /// <summary>
        /// 小数位数
        /// </summary>
        int decimalDigits;
        /// <summary>
        /// 有效小数位数
        /// </summary>
        int decimalScale;
        /// <summary>
        /// 千位分隔符
        /// </summary>
        bool displayThousandSeperator;
        /// <summary>
        /// 是否百分数
        /// </summary>
        bool isPercent;

        public NumberFormatter(int decimalDigits, int decimalScale, bool displayThousandSeperator, bool isPercent)
        {
            this.decimalDigits = decimalDigits;
            this.decimalScale = decimalScale;
            this.displayThousandSeperator = displayThousandSeperator;
            this.isPercent = isPercent;
        }

        /// <summary>
        /// Rounds a nonzero number by formatting it and parsing it back. decimalDigits &gt; 0 fixes
        /// that many places, otherwise decimalScale caps them, and with neither the value is left
        /// as is. Example: 3.14159 with decimalDigits 2 gives "3.14" and then 3.14m. Zero skips
        /// rounding. Percents are then divided by 100, so 12.5 becomes 0.125, which a percent
        /// pattern shows as 12.5%.
        /// </summary>
        public override object Format(object value)
        {
            if (GetIsEmpty(value))
                return string.Empty;
            else if (value.GetType() == typeof(string))
                return value;
            else
            {
                decimal d = Convert.ToDecimal(value);
                if (d != 0)
                {
                    string format = null;
                    if (decimalDigits > 0)
                        format = "0." + new string('0', decimalDigits);
                    else if (decimalScale > 0)
                        format = "0." + new string('#', decimalScale);
                    if (format != null)
                        d = decimal.Parse(d.ToString(format));
                }
                if (isPercent)
                    d /= 100.0m;

                return d;
            }
        }

        /// <summary>
        /// Only decimals get a pattern, which matches the type Format returns for numbers. Zero
        /// gets "0". Other values get "0." (or "0,0." with the separator) followed by decimalDigits
        /// zeros, or by decimalScale '#' marks only when HasDecimal finds a fraction, and otherwise
        /// null. Percent appends "%", using "#" if nothing was built. Example: 0.125 with
        /// decimalScale 2 and isPercent gives "0.##%".
        /// </summary>
        public override string GetCustomFormat(object value)
        {
            if (value == null || value.GetType() != typeof(decimal))
                return null;

            decimal d = (decimal)value;
            string format = null;
            if (d != 0)
            {
                string s = displayThousandSeperator ? "0,0." : "0.";
                if (decimalDigits > 0)
                    format = s + new string('0', decimalDigits);
                else if (decimalScale > 0 && HasDecimal(d))
                    format = s + new string('#', decimalScale);
            }
            else
                format = "0";

            if (isPercent)
            {
                if (format == null)
                    format = "#";
                format += "%";
            }

            return format;
        }

        /// <summary>
        /// Scales percents by 100 to match the displayed number, then looks for a nonzero digit
        /// after '.' in the value's text. For example, 2.50 gives true and 2.00 gives false.
        /// </summary>
        private bool HasDecimal(decimal d)
        {
            if (isPercent)
                d *= 100.0m;

            string s = d.ToString();
            int n = s.IndexOf('.');
            int length = s.Length;
            if (n < 0 || n == (length - 1))
                return false;

            for (int i = n + 1; i < length; i++)
            {
                if (s[i] != '0')
                    return true;
            }
            return false;
        }
    }
    class DropDownFormatter : DataFormatter
    {
        IHashObject itemData;
        public DropDownFormatter(IHashObject itemData)
        {
            this.itemData = itemData;
        }

        /// <summary>
        /// Maps the value's string form to its display text through itemData. An unknown key or a
        /// null itemData shows an empty string. The cast expects item values to be strings.
        /// </summary>
        public override object Format(object value)
        {
            if (GetIsEmpty(value))
                return string.Empty;
            else
            {
                string s = value.ToString();
                return itemData != null && itemData.ContainsKey(s) ? (string)itemData[s] : string.Empty;
            }
        }
    }
}
