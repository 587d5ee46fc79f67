// Stand-in for Microsoft.JScript's GlobalObject (not shipped by Mono): the global unescape function.
using System;
using System.Globalization;
using System.Text;

namespace Microsoft.JScript
{
    public static class GlobalObject
    {
        /// <summary>
        /// JScript's unescape: each %uXXXX and %XX becomes the character of that code; any other
        /// text, a lone % included, stays as it is.
        /// </summary>
        public static string unescape(object @string)
        {
            string text = Convert.ToString(@string, CultureInfo.InvariantCulture) ?? string.Empty;
            var result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                int code;
                if (text[i] == '%' && i + 1 < text.Length && text[i + 1] == 'u' && Hex(text, i + 2, 4, out code))
                {
                    result.Append((char)code);
                    i += 5;
                }
                else if (text[i] == '%' && Hex(text, i + 1, 2, out code))
                {
                    result.Append((char)code);
                    i += 2;
                }
                else
                {
                    result.Append(text[i]);
                }
            }
            return result.ToString();
        }

        private static bool Hex(string text, int start, int length, out int code)
        {
            code = 0;
            return start + length <= text.Length
                && int.TryParse(text.Substring(start, length), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code);
        }
    }
}
