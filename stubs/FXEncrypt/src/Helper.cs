// Stands in for the FX.Encrypt library's Helper: Rijndael (AES) encryption of short texts such
// as stored database logins, keyed by a text key. Text written by the original library is not
// readable with it.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FX.Encrypt
{
    /// <summary>
    /// AES-256 in CBC mode; the key is the SHA-256 of the key text, the IV the MD5 of it; the
    /// result is Base64.
    /// </summary>
    public static class Helper
    {
        public static string RijndaelEncrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            using (Rijndael rijndael = Create(key))
            using (ICryptoTransform encryptor = rijndael.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// The text RijndaelEncrypt made with the same key; throws FormatException or
        /// CryptographicException on anything else.
        /// </summary>
        public static string RijndaelDecrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            using (Rijndael rijndael = Create(key))
            using (ICryptoTransform decryptor = rijndael.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static Rijndael Create(string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key ?? string.Empty);
            Rijndael rijndael = Rijndael.Create();
            rijndael.BlockSize = 128;
            rijndael.Mode = CipherMode.CBC;
            rijndael.Padding = PaddingMode.PKCS7;
            using (SHA256 sha = SHA256.Create())
            {
                rijndael.Key = sha.ComputeHash(keyBytes);
            }
            using (MD5 md5 = MD5.Create())
            {
                rijndael.IV = md5.ComputeHash(keyBytes);
            }
            return rijndael;
        }
    }
}
