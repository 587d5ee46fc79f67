/*
 * Round-trips text through RSASegmentedEncrypt and RSASegmentedDecrypted with a fresh 1024-bit key
 * pair, and checks the empty-text and blank-key cases.
 */
using System;
using System.Security.Cryptography;
using D9.Common;
using Xunit;

namespace D9.Tests.Small
{
    public class RSAEncryptTests
    {
        [Fact]
        public void TextLongerThanOneBlockComesBackWhole()
        {
            string publicKey, privateKey;
            // Only the two XML key strings leave this block.
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                publicKey = rsa.ToXmlString(false);
                privateKey = rsa.ToXmlString(true);
            }
            // 1024-bit key: 117 bytes per block, so 300 characters of UTF-8 take several blocks.
            string source = new string('x', 200) + "升级数据库" + new string('y', 95);

            string encrypted = RSAEncrypt.RSASegmentedEncrypt(source, publicKey);

            // The text is 310 UTF-8 bytes, since its five characters take three bytes each, so
            // blocks of 117, 117 and 76 bytes each become 128 bytes, 384 in all.
            Assert.Equal(0, Convert.FromBase64String(encrypted).Length % 128);
            Assert.Equal(source, RSAEncrypt.RSASegmentedDecrypted(encrypted, privateKey));
        }

        [Fact]
        public void EmptyTextNeedsNoKeyButABlankKeyIsRefused()
        {
            // No key is given, and none is needed when there is nothing to encrypt.
            Assert.Equal(string.Empty, RSAEncrypt.RSASegmentedEncrypt(string.Empty, null));
            Assert.Throws<ArgumentException>(() => RSAEncrypt.RSASegmentedEncrypt("text", " "));
        }
    }
}
