using System;
using log4net;

namespace D9.ApiUtils.Utils
{
    /// <summary>
    /// 接口日志
    /// Log of the account and server interface, written through log4net under the logger name
    /// "ApiLogs".
    /// </summary>
    public static class ApiLogs
    {
        private static readonly ILog log = LogManager.GetLogger("ApiLogs");

        public static void Debug(object message)
        {
            log.Debug(message);
        }

        public static void DebugFormat(string format, params object[] args)
        {
            log.DebugFormat(format, args);
        }

        public static void Error(object message)
        {
            log.Error(message);
        }

        public static void Fatal(object message)
        {
            log.Fatal(message);
        }
    }
}
