/*
 * SQL timing records are gathered into per-client queues and handed to a long-polling web method.
 * Log wraps each record in a _ScriptLogItem and adds it to the queue named by the current
 * request's id. The SqlMonitor page stores that same id in its context so the client can pass it
 * to SqlPollService.Receive. Receive blocks until the queue is signalled and then drains it.
 * Queues are created on first use in a synchronized Hashtable shared by both sides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Admin;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Galbenia.Web.Admin
{
    public class SqlMonitor : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // Computed from the page request's session, so it matches the id Log uses for requests
            // in that session.
            this.Context["queueId"] = SqlLog.GetQueueId(this.Context.HttpContext);
        }
    }
}

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// Polling requests carry no session, so Receive takes the queue id as an argument instead of
    /// working it out.
    /// </summary>
    [WebService(EnableSession = false)]
    public class WebServiceWithoutSession : WebServiceBase
    {
    }
}

namespace Galbenia.Web.Admin
{
    public class SqlPollService : Galbenia.Web.Ajax.WebServiceWithoutSession
    {
        [Galbenia.Web.Ajax.WebMethod]
        public object Receive(string queueId)
        {
            // Returns the drained batch, or null if the client disconnects before any item
            // arrives.
            return SqlLog.WaitFor(queueId, this.HttpContext.Response);
        }
    }

    public sealed class _ScriptLogItem
    {
        public string message;
        public DateTime startTime;
        public int executeElapsedMilliseconds;
        public int rowCount;
        public int fetchElapsedMilliseconds;
        public int elapsedMilliseconds;
    }

    internal static class SqlLog
    {
        internal static string GetQueueId(HttpContext context)
        {
            // Remote requests with a session use their session id; local requests, or those with
            // no context or session, all share the "localhost" queue.
            return context != null && context.Session != null && !context.Request.IsLocal ? context.Session.SessionID : "localhost";
        }

        internal static void Log(string message, DateTime startTime, long executeElapsedMilliseconds, int rowCount, long fetchElapsedMilliseconds, long elapsedMilliseconds)
        {
            _ScriptLogItem _ScriptLogItem = new _ScriptLogItem();
            _ScriptLogItem.message = message;
            _ScriptLogItem.startTime = startTime;
            _ScriptLogItem.executeElapsedMilliseconds = (int)executeElapsedMilliseconds;
            _ScriptLogItem.fetchElapsedMilliseconds = (int)fetchElapsedMilliseconds;
            _ScriptLogItem.rowCount = rowCount;
            _ScriptLogItem.elapsedMilliseconds = (int)elapsedMilliseconds;
            MessageQueue queue = SqlLog.GetQueue(SqlLog.GetQueueId(HttpContext.Current));
            queue.AddMessage(_ScriptLogItem);
        }

        private static MessageQueue GetQueue(string queueId)
        {
            // The Hashtable indexer returns null for a missing key, so whichever of Log or WaitFor
            // asks first creates the queue.
            MessageQueue messageQueue = (MessageQueue)SqlLog.queues[queueId];
            if (messageQueue == null)
            {
                messageQueue = new MessageQueue();
                SqlLog.queues.Add(queueId, messageQueue);
            }
            return messageQueue;
        }

        internal static object WaitFor(string queudId, HttpResponse response)
        {
            return SqlLog.GetQueue(queudId).WaitFor(response);
        }

        private static Hashtable queues = Hashtable.Synchronized(new Hashtable());
    }

    internal class MessageQueue
    {
        private Queue queue = new Queue();
        private System.Threading.ManualResetEvent waitHandle = new System.Threading.ManualResetEvent(false);

        public void AddMessage(object message)
        {
            lock (queue)
            {
                queue.Enqueue(message);
                // The event is set while the lock is held and stays set until a WaitFor drains the
                // queue.
                waitHandle.Set();
            }
        }

        public ArrayList WaitFor(HttpResponse response)
        {
            // Checks the connection every 10 ms, so a dropped client ends the wait.
            while (!waitHandle.WaitOne(10, false))
            {
                if (!response.IsClientConnected)
                    return null;
            }

            ArrayList buffer = new ArrayList();

            // Uses the same lock as AddMessage, so the batch holds every item added before the
            // lock was taken.
            lock (queue)
            {
                while (queue.Count > 0)
                    buffer.Add(queue.Dequeue());
            }

            // Clears the signal so the next call blocks until a new message arrives.
            waitHandle.Reset();

            return buffer;
        }
    }


}
