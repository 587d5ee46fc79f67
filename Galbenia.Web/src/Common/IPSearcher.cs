/*
 * Resolves dotted IPv4 text to a country and area pair using a data file shipped as a zip resource
 * in the assembly, which the static constructor decompresses once into a shared byte array. The
 * data starts with two 4-byte little-endian offsets that bound an index of 7-byte entries, each a
 * 4-byte start IP followed by a 3-byte offset of a location record. LocateIP binary-searches that
 * index, and GetIPLocation decodes the record it finds, following 3-byte pointers flagged 1 or 2
 * to zero-terminated GBK strings. SearchIPLocation puts a synchronized cache keyed by the input
 * string in front of the lookup. Text that is not four dot-separated parts, or an address outside
 * the index, yields the unknown-country and unknown-area texts.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using Galbenia.Logging;
 
namespace Galbenia.Web.Common
{
    /// <summary>
    /// 提供离线的 IP 地址定位服务。
    /// </summary>
    public static class IPSearcher
    {
        private const byte REDIRECT_MODE_1 = 1;  // 国家和地区的完整的记录模式，这种模式下，有两种结构
        private const byte REDIRECT_MODE_2 = 2; //仅表示国家的记录模式
        /// <summary>
        /// Size of one index entry: 4 bytes of start IP plus a 3-byte record offset; the binary
        /// search and Dump step by this amount.
        /// </summary>
        private const int IP_RECORD_LENGTH = 7;
        private const string cUnknownCountry = "未知国家";
        private const string cUnknownArea = "未知地区";

        /// <summary>
        /// Every string in the data is decoded with this code page, which is resolved once when the
        /// type initializes.
        /// </summary>
        private static Encoding GBKEncoding = Encoding.GetEncoding("GBK");
        /// <summary>
        /// Holds the whole decompressed data file, filled by LoadData and only read afterwards;
        /// every offset used by the readers below indexes into it.
        /// </summary>
        private static byte[] buffer;
        private static long ipBegin; // IP 记录开始
        private static long ipEnd; // IP 记录结束
        /// <summary>
        /// Stores lookup results keyed by the exact input string, shared by all callers through the
        /// Hashtable.Synchronized wrapper; nothing removes entries, so it gains one entry per
        /// distinct string looked up.
        /// </summary>
        private static Hashtable cache = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// LoadData must fill buffer before the two header reads; if it throws, the type fails to
        /// initialize and every later use of IPSearcher throws TypeInitializationException.
        /// </summary>
        static IPSearcher()
        {
            LoadData();
 
            // Bytes 0-3 and 4-7 give the offsets of the first and last index entries, which bound
            // the binary search in LocateIP.
            ipBegin = ReadLong4(0);
            ipEnd = ReadLong4(4);
        }

        #region 私有方法
 
        /// <summary>
        /// Takes the first entry of the embedded zip and copies it whole into buffer with a single
        /// Read call; a short read, or an archive with no entries, throws InvalidDataException.
        /// </summary>
        private static void LoadData()
        {
            using (Stream file = Assembly.GetExecutingAssembly().GetManifestResourceStream("Galbenia.Web.Extensions.Resources.IP.dat.zip"))
            {
                using (ZipInputStream zipStream = new ZipInputStream(file))
                {
                    ZipEntry ze;                    
                    while ((ze = zipStream.GetNextEntry()) != null)
                    {
                        buffer = new byte[ze.Size];                        
                        int count = zipStream.Read(buffer, 0, buffer.Length);
                        if (count != ze.Size)
                        {
                            throw new InvalidDataException();  
                        }
                        // Only the first entry is used, and returning here skips the throw that
                        // follows the loop.
                        return;
                    }
                }
            }
            throw new InvalidDataException();
        }
 
        /// <summary>
        /// Accepts only text that splits into exactly four parts; a non-numeric part makes
        /// int.Parse throw out of this method, and each part keeps only its low eight bits, so
        /// "300" becomes 44.
        /// </summary>
        private static IPLocation DoSearchIPLocation(string ip)
        {
            IPLocation ipLocation = null;
            if (!string.IsNullOrEmpty(ip))
            {
                string[] nums = ip.Split('.');
                if (nums.Length == 4)
                {
                    Byte[] ipBytes = new Byte[4];
                    for (int i = 0; i < ipBytes.Length; i++)
                    {
                        ipBytes[i] = (byte)(int.Parse(nums[i]) & 0xFF);
                    }

                    long offset = LocateIP(ipBytes); // 查询 IP 的索引偏移
                    if (offset != -1)
                    {
                        ipLocation = GetIPLocation(offset);
                    }
                }
            }
            // Malformed input and an address outside every range both end here, so callers always
            // get a non-null location.
            if (ipLocation == null)
            {
                // 没有匹配到
                ipLocation = new IPLocation();
                ipLocation.Area = cUnknownArea;
                ipLocation.Country = cUnknownCountry;
            }
            return ipLocation;
        }
 
        /// <summary>
        /// offset points at a location record: 4 bytes of end IP, then either a flag byte or the
        /// first byte of the country string. Mode 1 jumps to a shared block that may itself begin
        /// with a mode-2 country pointer, while mode 2 redirects only the country and leaves the
        /// area at offset + 8 (4 IP bytes, the flag, a 3-byte pointer). Otherwise country and area
        /// are inline strings.
        /// </summary>
        private static IPLocation GetIPLocation(long offset)
        {
            IPLocation loc = new IPLocation();
            long pos = offset + 4;
            byte b = buffer[pos++];

            // 国家记录的类型，是标志+绝对偏移
            if (b == REDIRECT_MODE_1)
            {
                long countryOffset = ReadLong3(pos);
                b = buffer[countryOffset];
                pos = countryOffset + 1;
                if (b == REDIRECT_MODE_2)
                {
                    loc.Country = ReadString(ReadLong3(pos));
                    // After a mode-2 country pointer, the area follows the flag and its 3 bytes,
                    // at countryOffset + 4.
                    pos = countryOffset + 4;
                }
                else
                {
                    int bytes;
                    loc.Country = ReadString(countryOffset, out bytes);
                    // bytes excludes the terminator, so + 1 steps past the zero byte to where the
                    // area starts.
                    pos = countryOffset + bytes + 1;
                }
                loc.Area = ReadArea(pos);
            }
            // 国家为标志+绝对偏移地区为简单格式
            else if (b == REDIRECT_MODE_2)
            {
                loc.Country = ReadString(ReadLong3(pos));
                loc.Area = ReadArea(offset + 8);
            }
            else //国家和地区都为简单格式
            {
                // No flag was present, so step back one byte and read the country from offset + 4
                // itself.
                pos--;
                int bytes;
                loc.Country = ReadString(pos, out bytes);
                loc.Area = ReadArea(pos + bytes + 1);
            }
            return loc;
        }

        /// <summary>
        /// An area is stored either inline or behind a 1 or 2 flag followed by a 3-byte pointer; a
        /// zero pointer returns the unknown-area text instead of reading at offset 0.
        /// </summary>
        private static string ReadArea(long offset)
        {
            byte one = buffer[offset];
            if (one == REDIRECT_MODE_1 || one == REDIRECT_MODE_2)
            {
                long areaOffset = ReadLong3(offset + 1);
                if (areaOffset == 0)
                    return cUnknownArea;
                else return ReadString(areaOffset);
            }
            else
            {
                return ReadString(offset);
            }
        }
 
        private static string ReadString(long offset)
        {
            int bytes;
            return ReadString(offset, out bytes);
        }
 
        /// <summary>
        /// Copies bytes up to a zero terminator and decodes them as GBK. bytes returns the length
        /// without the terminator, so 41 42 00 gives 2, and a zero at offset gives an empty string.
        /// </summary>
        private static string ReadString(long offset, out int bytes)
        {
            byte[] buf = new byte[256];
            bytes = 0;
            bytes = 0;
            buf[bytes] = buffer[offset + bytes];
            while (buf[bytes] != 0)
                buf[++bytes] = buffer[offset + bytes];
            if (bytes > 0)
                return GBKEncoding.GetString(buf, 0, bytes);
            else return string.Empty;
        }

        // 查找定位 IP 地址
        private static long LocateIP(byte[] ip)
        {
            // Returns the offset of the location record whose range may hold ip, or -1. The first
            // entry is checked on its own so that an address below every start IP returns -1 at
            // once. i and j are index-entry offsets: i moves up to entries whose start is below
            // ip, and j moves down past entries whose start is above it.
            long m = 0;
 
            int result;
            byte[] ip1 = new byte[4];

            // 比较第一个 IP 项
            ReadIP(ipBegin, ip1);
            result = CompareIP(ip, ip1);
            if (result == 0)
            {
                return ReadLong3(ipBegin + 4);
            }
            // 比全库的 IP 还小，返回不存在
            else if (result < 0)
            {
                return -1;
            }

            // 开始二分搜索
            long i = ipBegin;
            long j = ipEnd;
            while (i < j)
            {
                // 定位中间项位置
                 m = GetMiddleOffset(i, j);

                // 比较中间项
                byte[] ipMiddle = new byte[4];
                ReadIP(m, ipMiddle);

                result = CompareIP(ip, ipMiddle);
                if (result > 0)
                {
                    i = m;
                }
                else if (result < 0)
                {
                    // When i and j are adjacent entries, GetMiddleOffset returns j itself;
                    // stepping j back one entry makes j equal i, which ends the loop with m on i.
                    if (m == j)
                    {
                        j -= IP_RECORD_LENGTH;
                        m = j;
                    }
                    else
                    {
                        j = m;
                    }
                }
                else
                {
                    return ReadLong3(m + 4);
                }
            }

            // 如果循环完都没有找到，则比较最后一项
            m = ReadLong3(m + 4);
            ReadIP(m, ip1);
            result = CompareIP(ip, ip1);
            // 在该记录范围内则返回记录位置，否则返回不存在
            if (result <= 0)
            {
                return m;
            }                    
            return -1;
        }
 
        // 输出数据为指定格式的函数
        internal static void Dump()
        {
            // Walks the index from ipBegin up to but not including ipEnd and writes "ip: location"
            // lines to IP.txt in the working directory; a record that fails to decode is reported
            // on the console and left out of the count.
            int tick = Environment.TickCount;
            int count = 0;
            StringBuilder sb = new StringBuilder();
            Byte[] ip = new Byte[4];
            for (long offset = ipBegin; offset < ipEnd; offset += IP_RECORD_LENGTH)
            {
                ReadIP(offset, ip);
                string uip = IP2Str(ip);
                try
                {
                    string ipName = GetIPLocation(ReadLong3(offset + 4)).ToString();
                    sb.Append(uip).Append(": ").AppendLine(ipName);
                    count++;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(uip + " " + ex.Message);
                }
            }
            Console.WriteLine("费时：" + (Environment.TickCount - tick));
            Console.WriteLine("有效记录数：" + count);
            File.WriteAllText("IP.txt", sb.ToString(), Encoding.Default);
        }
 
        internal static void TestSpeed()
        {
            // Times 100000 lookups of one address through the public API; after the first call,
            // the cache answers every later one.
            int tick = Environment.TickCount;
            for (int i = 0; i < 100000; i++)
            {
                GetIPLocation("61.139.2.69");
            }
            Console.WriteLine("费时：" + (Environment.TickCount - tick));
        }
 
        private static string IP2Str(Byte[] b4)
        {
            string[] tempStr = new string[4];
 
            for (int i = 0; i < tempStr.Length; i++)
                tempStr[i] = b4[i].ToString();
 
            return string.Join(".", tempStr);
        }
 
        private static uint IP2Int(byte[] b4)
        {
            uint re = b4[0];
            re |= (((uint)b4[1]) << 8);
            re |= (((uint)b4[2]) << 16);
            re |= (((uint)b4[3]) << 24);
            return re;
        }
 
        /// <summary>
        /// Stored IPs are little-endian, so reversing them here puts the most significant octet
        /// first, the same order DoSearchIPLocation builds from dotted text: stored 04 03 02 01
        /// reads back as 1.2.3.4.
        /// </summary>
        private static void ReadIP(long offset, byte[] ip)
        {
            for (int i = 0; i < 4; i++)
                ip[i] = buffer[offset + 3 - i];
        }
 
        private static int CompareIP(byte[] ip, byte[] beginIP)
        {
            for (int i = 0; i < 4; i++)
            {
                int r = CompareByte(ip[i], beginIP[i]);
                if (r != 0)
                    return r;
            }
            return 0;
        }
 
        private static int CompareByte(byte byte1, byte byte2)
        {
            if ((byte1 & 0xFF) > (byte2 & 0xFF))
                return 1;
            else if ((byte1 ^ byte2) == 0)
                return 0;
            else
                return -1;
        }
 
        /// <summary>
        /// Reads 4 bytes as little-endian, so bytes 10 20 30 40 give 0x40302010.
        /// </summary>
        private static long ReadLong4(long offset)
        {
            long ret = 0;
            ret |= (buffer[offset] & 0xFF);
            ret |= ((buffer[offset + 1] << 8) & 0xFF00);
            ret |= ((buffer[offset + 2] << 16) & 0xFF0000);
            ret |= ((buffer[offset + 3] << 24) & 0xFF000000);
            return ret;
        }
 
        /// <summary>
        /// Uses the same layout on 3 bytes and serves every record pointer, so those pointers can
        /// address only the first 2^24 bytes.
        /// </summary>
        private static long ReadLong3(long offset)
        {
            long ret = 0;
            ret |= (buffer[offset] & 0xFF);
            ret |= ((buffer[offset + 1] << 8) & 0xFF00);
            ret |= ((buffer[offset + 2] << 16) & 0xFF0000);
            return ret;
        }

        /// <summary>
        /// 得到中间 IP 的偏移位置
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private static long GetMiddleOffset(long begin, long end)
        {
            // Picks the entry halfway between begin and end, counted in whole records, and never
            // begin itself: 0 and 70 give 35, while 0 and 7 give 7 because a half of zero records
            // is raised to one.
            long records = (end - begin) / IP_RECORD_LENGTH;
            records >>= 1;
            if (records == 0)
                records = 1;
            return begin + records * IP_RECORD_LENGTH;
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 通过IP获取地区字符串
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static string GetIPLocation(string ip)
        {
            // Formats the result of the cached lookup, so a repeated string reuses the same
            // IPLocation.
            return SearchIPLocation(ip).ToString();
        }

        // 查询 IP 地址信息
        public static IPLocation SearchIPLocation(string ip)
        {
            // A Hashtable cannot take a null key, so null bypasses the cache and goes straight to
            // DoSearchIPLocation, which returns the unknown location.
            if (ip == null)
            {
                return DoSearchIPLocation(ip);
            }
            // Cached objects are shared between callers, so changing their public fields changes
            // later results for the same string.
            IPLocation loc = (IPLocation)cache[ip];
            if (loc == null)
            {
                loc = DoSearchIPLocation(ip);
                // 加入缓存
                cache[ip] = loc;
            }
            return loc;  
        }
 
        #endregion
    }

    /// <summary>
    /// IP对应地区类
    /// </summary>
    public class IPLocation
    {
        /// <summary>
        /// 国家信息
        /// </summary>
        public String Country;
        /// <summary>
        /// 地区信息
        /// </summary>
        public String Area;

        /// <summary>
        /// 得到IP对应的具体信息字符串
        /// </summary>
        /// <returns>返回IP对应的具体信息字符串</returns>
        public override String ToString()
        {
            // Country is always trimmed; the area is appended after a space unless it equals the
            // marker string compared below.
            String returnStr = Country.Trim();
            if (Area != " CZ88.NET") //错误信息
            {
                returnStr = returnStr + " " + Area.Trim();
            }
            return returnStr;
        }
    }
}
