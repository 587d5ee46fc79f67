/*
 * Encrypts and decrypts strings of any length with RSA by splitting them into blocks, since one
 * RSA operation takes only a limited number of bytes. Both methods load an XML key into
 * RSACryptoServiceProvider, read the input in key-sized chunks, process each chunk separately and
 * join the results. The two methods form a pair: the ciphertext is Base64 of fixed-size blocks
 * laid end to end, which the decrypt side splits again by key size. Empty input gives an empty
 * string, and a blank key throws ArgumentException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace D9.Common
{
    public class RSAEncrypt
    {
        /// <summary>
        /// RSA分段加密
        /// </summary>
        public static string RSASegmentedEncrypt(string source, string publicKey)
        {
            if (String.IsNullOrEmpty(source))
            {
                return String.Empty;
            }
            if (String.IsNullOrWhiteSpace(publicKey))
            {
                throw new ArgumentException("Invalid Public Key");
            }
            using (var rsaProvider = new RSACryptoServiceProvider())
            {
                var inputBytes = System.Text.Encoding.UTF8.GetBytes(source);//有含义的字符串转化为字节流 
                rsaProvider.FromXmlString(publicKey);
                // Encrypt(…, false) uses PKCS#1 v1.5 padding, which takes 11 bytes per block, so
                // with a 1024-bit key a block holds 117 plaintext bytes.
                int bufferSize = (rsaProvider.KeySize / 8) - 11;//单块最大长度 
                var buffer = new byte[bufferSize];
                using (MemoryStream inputStream = new MemoryStream(inputBytes), outputStream = new MemoryStream())
                {
                    while (true)
                    { //分段加密 
                        int readSize = inputStream.Read(buffer, 0, bufferSize);
                        if (readSize <= 0)
                        {
                            break;
                        }

                        var temp = new byte[readSize];
                        Array.Copy(buffer, 0, temp, 0, readSize);
                        // Each block encrypts to exactly KeySize/8 bytes. For 300 UTF-8 bytes and
                        // a 1024-bit key, the blocks are 117, 117 and 66 bytes, giving 3 × 128 =
                        // 384 output bytes.
                        var encryptedBytes = rsaProvider.Encrypt(temp, false);
                        outputStream.Write(encryptedBytes, 0, encryptedBytes.Length);
                    }
                    return Convert.ToBase64String(outputStream.ToArray());//转化为字节流方便传输 
                }
            }
        }

        /// <summary>
        /// RSA分段解密
        /// </summary>
        public static string RSASegmentedDecrypted(string source, string privateKey)
        {
            if (String.IsNullOrEmpty(source))
            {
                return String.Empty;
            }
            if (String.IsNullOrWhiteSpace(privateKey))
            {
                throw new ArgumentException("Invalid Private Key");
            }
            using (var rsaProvider = new RSACryptoServiceProvider())
            {

                var inputBytes = Convert.FromBase64String(source);
                // The key XML must contain the private parameters, because Decrypt fails with a
                // key that holds only the public part.
                rsaProvider.FromXmlString(privateKey);
                // No padding allowance here: every ciphertext block is exactly KeySize/8 bytes,
                // matching what the encrypt side wrote, so both sides must use the same key size.
                int bufferSize = rsaProvider.KeySize / 8;
                var buffer = new byte[bufferSize];
                using (MemoryStream inputStream = new MemoryStream(inputBytes), outputStream = new MemoryStream())
                {
                    while (true)
                    { //分段解密 
                        int readSize = inputStream.Read(buffer, 0, bufferSize);
                        if (readSize <= 0)
                        {
                            break;
                        }

                        var temp = new byte[readSize];
                        Array.Copy(buffer, 0, temp, 0, readSize);
                        var rawBytes = rsaProvider.Decrypt(temp, false);
                        outputStream.Write(rawBytes, 0, rawBytes.Length);
                    }
                    // Decoding only after all blocks are joined keeps UTF-8 characters intact even
                    // when a block boundary split one character across two blocks.
                    return System.Text.Encoding.UTF8.GetString(outputStream.ToArray());
                }
            }
        }
    }
}
