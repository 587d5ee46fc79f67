/*
 * Encrypts and decrypts text with RijndaelManaged, returning and accepting Base64. Both directions
 * derive the key from the caller's string through GetLegalKey and the IV from one constant string
 * through GetLegalIV. Decryption therefore only succeeds with the same key string that was used to
 * encrypt.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace D9.DAL
{
    public class DES
    {

        /// <summary>
        /// Fits the key string to the algorithm's default key length, which it learns by generating
        /// a throwaway key. Longer strings are cut and shorter ones are padded with spaces; with a
        /// 32-byte default, "abc" becomes "abc" plus 29 spaces. Non-ASCII characters encode as '?',
        /// so keys that differ only in such characters give the same bytes.
        /// </summary>
        private static byte[] GetLegalKey(string Key)
        {
            RijndaelManaged DESEncrypt = new RijndaelManaged();
            string sTemp = Key;
            DESEncrypt.GenerateKey();
            int iKeyLength = DESEncrypt.Key.Length;
            if (sTemp.Length > iKeyLength) { sTemp = sTemp.Substring(0, iKeyLength); }
            else if (sTemp.Length < iKeyLength) { sTemp = sTemp.PadRight(iKeyLength, ' '); }
            return Encoding.ASCII.GetBytes(sTemp);
        }


        /// <summary>
        /// Fits the constant string to the default IV length in the same way, so only its leading
        /// characters are used.
        /// </summary>
        private static byte[] GetLegalIV()
        {
            RijndaelManaged DESEncrypt = new RijndaelManaged();
            string sTemp = "E4ghj*Ghg7!rNIfb&95GUY86GfghUb#er57HBh(u%g6HJ($jhWk7&!hg4ui%$hjk";
            DESEncrypt.GenerateIV();
            int ivLength = DESEncrypt.IV.Length;
            if (sTemp.Length > ivLength) { sTemp = sTemp.Substring(0, ivLength); }
            else if (sTemp.Length < ivLength) { sTemp = sTemp.PadRight(ivLength, ' '); }
            return Encoding.ASCII.GetBytes(sTemp);
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string EncryptDES(string Source, string key)
        {
            RijndaelManaged DESEncrypt = new RijndaelManaged();
            byte[] bytes = Encoding.UTF8.GetBytes(Source);
            MemoryStream msOut = new MemoryStream();
            // The key and IV must be derived exactly as in DescryptDES, or the output cannot be
            // read back.
            DESEncrypt.Key = GetLegalKey(key);
            DESEncrypt.IV = GetLegalIV();
            ICryptoTransform desencrypt = DESEncrypt.CreateEncryptor();
            CryptoStream cryptStreem = new CryptoStream(msOut, desencrypt, CryptoStreamMode.Write);
            cryptStreem.Write(bytes, 0, bytes.Length);
            cryptStreem.FlushFinalBlock();
            msOut.Close();
            return Convert.ToBase64String(msOut.ToArray());
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="Source"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string DescryptDES(string Source, string key)
        {
            RijndaelManaged DESEncrypt = new RijndaelManaged();
            byte[] bytes = Convert.FromBase64String(Source);
            MemoryStream msIn = new MemoryStream(bytes, 0, bytes.Length);
            DESEncrypt.Key = GetLegalKey(key);
            DESEncrypt.IV = GetLegalIV();
            ICryptoTransform desencrypt = DESEncrypt.CreateDecryptor();
            // StreamReader decodes as UTF-8 by default, matching the encoding used when
            // encrypting. A Source that is not Base64 throws FormatException before any
            // decryption.
            return new StreamReader(new CryptoStream(msIn, desencrypt, CryptoStreamMode.Read)).ReadToEnd();
        }
    }
}
