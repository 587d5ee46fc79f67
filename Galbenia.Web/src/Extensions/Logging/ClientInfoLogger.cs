/*
 * Copies client-reported machine details from a HashObject into a ClientInfoLogItem stamped with
 * the server's time. It then passes the current session, or null outside a request, to
 * LogQueue.LogSessionVar and finally queues the item with LogQueue.Add.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using System;

namespace Galbenia.Web.Extensions.Logging
{
    class ClientInfoLogItem : LogItem
    {
        public DateTime ClientDateTime;
        public string CPU;
        public decimal Memory;
        public string OtherInfo;
        public string Os;
        public string SlVersion;        
    }

    /// <summary>
    /// Stores client machine details. The "Software" value goes into OtherInfo, and no caller
    /// address is recorded here.
    /// </summary>
    class ClientInfoLogger: IClientInfoLogger
    {
        void IClientInfoLogger.LogClientInfo(HashObject data)
        {
            var item = new ClientInfoLogItem();
            item.DateTime = DateTime.Now;
            // None of these reads pass a fallback, so a missing key takes GetValue's own default.
            item.ClientDateTime = data.GetValue<DateTime>("clientDateTime");
            item.Memory = data.GetValue<decimal>("Memory");
            item.CPU = data.GetValue<string>("CPU");
            item.OtherInfo = data.GetValue<string>("Software");
            item.Os = data.GetValue<string>("Os");
            item.SlVersion = data.GetValue<string>("slVersion");
            var httpContext = System.Web.HttpContext.Current;
            // LogSessionVar runs before Add so the queued item already carries the session values.
            LogQueue.LogSessionVar(item, httpContext != null ? httpContext.Session : null);
            LogQueue.Add(item);
        }
    }
}
