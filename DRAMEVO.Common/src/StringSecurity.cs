/*
 * Encrypts and decrypts strings with DES as a matched pair. The key is the UTF-8 bytes of the
 * first eight characters of the key text, the IV is the shared Keys array, and the ciphertext
 * travels as Base64. Both methods catch every exception and return their input unchanged, so a
 * short key, a bad Base64 string or a wrong key produces no error, only the original text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace D9.Common
{
    internal class StringSecurity
    {
        internal StringSecurity()
        {
        }
        /// <summary>
        /// Used as the IV in both directions, so text encrypted here only decrypts with the same
        /// array.
        /// </summary>
        private static byte[] Keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; //定义密钥
        /// <summary>
        /// 加密字符串
        /// </summary>
        public static string EncryptDES(string encryptString, string encryptKey)
        {
            try
            {
                // DES needs exactly 8 key bytes. A key shorter than eight characters throws in
                // Substring, and non-ASCII characters produce more than 8 bytes; either way the
                // catch returns the input.
                byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));   //定义密钥
                byte[] rgbIV = Keys;   //定义密钥向量
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString); //定义字节数组，用来存储要Input的字符串
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();   //实例DESCryptoServiceProvider类
                MemoryStream mStream = new MemoryStream();    //实例MemoryStream
                // The provider's defaults apply, CBC mode with PKCS7 padding, so the output is a
                // whole number of 8-byte blocks: 5 input bytes encrypt to 8.
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);   //实例CryptoStream，定义为加密状态
                cStream.Write(inputByteArray, 0, inputByteArray.Length);   //向加密流中Write数据
                // FlushFinalBlock writes the last padded block; reading mStream before this call
                // would miss it.
                cStream.FlushFinalBlock();   //释放
                return Convert.ToBase64String(mStream.ToArray());   //返回加密后的字符串（把二进制流转换成字符串）        
            }
            catch  //有异常则返回入口字符串
            {
                return encryptString;
            }
        }
        /// <summary>
        /// 解密字符
        /// </summary>
        public static string DecryptDES(string decryptString, string decryptKey)
        {
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));  //定义密钥
                byte[] rgbIV = Keys;  //定义密钥向量
                // Input that is not Base64 throws FormatException, which the catch below turns
                // into returning the same string.
                byte[] inputByteArray = Convert.FromBase64String(decryptString);   //实例化数组
                DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();   // 实例DESCryptoServiceProvider类
                MemoryStream mStream = new MemoryStream();    //实例MemoryStream
                CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);   //实例CryptoStream定义为解密状态
                cStream.Write(inputByteArray, 0, inputByteArray.Length);   //向解密流中写数据
                // With a wrong key the padding check can fail here, which lands in the catch and
                // returns the input.
                cStream.FlushFinalBlock();  //释放
                return Encoding.UTF8.GetString(mStream.ToArray());  //返回解密后的字符串（把二进制流转换成字符串）
            }
            catch  //有异常则返回入口字符串
            {
                return decryptString;
            }
        }
    }
}
