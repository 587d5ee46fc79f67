/*
 * Records level-tagged application messages as GalbeniaLogItem entries on LogQueue. Each public
 * level method passes its label to AddGalbeniaLogItem. That method stops when database logging is
 * off, snapshots the current Log level flags and timestamp, and lets DealOtherData add caller IP,
 * session values and a serialized exception before queuing.
 */
using System;
using Galbenia.Logging;
using Galbenia.Web.Ajax;
using Galbenia.Web.Common;

namespace Galbenia.Web.Extensions.Logging
{
    /// <summary>
    /// Queues each message as a GalbeniaLogItem. The level methods differ only in the type label
    /// they store.
    /// </summary>
    internal class GalbeniaLog : IGalbeniaLog
    {

        public void Debug(object message, Exception exception = null)
        {
            AddGalbeniaLogItem("Debug", message, exception);
        }

        public void Info(object message, Exception exception = null)
        {
            AddGalbeniaLogItem("Info", message, exception);
        }

        public void Warn(object message, Exception exception = null)
        {
            AddGalbeniaLogItem("Warn", message, exception);
        }

        public void Error(object message, Exception exception = null)
        {
            AddGalbeniaLogItem("Error", message, exception);
        }

        public void Fatal(object message, Exception exception = null)
        {
            AddGalbeniaLogItem("Fatal", message, exception);
        }

        public void Token(object message, Exception exception = null)
        {
            AddGalbeniaLogItem("Token", message, exception);
        }

        /// <summary>
        /// The level flags are only recorded, not checked, so any type is queued whenever
        /// LogDbEnabled is true. A null message is stored as an empty string.
        /// </summary>
        private void AddGalbeniaLogItem(string type, object msg, Exception ex = null)
        {
            if (!LogQueue.LogDbEnabled) return;
            var item = new GalbeniaLogItem
            {
                Type = type, 
                Content = msg == null ? "" : msg.ToString(),
                IsDebugEnabled = Log.IsDebugEnabled,
                IsErrorEnabled = Log.IsErrorEnabled,
                IsFatalEnabled = Log.IsFatalEnabled,
                IsInfoEnabled = Log.IsInfoEnabled,
                IsWarnEnabled = Log.IsWarnEnabled,
                DateTime = DateTime.Now
            };
            DealOtherData(ex, item);
            LogQueue.Add(item);//加入数据库
        }

        /// <summary>
        /// Without a request context the IP is set to an empty string and no session values are
        /// attached.
        /// </summary>
        private static void DealOtherData(Exception ex, GalbeniaLogItem item)
        {
            if (System.Web.HttpContext.Current != null)
            {
                item.IPAddress = WebUtils.GetIP();
                LogQueue.LogSessionVar(item, System.Web.HttpContext.Current.Session);
            }
            else
            {
                item.IPAddress = "";
            }

            if (ex != null)
            {
                // The exception's message, stack trace and full type name go into a
                // _ScriptWebServiceError, and Exception receives its serialized string form.
                var we = new _ScriptWebServiceError(ex.Message, ex.StackTrace, ex.GetType().FullName, null);
                item.Exception = JavaScriptSerializer.SerializeInternal(we); 
            }
        }
    }
}
