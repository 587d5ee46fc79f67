/*
 * Computes a table-driven CRC over a byte array. Init selects the algorithm, builds the 256-entry
 * lookup table and sets the start value, final XOR and mask. crctablefast then folds each byte in
 * through that table. Init must run first on each instance, and calling it again rebuilds the
 * table.
 */
using System;

namespace Galbenia.Common
{
    /// <summary>
    /// 循环冗余校验（表驱动）
    /// </summary>
    public class CRCTool
    {
        /// <summary>
        /// 校验算法
        /// </summary>
        public enum CRCCode
        {
            /// <summary>
            /// CRC-32（IEEE 802.3，多项式 0x04C11DB7，反射输入输出，初值和结果异或 0xFFFFFFFF）
            /// </summary>
            CRC32
        }

        private ulong[] table;
        private ulong initial;
        private ulong finalXor;
        private ulong mask;

        /// <summary>
        /// 选择算法并建表；调用 <see cref="crctablefast"/> 之前必须先调用。
        /// </summary>
        public void Init(CRCCode code)
        {
            switch (code)
            {
                case CRCCode.CRC32:
                    BuildReflectedTable(0xEDB88320UL);
                    initial = 0xFFFFFFFFUL;
                    finalXor = 0xFFFFFFFFUL;
                    mask = 0xFFFFFFFFUL;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("code");
            }
        }

        /// <summary>
        /// 用查表法计算 data 的校验值。
        /// </summary>
        public ulong crctablefast(byte[] data)
        {
            if (table == null) throw new InvalidOperationException("CRCTool.Init must be called first");
            if (data == null) throw new ArgumentNullException("data");
            ulong crc = initial;
            foreach (byte b in data)
            {
                // In the reflected form, the low byte of the running value XORed with the input
                // byte picks the table entry, and the running value shifts right eight bits.
                crc = (crc >> 8) ^ table[(crc ^ b) & 0xFF];
            }
            // For empty data the start value and the final XOR cancel, so the result is 0.
            return (crc ^ finalXor) & mask;
        }

        private void BuildReflectedTable(ulong reflectedPolynomial)
        {
            table = new ulong[256];
            for (ulong i = 0; i < 256; i++)
            {
                ulong c = i;
                for (int k = 0; k < 8; k++)
                {
                    // Each entry is its index pushed through eight one-bit right shifts, XORing in
                    // the polynomial whenever the bit shifted out is 1, so entry 0 stays 0.
                    c = (c & 1) != 0 ? (c >> 1) ^ reflectedPolynomial : c >> 1;
                }
                table[i] = c;
            }
        }
    }
}
