/*
 * Loads a manifest resource of the running assembly into a static byte array once, on first use of
 * the type. Callers then read 4- and 8-byte numbers at byte offsets, or copy a block whose byte
 * count is stored in a prefix in front of it, so each offset must match the layout of the loaded
 * bytes.
 */
using System;
using System.IO;
using System.Reflection;

namespace EmbeddedResources
{
    internal class ResourceIntReader
    {
        internal static readonly byte[] resourceData;
        internal readonly int resourceLength;
        /// <summary>
        /// The resource name is stored as Base64 and decoded to UTF-8 before lookup. The stream and
        /// the constant 97 are passed to a helper, and its result becomes the shared array.
        /// </summary>
        static ResourceIntReader()
        {
            if (resourceData != null)
            {
                return;
            }
            var resourceName = "RDlWTSU=";
            var nameBytes = Convert.FromBase64String(resourceName);
            resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
            Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            resourceData = cad6383f0c4edb4e6c04f2a889f64f4ed.c39aa5f57f06873f56f6d3a67d1370859(97L, stream);
        }
        /// <summary>
        /// BitConverter uses the machine's byte order, and a 4-byte value occupies offsets n to
        /// n+3.
        /// </summary>
        internal static int ReadInt32(int offset){ return BitConverter.ToInt32(resourceData, offset);}
        internal static long ReadInt64(int offset){ return BitConverter.ToInt64(resourceData, offset);}
        internal static float ReadSingle(int offset){ return BitConverter.ToSingle(resourceData, offset);}
        internal static double ReadDouble(int offset){ return BitConverter.ToDouble(resourceData, offset);}
        /// <summary>
        /// The prefix is 1, 2 or 4 bytes. With the top bit clear, one byte gives 0–127. With top
        /// bits 10, two bytes give a 14-bit length, e.g. 0x81 0x2C gives 300. With top bits 11,
        /// four bytes give 30 bits. Bytes are copied into destination from index 0.
        /// </summary>
        internal static void ReadBlock(Array destination, int offset)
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
                return;
            }
            System.Buffer.BlockCopy(resourceData, offset, destination, 0, count);
        }
    }
}
