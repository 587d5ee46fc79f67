/*
 * Generates 64-bit IDs that combine a 16-bit site value (Hi) with a 48-bit time value (lo),
 * counted in 10 µs steps since MinDateTime. Hi is either a hash of SiteId, which is built from the
 * host name, application path, IPv4 addresses and a disk or board serial, or, when HiMode is
 * Custom, the value returned by a registered ICuidHiGetter. The first NewCuid runs Init under a
 * lock: it checks the timer and the clock, builds SiteId, compares the clock with the last lo
 * saved to a data file, and sets Hi. Exit, unload and unhandled-exception handlers save LastLo, so
 * a later start can detect a clock that moved backwards.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Net;
using Galbenia.Logging;
using Galbenia.Common;
using Galbenia.Configuration;
using System.Text.RegularExpressions;
using System.Management;
using System.Runtime.InteropServices;

namespace Galbenia.Web.Script
{
    /// <span class="note-prefix">注:</span>
    /// <para>Cuid.Hi 高16位表示站点ID, <see cref="Cuid.Hi"/> 为一个16位无符号整数（最小值为1，最大值为65535）</para>
    /// <para>
    /// 但如果 <see cref="Cuid.HiMode"/> 为 <see cref="CuidHiMode.Custom"/> 时
    /// 应使用 <see cref="Cuid.RegisterHiGetter"/>方法 注册 <see cref="ICuidHiGetter"/> 用于获取部署站点值
    /// </para>
    /// <para>
    /// <span class="note-prefix">注意:</span>
    /// 在本站点内，应确保为 <see cref="Cuid.Hi"/> 高16位赋在不同站点之间唯一的值（同一站点的应确保相同），
    /// 由于本站点未判断那些 <see cref="Cuid.Hi"/> 值已经被使用，如果 <see cref="Cuid.Hi"/> 误赋为已经使用的值，
    /// 将导致服务器中可能的产生不唯一的 Cuid 值，请注意避免此种错误.
    /// </para>
    /// <para>参数配置统一管理，转移到Carpa.Configuration.AppSettings类中管理</para>
    /// <para>Cuid.DataPath　数据路径，默认为系统路径下的 data</para>

    public static class Cuid
    {
        /// <summary>
        /// Epoch for lo: GetLo counts from it and LoToDateTime converts back from it.
        /// </summary>
        private static DateTime MinDateTime = new DateTime(2008, 7, 11, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Converts Stopwatch timestamp units to 100 ns DateTime ticks. Example: a Frequency of
        /// 10,000,000 gives 1.0, and a Frequency of 3,000,000 gives about 3.33.
        /// </summary>
        private static double TickFrequency = 1e7 / Stopwatch.Frequency;
        private static string info;
        /// <summary>
        /// Guards the lazy Init and the read-modify-write of LastLo and LoInc in NewCuid.
        /// </summary>
        private static readonly object LoLock = new object();
        private static bool inited;
        /// <summary>
        /// Captured together with TickBase in the static constructor. Later readings measure
        /// Stopwatch time elapsed since this point, so changes to the system clock after startup do
        /// not affect lo.
        /// </summary>
        private static long TimestampBase;
        private static long TickBase;
        /// <summary>
        /// Highest lo read from the clock; IDs bumped by LoInc do not raise it. This is the value
        /// saved at shutdown.
        /// </summary>
        private static ulong LastLo;
        /// <summary>
        /// Offset from LastLo used when the clock has not moved far enough since the last ID. It
        /// grows with each such call and is reset to 1 when the clock passes it.
        /// </summary>
        private static ulong LoInc = 1;
        private static bool forMySql = true;
        /// <summary>
        /// Zero means Hi is not yet computed; both the Hi getter and Init compute it on demand.
        /// </summary>
        private static ulong _hi;
        private static string _siteId;
        private static string _appPath;
        private static ICuidHiGetter _cuidHiGetter;
        private static CuidHiMode _hiMode = CuidHiMode.Galbenia;
        /// <summary>
        /// Read once, when the class is initialized.
        /// </summary>
        private static readonly string _configDataPath = AppSettings.GetString("Cuid.DataPath");

        #region 属性

        /// <summary>
        /// Cuid.Hi 高16位表示站点ID
        /// <para>Silverlight 客户端代码中该属性无效</para>
        /// <para>但如果 <see cref="Cuid.HiMode"/> 为 <see cref="CuidHiMode.Custom"/> 时
        /// 应使用 <see cref="Cuid.RegisterHiGetter"/>方法 注册 <see cref="ICuidHiGetter"/> 用于获取部署站点值</para>
        /// <para>
        /// <span class="note-prefix">注意:</span>
        /// 在本站点内，应确保为 <see cref="Cuid.Hi"/> 高16位赋在不同站点之间唯一的值（同一站点的应确保相同），
        /// 由于本站点未判断那些 <see cref="Cuid.Hi"/> 值已经被使用，如果 <see cref="Cuid.Hi"/> 误赋为已经使用的值，
        /// 将导致服务器中可能的产生不唯一的 Cuid 值，请注意避免此种错误.
        /// </para>
        /// </summary>
        public static ulong Hi
        {
            get
            {
                // With HiMode Custom and no registered getter, this call throws.
                if (_hi == 0)
                {
                    InitHi();
                }
                return _hi;
            }
            set
            {
                // Any nonzero value set before the first NewCuid is kept, because Init calls
                // InitHi only while _hi is 0; HiMode and ICuidHiGetter are then never consulted.
                _hi = value;
                info = string.Format("HI重新赋值：当前时间={0} LastLo={1} 产品自定义Hi 新Hi={2}", LoToLocalDateTime(LastLo), LastLo, _hi);
                Log.Info(info);
            }
        }

        /// <summary>
        /// 系统部署站点ID
        /// </summary>
        public static string SiteId
        {
            get
            {
                if (string.IsNullOrEmpty(_siteId))
                {
                    InitSiteId();
                }
                return _siteId;
            }
        }

        /// <summary>
        /// 设置Cuid适用于SQLServer; 默认适用于Mysql
        /// </summary>
        public static bool ForSqlServer
        {
            // Inverts forMySql, which selects the bit layout used in NewCuid.
            get { return !forMySql; }
            set { forMySql = !value; }
        }

        /// <summary>
        /// 初始化参数信息
        /// </summary>
        public static string Info
        {
            get { return info; }
        }

        /// <summary>
        /// 系统数据路径
        /// </summary>
        public static string DataPath
        {
            get
            {
                // Recomputed on each read. A configured path is created if it is missing. The
                // default BaseDirectory\data is only combined here and is created later by
                // SaveDataFile or GetVolumeSerialNumber.
                string path = _configDataPath;
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
                }
                else
                {
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        /// <summary>
        /// 高位计算模式
        /// </summary>
        public static CuidHiMode HiMode
        {
            get { return _hiMode; }
            set { _hiMode = value; }
        }

        #endregion
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static Cuid()
        {
            // All three handlers end in LogEnd, so LastLo is saved however the domain or process
            // goes down.
            AppDomain.CurrentDomain.DomainUnload += new EventHandler(DoDomainUnload);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(DoDomainUnhandledException);
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(DoProcessExit);

            // Negative if the system clock is earlier than MinDateTime; CheckError rejects that on
            // first use instead of failing the static constructor.
            TickBase = DateTime.UtcNow.Ticks - MinDateTime.Ticks;
            TimestampBase = Stopwatch.GetTimestamp();
        }

        static void DoProcessExit(object sender, EventArgs e)
        {
            SaveLastLo("Cuid.DoProcessExit");

        }
        static void DoDomainUnhandledException(object sender, EventArgs e)
        {
            SaveLastLo("Cuid.DoDomainUnhandledException");

        }
        static void DoDomainUnload(object sender, EventArgs e)
        {
            SaveLastLo("Cuid.DoDomainUnload");

        }
        /// <summary>
        /// Logs which shutdown event fired, then saves LastLo.
        /// </summary>
        private static void SaveLastLo(string typeName)
        {
            Log.Info(typeName);
            LogEnd();
        }
        /// <summary>
        /// 记录服务关闭
        /// </summary>
        internal static void LogEnd()
        {
            try
            {
                // Before the first NewCuid there is no LastLo worth saving. Failures are logged
                // rather than thrown so that the shutdown handlers do not fail.
                if (!inited) return;
                SaveLastLo();
                Log.Info("CUID停止：保存时间=" + LoToLocalDateTime(LastLo) + " LastLo=" + LastLo);
            }
            catch (Exception ex)
            {
                Log.Error("Cuid.LogEnd", ex);
            }
        }

        private static void SaveLastLo()
        {
            if (!inited) return;
            SaveDataFile("Cuid.LastLo", LastLo.ToString());
        }

        /// <summary>
        /// InitSiteId runs before CheckLastNo because the data file name it reads embeds SiteId. Hi
        /// is computed last, only if no value was set earlier.
        /// </summary>
        private static void Init()
        {
            CheckError();

            InitSiteId();
            CheckLastNo();
            if (_hi == 0)
                InitHi();
        }

        #region Init

        private static void CheckError()
        {
            // The time value depends on a high-resolution Stopwatch.
            if (!Stopwatch.IsHighResolution)
            {
                throw new InvalidOperationException("服务器不支持 QueryPerformanceFrequency");
            }

            if (TickBase < 0)
            {
                throw new InvalidOperationException("服务器系统日期应不小于 " + MinDateTime);
            }
        }

        private static void InitSiteId()
        {
            uint volumeName = (uint)GetVolumeSerialNumber();

            _siteId = string.Format("{0}_{1}_{2}_{3}", Dns.GetHostName(), GetAppPath(), GetAddressString(), volumeName);
            Log.Info(string.Format("CUID初始化SiteId：{0}", _siteId));
        }

        private static void CheckLastNo()
        {
            // LastLo is seeded from the current clock, so the first NewCuid compares against now.
            LastLo = GetLo();
            string v = ReadDataFile("Cuid.LastLo");
            // A missing, empty or unparsable saved value is ignored.
            if (string.IsNullOrEmpty(v)) return;
            ulong lastLo;
            if (ulong.TryParse(v, out lastLo))
            {
                // If the clock is behind the lo saved at the last shutdown, new IDs could repeat
                // earlier ones, so initialization fails.
                if (LastLo < lastLo)
                {
                    throw new InvalidOperationException(string.Format("服务器系统日期设置错误，上次Cuid产生时间 {0}，现在时间 {1}", LoToLocalDateTime(lastLo), LoToLocalDateTime(LastLo)));
                }
            }
        }

        private static void InitHi()
        {
            // Galbenia mode: a hash of SiteId in the range 0..32767, which the 0xffff mask leaves
            // unchanged. Custom mode: the registered getter must return a value from 1 to 65535.
            if (HiMode == CuidHiMode.Galbenia)
            {
                uint i = GetHash(SiteId);
                _hi = i & 0xffff;
                info = string.Format("CUID初始化Hi：HiMode={5} 当前时间={0} LastLo={1} SiteId={2} hc={3} hi={4}",
                    LoToLocalDateTime(LastLo), LastLo, _siteId, i, _hi, "CuidHiMode.Galbenia");
            }
            else
            {
                if (_cuidHiGetter == null)
                {
                    throw new InvalidOperationException(@"<p>Galbenia3开发提示：Cuid.Hi必须手动配置开关;</p>
                        <p>当Cuid.Hi由平台生成时，在多产品并库的情况下Cuid可能有重复。在平台生成Hi的基础上，另外增加产品自定义Hi的功能；</p>
                        <p>1、产品生成Hi:当Cuid.HiMode == CuidHiMode.Custom时（默认），产品在Global中注册接口：Cuid.RegisterHiGetter(ICuidHiGetter);并实现接口ICuidHiGetter，最终由产品返回Hi给平台；适合多部署的产品;</p>
                        <p>2、平台生成Hi:只需要在Global的Application_Start中设置Cuid.HiMode = CuidHiMode.Galbenia； 适合单部署的产品;</p>
                        <p>两种方式产品二选一，初期建议选择方式2</p>");
                }
                _hi = _cuidHiGetter.GetHi(SiteId);
                if (_hi > 0xffff)
                    throw new InvalidOperationException(string.Format("提示:Cuid.Hi初始化异常，ICuidHiGetter.GetHi返回的hi={0}超出最大值65535", _hi));
                if (_hi < 1)
                    throw new InvalidOperationException(string.Format("提示:Cuid.Hi初始化异常，ICuidHiGetter.GetHi返回的hi={0}低于最小值1", _hi));

                info = string.Format("CUID初始化Hi：HiMode={4} 当前时间={0} LastLo={1} SiteId={2} hi={3}",
                     LoToLocalDateTime(LastLo), LastLo, _siteId, _hi, "CuidHiMode.Custom");
            }
            Log.Info(info);
        }

        /// <summary>
        /// Takes bits 16 to 30 of the CRC32 that CRCTool computes over the UTF-8 bytes, giving
        /// 0..32767. Example: 0xABCD1234 cast to int is negative, so &gt;&gt;16 gives 0xFFFFABCD,
        /// and masking with 0x7fff gives 0x2BCD = 11213.
        /// </summary>
        private static uint GetHash(string str)
        {
            byte[] bData = Encoding.UTF8.GetBytes(str);
            CRCTool crc = new CRCTool();
            crc.Init(CRCTool.CRCCode.CRC32);
            int hash = (int)crc.crctablefast(bData);//32位
            return (uint)((hash >> 16) & 0x7fff);
        }
        #endregion
        /// <summary>
        /// 注册Hi获取器
        /// </summary>
        /// <param name="cuidHiGetter"></param>
        public static void RegisterHiGetter(ICuidHiGetter cuidHiGetter)
        {
            // Also switches HiMode to Custom. It must run before Hi is first computed, because _hi
            // is cached once set.
            if (cuidHiGetter == null) throw new ArgumentNullException("ICuidHiGetter");
            HiMode = CuidHiMode.Custom;
            _cuidHiGetter = cuidHiGetter;
        }

        /// <summary>
        /// 生成 Cuid
        /// </summary>
        /// <returns></returns>
        public static ulong NewCuid()
        {
            ulong lo;
            ulong hi;
            ulong lo2;

            lock (LoLock)
            {
                // Init runs inside the lock, so only one thread performs it. inited is set only
                // after Init returns, so an Init that throws is retried on the next call.
                if (!inited)
                {
                    Init();
                    inited = true;
                }

                lo = GetLo();

                // Example: with LastLo=1000 and LoInc=1, a clock reading of 1000 yields 1001 and
                // LoInc becomes 2. A reading of 1001 then yields 1002 (LoInc 3). A reading of 1005
                // is at least 1003, so it becomes LastLo and LoInc resets to 1.
                if (lo == LastLo || lo < LastLo + LoInc)
                {
                    lo = LastLo + LoInc;
                    LoInc++;
                }
                else
                {
                    LastLo = lo;
                    LoInc = 1;
                }
            }

            // Built outside the lock from the local lo and _hi. MySQL layout: Hi in bits 48 to 63
            // and lo in bits 0 to 47.
            if (forMySql)
            {
                hi = _hi << 48;
                return hi + lo;
            }
            else
            {
                // SQL Server layout: lo bits 32 to 47 move to 48 to 63, Hi fills 32 to 47, and lo
                // bits 0 to 31 stay. Example: Hi=0x1 and lo=0x1234_56789ABC give
                // 0x1234_0001_56789ABC.
                hi = _hi << 32;
                lo2 = (lo & 0xffff00000000) << 16;
                lo &= 0xffffffff;
                return lo2 + hi + lo;
            }
        }

        #region 解读Cuid
        /// <summary>
        /// 逆向获取Cuid中包含的信息
        /// </summary>
        /// <param name="cuid"></param>
        public static IHashObject GetCuidInfo(ulong cuid)
        {
            // Decodes the MySQL layout only: the top 16 bits as hi and the lower 48 bits as lo.
            ulong hi = cuid >> 48;
            ulong hi2 = hi << 48;
            ulong lo = cuid - hi2;
            DateTime d = LoToLocalDateTime(lo);
            IHashObject ret = new HashObject();
            ret["hi"] = hi;
            ret["datetime"] = d.ToString("yyyy-MM-dd HH:mm:ss.fff");
            return ret;
        }

        #endregion

        private static ulong GetLo()
        {
            // Example: one second after the static constructor, elapsed is 1e7 ticks, so lo is
            // 100,000 higher than at startup, because each lo unit is 100 ticks (10 µs).
            double elapsed = Stopwatch.GetTimestamp() - TimestampBase;
            elapsed *= TickFrequency;
            return (ulong)((TickBase + (long)elapsed) / 100);
        }

        private static DateTime LoToDateTime(ulong lo)
        {
            // Reverses GetLo's division: each lo unit is 100 ticks.
            return MinDateTime.AddTicks((long)lo * 100);
        }

        private static DateTime LoToLocalDateTime(ulong lo)
        {
            return LoToDateTime(lo).ToLocalTime();
        }

        private static string GetAppPath()
        {
            // Cached after the first call; the result is part of SiteId and of the SiteID file
            // name.
            if (!string.IsNullOrEmpty(_appPath))
                return _appPath;

            // Example: "C:\Sites\App\" becomes "C:\Sites\App", then "C\Sites\App", then
            // "C.Sites.App", and finally "c.sites.app".
            string appPath = SystemInfo.AppBasePath.Trim(Path.DirectorySeparatorChar);
            appPath = appPath.Replace(":", "").Replace(Path.DirectorySeparatorChar, '.');
            _appPath = appPath.ToLower();
            return _appPath;
        }

        #region 取机器码

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetVolumeInformation(
                string drive,
                StringBuilder volumeName,
                int volumeNameBufLen,
                out int volSerialNumber,
                out int maxFileNameLen,
                out int fileSystemFlags,
                StringBuilder fileSystemName,
                int fileSystemNameBufLen);

        #endregion

        /// <summary>
        /// 获取操作系统使用的硬盘驱动器的第一个序列号
        /// </summary>
        /// <returns></returns>
        public static int GetVolumeSerialNumber()
        {
            // Tried in order: a value cached in a per-application file, the C:\ volume serial, the
            // hash code of the first baseboard serial, and finally a random value. Only the random
            // value is written to the file, so it stays the same across restarts.
            string file = Path.Combine(DataPath, string.Format("Cuid.SiteID_{0}.dat", GetHash(GetAppPath())));
            if (File.Exists(file))
            {
                string s = File.ReadAllText(file);
                int s1;
                if (int.TryParse(s, out s1))
                    return s1;
            }

            //获取硬盘序列号
            StringBuilder volumeName = new StringBuilder(50);
            StringBuilder systemName = new StringBuilder(50);
            int volSerialNumber;
            int maxFileNameLen;
            int fileSystemFlags;
            if (GetVolumeInformation("C:\\", volumeName, 50, out volSerialNumber, out maxFileNameLen, out fileSystemFlags, systemName, 50))
            {
                return volSerialNumber;
            }
            //获取主板序列号
            else
            {
                ManagementClass mc = new ManagementClass("WIN32_BaseBoard");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    return (mo["SerialNumber"]).GetHashCode();
                }

                //生成随机数
                if (!Directory.Exists(DataPath))
                    Directory.CreateDirectory(DataPath);

                Random ro = new Random();
                // Next's upper bound is exclusive, so the value is 1..65534.
                volSerialNumber = ro.Next(1, 65535);
               
                File.WriteAllText(file, volSerialNumber.ToString());
                return volSerialNumber;
            }
        }

        /// <summary>
        /// 返回当前IP地址 sample: "ip_ip_ip_ip"
        /// </summary>
        /// <returns></returns>
        internal static string GetAddressString()
        {
            // Sorting by text makes the result independent of the order DNS returns addresses in,
            // which keeps SiteId stable across restarts. Only IPv4 addresses are joined, separated
            // by "_".
            IPAddress[] iaddr = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            Array.Sort(iaddr, delegate(IPAddress adr1, IPAddress adr2)
            {
                return adr1.ToString().CompareTo(adr2.ToString());
            });

            StringBuilder sb = new StringBuilder();

            foreach (IPAddress addr in iaddr)
            {
                if (addr.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                    continue;

                if (sb.Length > 0)
                    sb.Append("_");

                sb.Append(addr.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// 保存数据文件
        /// </summary>
        public static void SaveDataFile(string prefix, string content)
        {
            string fileName = GetDataFileName(prefix);
            string d = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(d))
            {
                Directory.CreateDirectory(d);
            }

            File.WriteAllText(fileName, content);
        }

        /// <summary>
        /// 读取数据文件
        /// </summary>
        public static string ReadDataFile(string prefix)
        {
            var fileName = GetDataFileName(prefix);
            // Returns "" when the file is missing, which CheckLastNo treats as no saved value.
            if (!File.Exists(fileName)) return "";
            return File.ReadAllText(fileName);
        }

        private static string GetDataFileName(string prefix)
        {
            // Removes characters not allowed in file names, then budgets the remaining bytes for
            // SiteId so that DataPath, prefix and SiteId together stay within 230 bytes.
            prefix = Regex.Replace(prefix, @"[\\/:*?<>""|]", "");
            int len = 230 - StringUtils.GetByteLength(DataPath) - StringUtils.GetByteLength(prefix); ;

            string siteId = SiteId;
            int l = StringUtils.GetByteLength(siteId);

            // Example: with a budget of 50 bytes, an 80-byte SiteId and a hash of 12345 (5 bytes),
            // SiteId is cut to 44 bytes and becomes "<44 bytes>_h12345". The hash keeps shortened
            // names distinct.
            if (l > len)
            {
                var hash = GetHash(siteId);
                int siteHashLen = StringUtils.GetByteLength(hash.ToString());
                int maxSiteIdLen = len - siteHashLen - 1;
                if (maxSiteIdLen < 2)
                {
                    throw new InvalidOperationException("Cuid.DataPath + Prefix超出220字节长度,剩下的SiteId长度不足10个字节空间，请检查配置是否合理.");
                }
                string siteShotId = StringUtils.SubstringByByte(siteId, maxSiteIdLen);

                siteId = string.Format("{0}_h{1}", siteShotId, hash);
            }

            return Path.Combine(DataPath, string.Format("{0}_{1}.dat", prefix, siteId));
        }
    }
}
