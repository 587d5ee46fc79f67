// Stands in for D9.DogHelper.HardWare: the server's hardware description that the licence request
// carries. Read from what the operating system shows (environment, /proc, /sys, network
// interfaces); a value that cannot be read is empty.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace D9.DogHelper
{
    /// <summary>
    /// 服务器硬件信息
    /// </summary>
    public static class HardWare
    {
        /// <summary>
        /// 处理器
        /// </summary>
        public static string getProcessor()
        {
            string name = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }
            return ProcValue("/proc/cpuinfo", "model name");
        }

        /// <summary>
        /// 主板序列号
        /// </summary>
        public static string GetBaseBoardSerialNumber()
        {
            return ReadText("/sys/class/dmi/id/board_serial");
        }

        /// <summary>
        /// 主板型号
        /// </summary>
        public static string getBaseBoard()
        {
            return ReadText("/sys/class/dmi/id/board_name");
        }

        /// <summary>
        /// 物理内存（G，取整）
        /// </summary>
        public static long GetTotalPhysicalMemory()
        {
            // /proc/meminfo: "MemTotal:  16314504 kB"
            string value = ProcValue("/proc/meminfo", "MemTotal").Replace("kB", string.Empty).Trim();
            long kb;
            return long.TryParse(value, out kb) ? (long)Math.Round(kb / 1024d / 1024d) : 0;
        }

        /// <summary>
        /// 计算机名
        /// </summary>
        public static string GetComputerName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// 本机第一个非回环的 IPv4 地址
        /// </summary>
        public static string GetIPAddress()
        {
            try
            {
                IPAddress address = Dns.GetHostAddresses(Dns.GetHostName())
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
                return address == null ? string.Empty : address.ToString();
            }
            catch (SocketException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 第一块在用的非回环网卡的 MAC 地址
        /// </summary>
        public static string GetMacAddress()
        {
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            if (nic == null)
            {
                return string.Empty;
            }
            return string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }

        private static string ReadText(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
            }
            catch (IOException)
            {
                return string.Empty;
            }
            catch (UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// "name : value" 格式文件里第一个 name 的值
        /// </summary>
        private static string ProcValue(string path, string name)
        {
            foreach (string line in ReadText(path).Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && line.Substring(0, colon).Trim() == name)
                {
                    return line.Substring(colon + 1).Trim();
                }
            }
            return string.Empty;
        }
    }
}
