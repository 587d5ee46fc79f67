/*
 * Filters exception logging by a configured level. WriteLog reads the logs_levl setting and
 * returns at once when it is zero or below. Otherwise it passes the exception to Log.Info, Warn,
 * Error or Fatal only when the level is at or below that type's threshold, so raising the setting
 * silences the milder types first. MyCustomException.Action and TryResult call the overload that
 * carries an exception ID.
 */
using Galbenia.Configuration;
using Galbenia.Logging;
using System;

namespace D9.Model.CustomException
{
    public class ThrowException
    {

        /// <summary>
        /// 日志记录的级别
        /// </summary>
        public static int logs_levl
        {
            // The getter calls AppSettings.GetInt on every access, and WriteLog reads it up to
            // twice per call.
            get
            {
                return AppSettings.GetInt("logs_levl");
            }
        }

        public static void WriteLog(string exceptionID, Exception ex, ExceptionType type)
        {
            // The message only prefixes the exception ID, so a log line can be matched to the
            // SourceID that TryResult puts into an error message.
            string msg = string.Format("异常ID:{0}", exceptionID);
            //跳过所有异常的处理
            if (logs_levl <= 0)
                return;

            switch (type)
            {
                // The thresholds are: Info and Debug need level 1, Warn up to 3, Error up to 4,
                // and anything else up to 5. For example, level 3 logs Warn, Error and Fatal but
                // drops Info and Debug, and level 6 logs nothing.
                case ExceptionType.Info:
                case ExceptionType.Debug:
                    if (logs_levl <= 1)
                    {
                        Log.Info(msg, ex);
                    }
                    break;
                case ExceptionType.Warn:
                    if (logs_levl <= 3)
                    {
                        Log.Warn(msg, ex);
                    }
                    break;
                case ExceptionType.Error:
                    if (logs_levl <= 4)
                    {
                        Log.Error(msg, ex);
                    }
                    break;
                // Any type not listed above, such as the Fatal that TryResult passes for .NET
                // exceptions, is logged as fatal.
                default:
                    if (logs_levl <= 5)
                    {
                        Log.Fatal(msg, ex);
                    }
                    break;

            }
        }

        /// <summary>
        /// Applies the same level filtering as the overload above, but logs the bare exception with
        /// no ID message.
        /// </summary>
        public static void WriteLog(Exception ex, ExceptionType type)
        {
            //跳过所有异常的处理
            if (logs_levl <= 0)
                return;

            switch (type)
            {
                case ExceptionType.Info:
                case ExceptionType.Debug:
                    if (logs_levl <= 1)
                    {
                        Log.Info(ex);
                    }
                    break;
                case ExceptionType.Warn:
                    if (logs_levl <= 3)
                    {
                        Log.Warn(ex);
                    }
                    break;
                case ExceptionType.Error:
                    if (logs_levl <= 4)
                    {
                        Log.Error(ex);
                    }
                    break;
                default:
                    if (logs_levl <= 5)
                    {
                        Log.Fatal(ex);
                    }
                    break;

            }
        }
    }
}
