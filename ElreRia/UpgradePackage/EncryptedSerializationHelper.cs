/*
 * Writes objects to files as BinaryFormatter output encrypted with Rijndael, and reads them back.
 * Both directions use one fixed key and IV that are set in the static constructor. Serialize takes
 * them out of SecureString copies through GetStringFromSecureString, while Deserialize decodes the
 * plain string fields, which hold the same literals, so a file written by one can be read by the
 * other. Each call builds its own cipher and streams and closes them before returning.
 */
using System;
using System.Security;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;

namespace ElreRia.UpgradePackage
{
    public static class EncryptedSerializationHelper
    {
        /// <summary>
        /// SecureString copies of the Base64 IV and key, filled one character at a time in the
        /// static constructor and read only by Serialize.
        /// </summary>
        private static SecureString _ssIV;
        private static SecureString _ssKey;

        /// <summary>
        /// Plain copies of the same Base64 text, read only by Deserialize.
        /// </summary>
        private static string _iv;
        private static string _key;

        static EncryptedSerializationHelper()
        {
            _iv = "<BASE64_IV_PLACEHOLDER>";
            _key = "<BASE64_KEY_PLACEHOLDER>";

            _ssIV = new SecureString();
            foreach (char c in "<BASE64_IV_PLACEHOLDER>")
                _ssIV.AppendChar(c);

            _ssKey = new SecureString();
            foreach (char c in "<BASE64_KEY_PLACEHOLDER>")
                _ssKey.AppendChar(c);

        }

        /// <summary>
        /// Copies the SecureString into an unmanaged BSTR and builds a managed string from it; the
        /// finally block zeroes and frees the BSTR even if the conversion throws.
        /// </summary>
        public static string GetStringFromSecureString(SecureString obj)
        {
            IntPtr ptr = Marshal.SecureStringToBSTR(obj);

            try
            {
                return Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(ptr);
            }
        }

        public static void Serialize(object obj, string fileName)
        {
            // Only a null or empty file name is rejected here, with an ArgumentNullException that
            // carries no parameter name.
            if (String.IsNullOrEmpty(fileName)) throw new ArgumentNullException();

            bool IsSerializable = false;
            // Looks only at the runtime type's own attributes; when none is SerializableAttribute,
            // an ArgumentException is thrown before any file is created.
            object[] attrs = obj.GetType().GetCustomAttributes(false);
            for (int i = 0; i < attrs.Length; i++)
            {
                if (attrs[i] is SerializableAttribute)
                {
                    IsSerializable = true;
                    break;
                }
            }

            if (!IsSerializable) throw new ArgumentException("Serialization is not supported");

            RijndaelManaged rmCrypto = new RijndaelManaged();
            rmCrypto.IV = Convert.FromBase64String(GetStringFromSecureString(_ssIV));
            rmCrypto.Key = Convert.FromBase64String(GetStringFromSecureString(_ssKey));

            // FileMode.Create truncates an existing file, and the file is opened before the try,
            // so a failure while serializing still leaves the file in place.
            FileStream fStream = new FileStream(fileName, FileMode.Create);
            CryptoStream cStream = new CryptoStream(fStream, rmCrypto.CreateEncryptor(), CryptoStreamMode.Write);

            try
            {
                BinaryFormatter binForm = new BinaryFormatter();
                binForm.Serialize(cStream, obj);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closing the CryptoStream writes the final padded block; without it the file
                // would end short and decryption would fail.
                cStream.Flush();
                cStream.Close();
                fStream.Close();
            }
        }


        public static object Deserialize(string fileName)
        {
            // A null, empty or missing path is rejected here with an ArgumentException.
            if (String.IsNullOrEmpty(fileName) || !File.Exists(fileName)) throw new ArgumentException("File dose not exist!");

            RijndaelManaged rmCrypto = new RijndaelManaged();
            rmCrypto.IV = Convert.FromBase64String(_iv);
            rmCrypto.Key = Convert.FromBase64String(_key);

            // Reading through the decryptor throws a CryptographicException if the file was
            // written with another key or IV, or was cut short.
            FileStream fStream = File.Open(fileName, FileMode.Open);
            CryptoStream cStream = new CryptoStream(fStream, rmCrypto.CreateDecryptor(), CryptoStreamMode.Read);
            try
            {
                BinaryFormatter binForm = new BinaryFormatter();
                return binForm.Deserialize(cStream);
            }
            catch
            {
                throw;
            }
            finally
            {
                cStream.Close();
                fStream.Close();
            }
        }


    }
}
