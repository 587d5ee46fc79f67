/*
 * A static logging front end over one log4net logger, which is configured from the application
 * config once, before first use. Debug through Fatal each check the log4net level first, write to
 * log4net, and then pass the same arguments to the single registered IGalbeniaLog, if there is
 * one. That extra logger lives in one shared field that can be swapped atomically at any time from
 * any thread. The Format variants build their text only when the level is on. ErrorText bypasses
 * the extra logger.
 */
using System;
using System.Globalization;
using System.Threading;
using log4net;

namespace Galbenia.Logging
{
    /// <summary>
    /// 框架的日志入口。日志写到 log4net（配置取自应用程序配置文件的 log4net 节），
    /// 并转给注册的 <see cref="IGalbeniaLog"/>。
    /// </summary>
    public static class Log
    {
        private static readonly ILog logger;
        /// <summary>
        /// Replaced only through Interlocked.Exchange. Readers copy it into a local first, so a
        /// concurrent swap to null between the check and the call cannot fault.
        /// </summary>
        private static IGalbeniaLog galbeniaLog;

        static Log()
        {
            // This must run before GetLogger, so the logger picks up the levels and appenders from
            // the config file.
            log4net.Config.XmlConfigurator.Configure();
            logger = LogManager.GetLogger(typeof(Log));
        }

        public static bool IsDebugEnabled { get { return logger.IsDebugEnabled; } }

        public static bool IsInfoEnabled { get { return logger.IsInfoEnabled; } }

        public static bool IsWarnEnabled { get { return logger.IsWarnEnabled; } }

        public static bool IsErrorEnabled { get { return logger.IsErrorEnabled; } }

        public static bool IsFatalEnabled { get { return logger.IsFatalEnabled; } }

        /// <summary>
        /// 注册附加的日志记录器；后注册的替换先注册的，null 表示取消。
        /// </summary>
        public static void RegisterGalbeniaLog(IGalbeniaLog log)
        {
            Interlocked.Exchange(ref galbeniaLog, log);
        }

        public static void Debug(object message, Exception exception = null)
        {
            // The early return also silences the extra logger, so it only ever sees levels that
            // log4net has enabled.
            if (!logger.IsDebugEnabled) return;
            logger.Debug(message, exception);
            IGalbeniaLog extra = galbeniaLog;
            if (extra != null) extra.Debug(message, exception);
        }

        public static void Info(object message, Exception exception = null)
        {
            if (!logger.IsInfoEnabled) return;
            logger.Info(message, exception);
            IGalbeniaLog extra = galbeniaLog;
            if (extra != null) extra.Info(message, exception);
        }

        public static void Warn(object message, Exception exception = null)
        {
            if (!logger.IsWarnEnabled) return;
            logger.Warn(message, exception);
            IGalbeniaLog extra = galbeniaLog;
            if (extra != null) extra.Warn(message, exception);
        }

        public static void Error(object message, Exception exception = null)
        {
            if (!logger.IsErrorEnabled) return;
            logger.Error(message, exception);
            IGalbeniaLog extra = galbeniaLog;
            if (extra != null) extra.Error(message, exception);
        }

        public static void Fatal(object message, Exception exception = null)
        {
            if (!logger.IsFatalEnabled) return;
            logger.Fatal(message, exception);
            IGalbeniaLog extra = galbeniaLog;
            if (extra != null) extra.Fatal(message, exception);
        }

        public static void WarnFormat(string format, params object[] args)
        {
            if (!logger.IsWarnEnabled) return;
            // The level is checked before string.Format, so a disabled level skips the formatting
            // cost. Warn then checks the level again and forwards as usual.
            Warn(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        public static void ErrorFormat(string format, params object[] args)
        {
            if (!logger.IsErrorEnabled) return;
            Error(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        /// <summary>
        /// 只写文本日志，不转给附加的日志记录器。附加记录器自身出错时用它，以免循环。
        /// </summary>
        public static void ErrorText(string message, Exception exception)
        {
            // There is no level check and no forwarding, so a failing extra logger that reports
            // here cannot re-enter itself.
            logger.Error(message, exception);
        }
    }
}
