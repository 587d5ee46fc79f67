/*
 * Small numeric helpers: rounding that defers to Galbenia.Common.NumberUtils.Round, an absolute
 * value that keeps null as null, and lenient string-to-decimal parsing.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Common;
using DRAMEVO;
using System.Web.UI.WebControls;

namespace D9.Common
{
    public static class Math_D9
    {
        /// <summary>
        /// 保留小数
        /// </summary>
        public static Decimal roundTo(Decimal value, Int32 digits)
        {
            return Galbenia.Common.NumberUtils.Round(value, digits);
        }
        /// <summary>
        /// 保留小数
        /// </summary>
        public static Decimal roundTo(Decimal? value, Int32 digits)
        {
            // A null value is rounded as 0.
            return Galbenia.Common.NumberUtils.Round(value.GetValueOrDefault(), digits);
        }

        /// <summary>
        /// 保留小数
        /// </summary>
        public static void _round(IHashObject data, string prop, int n)
        {
            // Rewrites the entry in place. A null entry becomes 0 through Convert.ToDecimal, while
            // text that is not a number throws.
            data[prop] = roundTo(Convert.ToDecimal(data[prop]), n);
        }

        /// <summary>
        /// 绝对值
        /// </summary>
        /// <param name="d">绝对值</param>
        public static Decimal? Abs(Decimal? d)
        {
            if (!d.HasValue)
            {
                return default(Decimal?);
            }
            return Math.Abs(d.Value);
        }
        /// <summary>
        /// 金额转换
        /// </summary>
        /// <param name="value">转换金额值</param>
        public static Decimal ToDecimal(String value)
        {
            Decimal d = default(Decimal);
            // TryParse uses the current culture. Null, empty or unparsable text all yield 0, so a
            // real 0 cannot be told apart from a failed parse.
            if (!Decimal.TryParse(value, out d))
            {
                return Decimal.Zero;
            }
            return d;
        }

    }


}
