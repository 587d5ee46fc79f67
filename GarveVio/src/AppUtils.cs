/*
 * Helpers for the dongle check. The native Encrypt and Decrypt exports of gsecurity.dll take a
 * byte buffer and its length. A return of 0 is treated as refusal, and the callers read the result
 * back from the same buffer. posOmEncrypt and posOmDecrypt place the data behind the key bytes and
 * a zero byte (KeyedBuffer) before the native call, and carry the result as uppercase hex.
 * MakeValidate packs four ints into a 16-byte block for the same Encrypt call. The other methods
 * give a DbHelper, a database name, the local time as text and a machine fingerprint.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Galbenia.Web.Script;

namespace GarveVio
{
    /// <summary>
    /// 加密锁验证用到的工具：数据库、时间、本机硬件标识，以及由加密锁完成的加解密
    /// </summary>
    public static class AppUtils
    {
        private const string CModuleName = "gsecurity.dll";

        [DllImport(CModuleName, EntryPoint = "Encrypt", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        private static extern int SecurityEncrypt(byte[] buffer, int length);

        [DllImport(CModuleName, EntryPoint = "Decrypt", CharSet = CharSet.Ansi, SetLastError = true, ThrowOnUnmappableChar = true)]
        private static extern int SecurityDecrypt(byte[] buffer, int length);

        public static DbHelper CreateDbHelper(string connectionString)
        {
            return new DbHelper(connectionString);
        }

        /// <summary>
        /// 连接字符串中的数据库名(Initial Catalog / Database)
        /// </summary>
        public static string getDbName(string connectionString)
        {
            // The result is empty when the string names no catalog, and a malformed connection
            // string makes the builder throw.
            return new SqlConnectionStringBuilder(connectionString).InitialCatalog;
        }

        public static string getCurrentTime()
        {
            // This is local time, not UTC, and HH gives a 24-hour clock.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 本机硬件标识：机器名与各网卡物理地址的MD5(32位大写)，同一台机器每次相同
        /// </summary>
        public static string GetHardWareInfoHash()
        {
            // Adapters with an empty or all-zero physical address, such as loopback, are dropped.
            // Ordinal sorting makes the text independent of the order in which adapters are
            // enumerated.
            string macs = string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(m => m.Length > 0 && m.Trim('0').Length > 0)
                .OrderBy(m => m, StringComparer.Ordinal));
            using (MD5 md5 = MD5.Create())
            {
                // Example: machine PC1 with adapters 00155D012345 and 0A0027000001 hashes
                // "PC1|00155D012345,0A0027000001", and a machine with no usable adapter hashes
                // "PC1|". Renaming the machine or changing adapters changes the result.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + macs));
                return string.Concat(hash.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// 以key(加密锁号等)加密text，结果为16进制串；加密在加密锁中完成，
        /// 加密锁拒绝时返回空串。
        /// </summary>
        public static string posOmEncrypt(string text, string key)
        {
            // A null text is treated as empty data, so the buffer still holds the key and its zero
            // separator.
            byte[] buffer = KeyedBuffer(Encoding.UTF8.GetBytes(text ?? string.Empty), key);
            if (SecurityEncrypt(buffer, buffer.Length) == 0)
            {
                return string.Empty;
            }
            // The hex covers every byte of the buffer as the native call left it, including the
            // positions that held the key and separator, giving two characters per byte.
            return string.Concat(buffer.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// posOmEncrypt 的逆运算(16进制不分大小写)；解密在加密锁中完成，
        /// 加密锁拒绝或text不是16进制串时返回空串。
        /// </summary>
        public static string posOmDecrypt(string text, string key)
        {
            // Input is rejected before any native call, so "0A1" (odd length) or "0G" gives an
            // empty string.
            if (string.IsNullOrEmpty(text) || text.Length % 2 != 0 || !text.All(Uri.IsHexDigit))
            {
                return string.Empty;
            }
            // Each pair of hex digits becomes one byte, so "0AFF" gives 0x0A, 0xFF.
            byte[] data = Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.Substring(i * 2, 2), 16)).ToArray();
            byte[] buffer = KeyedBuffer(data, key);
            if (SecurityDecrypt(buffer, buffer.Length) == 0)
            {
                return string.Empty;
            }
            // The key bytes and separator are skipped. With key "ab" the first 3 bytes are dropped
            // and the rest is read as UTF-8; a null or empty key drops only the separator.
            int keyLength = Encoding.UTF8.GetByteCount(key ?? string.Empty) + 1;
            return Encoding.UTF8.GetString(buffer, keyLength, buffer.Length - keyLength);
        }

        /// <summary>
        /// 把整数写成带随机数的校验值(存入账套库，由加密锁校验)：userCount 与 value
        /// 按 reverse(1为人数在前)排列，随机数取自rd。校验值由加密锁生成，
        /// 加密锁拒绝时抛出异常，不写入任何校验值。
        /// </summary>
        public static int MakeValidate(Random rd, int userCount, int value, int reverse)
        {
            // Bytes 0-3 hold rd.Next(), 4-11 hold the two values and 12-15 hold reverse. With
            // reverse 1, userCount 5 and value 9, 5 comes before 9; any other reverse puts 9
            // first.
            byte[] buffer = new byte[16];
            BitConverter.GetBytes(rd.Next()).CopyTo(buffer, 0);
            BitConverter.GetBytes(reverse == 1 ? userCount : value).CopyTo(buffer, 4);
            BitConverter.GetBytes(reverse == 1 ? value : userCount).CopyTo(buffer, 8);
            BitConverter.GetBytes(reverse).CopyTo(buffer, 12);
            if (SecurityEncrypt(buffer, buffer.Length) == 0)
            {
                throw new InvalidOperationException("加密锁拒绝生成校验值");
            }
            // Only the first four encrypted bytes are returned, read in machine byte order; the
            // rest of the block is discarded.
            return BitConverter.ToInt32(buffer, 0);
        }

        /// <summary>
        /// 交给加密锁的数据：key 的UTF8字节、一个0字节，再接数据
        /// </summary>
        private static byte[] KeyedBuffer(byte[] data, string key)
        {
            // Example: key "ab" and data {1,2} give {0x61,0x62,0,1,2}, with the zero byte between
            // key and data.
            byte[] keyBytes = Encoding.UTF8.GetBytes(key ?? string.Empty);
            byte[] buffer = new byte[keyBytes.Length + 1 + data.Length];
            keyBytes.CopyTo(buffer, 0);
            data.CopyTo(buffer, keyBytes.Length + 1);
            return buffer;
        }
    }
}
