namespace GarveVio
{
    /// <summary>
    /// 网络加密锁验证的当前状态：验证时所用的系统库、业务账套库及验证日志，
    /// 由 GarveVio 的在线验证写入，整个进程共用。
    /// </summary>
    public static class WebDog
    {
        /// <summary>系统库(D9Master)连接字符串</summary>
        public static string descSysdataDbStr = string.Empty;
        /// <summary>当前业务账套库连接字符串</summary>
        public static string descCurrentDbStr = string.Empty;
        /// <summary>系统库名</summary>
        public static string masterDb = string.Empty;
        /// <summary>业务账套库名</summary>
        public static string ywDb = string.Empty;
        /// <summary>账套版本，D9为"7"</summary>
        public static string ztVersion = string.Empty;
        /// <summary>加密锁信息是否已由系统修改(1)</summary>
        public static int IsSysEdit;
        /// <summary>验证过程的错误日志，每条以"※"开头</summary>
        public static string logString = string.Empty;
    }
}
