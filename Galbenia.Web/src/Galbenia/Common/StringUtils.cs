/*
 * String helpers for comparison, replacement, trimming, hashing and byte-based length limits. The
 * byte methods measure through ByteEncoding, which is Encoding.Default, so counts depend on the
 * machine's default encoding. SubstringByByte and SplitByByte share CharsWithinBytes, which walks
 * one character or surrogate pair at a time and stops before the byte limit would be passed.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Galbenia.Common
{
    /// <summary>
    /// 字符串辅助方法
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// Byte lengths are counted in the system's default code page, the one the log tables and
        /// data files are written in.
        /// </summary>
        private static Encoding ByteEncoding
        {
            get { return Encoding.Default; }
        }

        /// <summary>
        /// null 或空串
        /// </summary>
        public static bool IsEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// 忽略大小写比较两个字符串；两个都为 null 时相等。
        /// </summary>
        public static bool EqualsIgnoreCase(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 按指定的比较方式替换所有出现的 oldValue。null 或空的 text 原样返回。
        /// </summary>
        public static string Replace(string text, string oldValue, string newValue, StringComparison comparison)
        {
            // An empty oldValue returns text unchanged; IndexOf finds an empty string at every
            // position, so the loop would never end.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue)) return text;
            if (newValue == null) newValue = string.Empty;

            StringBuilder sb = null;
            int start = 0;
            int index = text.IndexOf(oldValue, comparison);
            while (index >= 0)
            {
                // The builder is created only on the first match, so text with no match comes back
                // as the same instance.
                if (sb == null) sb = new StringBuilder(text.Length);
                sb.Append(text, start, index - start).Append(newValue);
                // Matches do not overlap: replacing "aa" in "aaa" gives "-a". Replacing "x" with
                // "-" in "aXbx" under OrdinalIgnoreCase gives "a-b-".
                start = index + oldValue.Length;
                index = start < text.Length ? text.IndexOf(oldValue, start, comparison) : -1;
            }
            if (sb == null) return text;
            sb.Append(text, start, text.Length - start);
            return sb.ToString();
        }

        /// <summary>
        /// 去掉数组中每一项的首尾空白，返回新数组；null 项保持 null。
        /// </summary>
        public static string[] TrimAll(string[] items)
        {
            if (items == null) return null;
            // The input array is left unmodified.
            string[] result = new string[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                result[i] = items[i] == null ? null : items[i].Trim();
            }
            return result;
        }

        /// <summary>
        /// 32 位 MD5，小写十六进制。
        /// </summary>
        public static string MD5(string value)
        {
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // Null is hashed as the empty string, and the text is UTF-8 encoded first, so the
                // result does not depend on the machine's encoding.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// 稳定的字符串哈希（不随进程、平台变化），用作页面 ID、列名等持久化的键。
        /// 结果为 8 位十六进制（FNV-1a 32 位，按 UTF-8 字节计算）。
        /// </summary>
        public static string GetHashCode(string value)
        {
            // unchecked lets the multiply wrap modulo 2^32, as FNV-1a needs. Null and empty give
            // the same hash.
            unchecked
            {
                uint hash = 2166136261;
                foreach (byte b in Encoding.UTF8.GetBytes(value ?? string.Empty))
                {
                    hash ^= b;
                    hash *= 16777619;
                }
                return hash.ToString("x8");
            }
        }

        /// <summary>
        /// 字符串的字节长度；null 为 0。
        /// </summary>
        public static int GetByteLength(string value)
        {
            return string.IsNullOrEmpty(value) ? 0 : ByteEncoding.GetByteCount(value);
        }

        /// <summary>
        /// 取前 maxBytes 字节以内的最长前缀，不会截断一个字符。
        /// </summary>
        public static string SubstringByByte(string value, int maxBytes)
        {
            // A limit of zero or less gives an empty string, whereas SplitByByte throws for it.
            if (string.IsNullOrEmpty(value) || maxBytes <= 0) return string.Empty;
            int length = CharsWithinBytes(value, 0, maxBytes);
            return value.Substring(0, length);
        }

        /// <summary>
        /// 按字节数把字符串切成若干段，每段不超过 maxBytes 字节且不截断字符。
        /// null 或空串得到一个空串的数组。
        /// </summary>
        public static string[] SplitByByte(string value, int maxBytes)
        {
            if (string.IsNullOrEmpty(value)) return new string[] { string.Empty };
            if (maxBytes <= 0) throw new ArgumentOutOfRangeException("maxBytes");

            List<string> parts = new List<string>();
            int start = 0;
            while (start < value.Length)
            {
                int length = CharsWithinBytes(value, start, maxBytes);
                // A single character wider than maxBytes still makes progress.
                if (length == 0) length = char.IsHighSurrogate(value[start]) && start + 1 < value.Length ? 2 : 1;
                parts.Add(value.Substring(start, length));
                start += length;
            }
            return parts.ToArray();
        }

        private static int CharsWithinBytes(string value, int start, int maxBytes)
        {
            Encoding encoding = ByteEncoding;
            int bytes = 0;
            int i = start;
            while (i < value.Length)
            {
                // A high surrogate followed by another character is measured together with it, so
                // a pair is never split; a high surrogate at the very end is measured alone.
                int charCount = char.IsHighSurrogate(value[i]) && i + 1 < value.Length ? 2 : 1;
                int size = encoding.GetByteCount(value.ToCharArray(i, charCount));
                // Where ASCII letters take one byte and a CJK character two, "ab中" with maxBytes 3
                // returns 2, because adding the character would make 4 bytes.
                if (bytes + size > maxBytes) break;
                bytes += size;
                i += charCount;
            }
            return i - start;
        }
    }
}
