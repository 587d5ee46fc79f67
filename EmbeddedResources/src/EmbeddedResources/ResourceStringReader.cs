/*
 * Fills a second static byte array from another manifest resource the same way the integer reader
 * does. It returns strings stored as a length prefix followed by UTF-16 bytes, and interns them so
 * repeated reads share one instance.
 */
using System;
using System.IO;
using System.Reflection;

namespace EmbeddedResources
{
    internal class ResourceStringReader
    {
        internal static readonly byte[] resourceData;
        static ResourceStringReader()
        {
            if (resourceData != null)
            {
                return;
            }
            var resourceName = "RDlWTSQ=";
            var nameBytes = Convert.FromBase64String(resourceName);
            resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
            Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            resourceData = cad6383f0c4edb4e6c04f2a889f64f4ed.c39aa5f57f06873f56f6d3a67d1370859(97L, stream);
        }
        /// <summary>
        /// The length prefix uses the same 1/2/4-byte scheme as ReadBlock, and its count is in
        /// bytes, so a prefix of 0x0A yields five UTF-16 characters. A count of zero returns the
        /// empty string without decoding.
        /// </summary>
        internal static string ReadString(int offset)
        {
            int count = 0;
            if ((resourceData[offset] & (0x80)) == 0)
            {
                count = (int)resourceData[offset++];
            }
            else if ((resourceData[offset] & (0x40)) == 0)
            {
                count = (resourceData[offset++] & ~(0x80)) << 8;
                count |= resourceData[offset++];
            }
            else
            {
                count = (resourceData[offset++] & ~(0xC0)) << 24;
                count |= resourceData[offset++] << 16;
                count |= resourceData[offset++] <<  8;
                count |= resourceData[offset++];
            }
            if (count < 1)
            {
                return string.Empty;
            }
            string text;
            text = System.Text.Encoding.Unicode.GetString(resourceData, offset, count);
            return string.Intern(text);
        }
    }
}
