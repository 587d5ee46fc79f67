/*
 * Builds a client performance record from a key-value payload and queues it for logging.
 * LogClientSpeed copies each timing, size and identity field by key, derives the client-side time,
 * adds caller IP and session values when a request context exists, then passes the item to
 * LogQueue.
 */
using System;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using System.Web;

namespace Galbenia.Web.Extensions.Logging
{
    /// <summary>
    /// Extends LogItem with the client timing, payload-size and client-version fields that
    /// ClientSpeedLogger fills.
    /// </summary>
    class ClientSpeedLogItem : LogItem
    {
        public DateTime ClientDateTime;
        public int LoadElapsed;
        public int NetworkElapsed;
        public int ClientElapsed;
        public string Title;
        public int LoadDataElapsed;
        public long ReceivePackageSize;
        public long SendPackageSize;
        public string FormGuid;
        public int ClientElapsedUI;
        public string ClientSLVersion;        
    }

    class ClientSpeedLogger : IClientSpeedLogger
    {
        void IClientSpeedLogger.LogClientSpeed(HashObject data)
        {            
            var item = new ClientSpeedLogItem();
            // DateTime is the server's time of receipt, while ClientDateTime is the client's own
            // clock.
            item.DateTime = DateTime.Now;
            item.ClientDateTime = data.GetValue<DateTime>("clientDateTime");
            item.LoadElapsed = data.GetValue<int>("loadElapsed");
            item.NetworkElapsed = data.GetValue<int>("networkElapsed");
            item.LoadDataElapsed = data.GetValue<int>("loadDataElapsed");
            item.RequestId = data.GetValue<ulong>("requestId");
            // Only requestType and receivePackageSize pass an explicit fallback of 0 to GetValue.
            item.RequestType = data.GetValue<int>("requestType", 0);
            // Client time is load time minus network time, e.g. 1200 and 800 give 400. It goes
            // negative if network exceeds load.
            item.ClientElapsed = item.LoadElapsed - item.NetworkElapsed;
            item.Title = data.GetValue<string>("title");
            item.Url = data.GetValue<string>("url");
            item.ReceivePackageSize = data.GetValue<long>("receivePackageSize", 0);
            item.FormGuid = data.GetValue<string>("formGuid");
            item.ClientElapsedUI = data.GetValue<int>("clientElapsedUI");
            item.SendPackageSize = data.GetValue<long>("sendPackageSize");
            item.ClientSLVersion = data.GetValue<string>("slVersion");
            item.Params = data.GetValue<string>("params");
            var httpContext = System.Web.HttpContext.Current;
            // The caller address and session values are only taken while a request context exists.
            if (httpContext != null)
            {
                var request = httpContext.Request;
                item.IPAddress = WebUtils.GetIP();
                LogQueue.LogSessionVar(item, httpContext.Session);
            }
            // The item is queued whether or not a request context was present.
            LogQueue.Add(item);        
        }
    }
}
