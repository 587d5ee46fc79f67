/*
 * Converts between CSS length strings and an integer plus a CssLengthUnit. Parse cuts a trimmed
 * string at its first non-digit, reads the digits as an int and treats only a bare "%" suffix as
 * Percent. Normalize writes the parsed pair back out as "N%" or "Npx".
 */
using System;
using Galbenia.Web.Validation;

namespace Galbenia.Web.Script
{
    public static class CssLength
    {
        public const string Percent100 = "100%";

        /// <summary>
        /// Any other suffix, or none, gives Pixel. A leading sign, or digits past the int range,
        /// gives 0. Traces: "50 %" returns 50 with Percent, "12.5em" returns 12 with Pixel, and
        /// "-5px" returns 0 with Pixel.
        /// </summary>
        public static int Parse(string str, out CssLengthUnit unit) {
            unit = CssLengthUnit.Pixel;
            if (string.IsNullOrEmpty(str)) {
                return 0;
            }

            var numberText = str.Trim();
            string s = null;
            for (var i = 0; i < numberText.Length; i++) {
                if ((numberText[i] < '0') || (numberText[i] > '9')) {
                    s = numberText.Substring(i).Trim();
                    numberText = numberText.Substring(0, i).Trim();
                    break;
                }
            }

            var num = 0;
            int.TryParse(numberText, out num);
            if (s == "%") {
                unit = CssLengthUnit.Percent;
            }
            return num;
        }

        public static int Parse(string str) {
            CssLengthUnit unit;
            return Parse(str, out unit);
        }

        public static string Normalize(string str, out int length) {
            CssLengthUnit unit;
            length = Parse(str, out unit);
            return ToString(length, unit);
        }

        public static string ToString(int value, CssLengthUnit unit) {
            return value.ToString() + UnitToString(unit);
        }

        public static string UnitToString(CssLengthUnit unit) {
            if (unit == CssLengthUnit.Percent) {
                return "%";
            }
            return "px";
        }
    }
}
