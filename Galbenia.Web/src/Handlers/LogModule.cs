/*
 * Builds one WebLogItem per request across three HttpApplication events. BeginRequest decides
 * whether to log, starts a stopwatch and wraps the response filter in a ResponseSniffer.
 * PostRequestHandlerExecute adds the user and session ids. EndRequest fills in timing, request and
 * response details and hands the item to LogQueue. The item and stopwatch live in instance fields,
 * so each step depends on the earlier ones for the same request, and the later steps return when
 * either field is null. Each handler catches its own exceptions, so a logging failure does not
 * stop the request from completing.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Diagnostics;
using Galbenia.Common;
using Galbenia.Configuration;
using Galbenia.Logging;
using Galbenia.Web.Common;
using Galbenia.Web.Extensions.Logging;

namespace Galbenia.Web.Handlers
{
    /// <summary>
    /// Web日志模块
    /// <br/>此模块绑定全局事件:BeginRequest,PostRequestHandlerExecute,EndRequest
    /// </summary>
    public class LogModule : IHttpModule
    {
        #region 私有属性

        /// <summary>
        /// Set in DoBeginRequest and read by the later events; they carry state through one
        /// request, relying on each HttpApplication, and so each module instance, serving one
        /// request at a time.
        /// </summary>
        Stopwatch watch = null;
        Galbenia.Web.Common.WebLogItem logItem = null;

        /// <summary>
        /// Read once when the type initializes; requests that finish faster than this many
        /// milliseconds are dropped in DoEndRequest, so with 500 a 320 ms request is not logged.
        /// </summary>
        private static readonly int LogWebElapsedThreshold = AppSettings.GetInt("LogModule.LogWebElapsedThreshold");

        #endregion

        #region IHttpModule 成员

        void IHttpModule.Dispose()
        {
        }

        /// <summary>
        /// 初始化模块
        /// <br/>绑定BeginRequest,PostRequestHandlerExecute,EndRequest事件
        /// </summary>
        /// <param name="app"></param>
        void IHttpModule.Init(HttpApplication app)
        {
            // The handlers run in pipeline order, and each later one reads what DoBeginRequest
            // stored in the fields.
            app.BeginRequest += new EventHandler(DoBeginRequest);
            app.PostRequestHandlerExecute += new EventHandler(DoPostRequest);
            app.EndRequest += new EventHandler(DoEndRequest);
            // Init runs for each HttpApplication instance ASP.NET creates, so this can be called
            // more than once per process.
            LogWriter.Start();
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// HttpApplication.OnBeginRequest
        /// </summary>
        private void DoBeginRequest(object sender, EventArgs e)
        {
            HttpApplication app = sender as HttpApplication;
            HttpContext context = app.Context;
            HttpRequest request = context.Request;
            try
            {
                // 日志插件可能未启动，或没有指定正确的 web.config 配置项
                if (!LogQueue.LogDbEnabled)
                {
                    return;
                }
                // A rejected request also has watch and logItem cleared inside IsSaveRequestLog,
                // so the later handlers see null and skip it.
                if (!IsSaveRequestLog(request))
                {
                    return;
                }


                // Elapsed time is measured from this point until DoEndRequest reads it.
                watch = Stopwatch.StartNew();
                logItem = new WebLogItem();
                logItem.DateTime = DateTime.Now;

                logItem.RequestBytes = request.ContentLength;
                logItem.Domain = request.Url.Authority;
                logItem.Server = System.Net.Dns.GetHostName();

                LogQueue.SetLogItem(context, logItem);

                // 下面代码有两个不良的副作用：
                // 1、对 Response 对象的 Cookie、Header 等属性的读取执行不正常，因为在进入 Filter 的时候，
                //    Response 的 Cookie 也已经输出了。在 ASP.NET 场合用户自定义的 Cookie 将被丢失
                // 2、导致发生错误时的黄色错误页信息被捕获到日志中，所以无法确定请求是否出错，现在使用
                //    context.Error 属性判断请求是否出错
                context.Response.Filter = new ResponseSniffer(context.Response.Filter);
            }
            catch (Exception ex)
            {
                // 这里可能会由于无法显示/记录日志抛出异常，导致客户端的请求得不到响应
                // 这个时候关键应该是确保正常的响应，所以此时尽量不要再执行日志操作，避免引起更严重的错
                // 特别是使用日志插件的场合，如果日志输出有问题，很可引起服务器不停返回500错误
                // 我们选择的策略是记录到文件，文件记录失败就再丢弃
                try
                {
                    Log.ErrorText("[DoBeginRequest] " + request.RawUrl, ex);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// HttpApplication.OnPostRequest
        /// </summary>
        private void DoPostRequest(object sender, EventArgs e)
        {
            HttpApplication app = sender as HttpApplication;
            HttpContext context = app.Context;
            // Session is null when the handler does not use session state, which is why the POST
            // branch falls back to the session cookie.
            HttpSessionState session = context.Session;
            HttpRequest request = context.Request;

            try
            {
                // Returns here when DoBeginRequest skipped the request and cleared logItem.
                if (!LogQueue.LogDbEnabled || logItem == null)
                    return;
                if (session != null)
                {
                    object userIdObj = session[LogQueue.LogSessionUserIdKey];
                    // A missing session value records an empty user id, which DoEndRequest later
                    // passes to LogQueue.CanWrittenLog.
                    logItem.UserId = userIdObj == null ? string.Empty : userIdObj.ToString();
                    logItem.SessionId = session.SessionID;

                    LogQueue.LogSessionVar(logItem, session);
                }
                else if (request.HttpMethod == "POST")
                {
                    //客户端支持多选下载，在服务端执行时，会话已经被释放了，所以这里会导致无法获取服务端的SESSIONID，只能手动识别
                    HttpCookie cookie = request.Cookies["ASP.NET_SessionId"];
                    if (cookie != null)
                    {
                        logItem.SessionId = cookie.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                try { Log.Error("[DoPostRequest] " + request.RawUrl, ex); }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// HttpApplication.OnEndRequest
        /// </summary>
        private void DoEndRequest(object sender, EventArgs e)
        {
            HttpApplication app = sender as HttpApplication;
            HttpContext context = app.Context;
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;

            try
            {
                // 日志插件可能未启动，或没有指定正确的 web.config 配置项
                if (!LogQueue.LogDbEnabled || logItem == null || watch == null)
                {
                    return;
                }

                //执行时间
                long elapsedTime = watch.ElapsedMilliseconds; ;
                // Reset stops and zeroes the stopwatch once its value has been taken.
                watch.Reset();

                if (elapsedTime < LogWebElapsedThreshold)
                {
                    return;
                }
                if (!LogQueue.CanWrittenLog(logItem.UserId))
                {
                    return;
                }

                // Url and Params are filled here only if nothing earlier in the request has set
                // them.
                if (logItem.Url == null) logItem.Url = request.Path;
                if (logItem.Params == null) logItem.Params = GetRequestParams(request);
                logItem.QueryString = request.QueryString.ToString();

                // 由这里记录请求结束时间
                logItem.EndDateTime = DateTime.Now;
                logItem.Referrer = request.UrlReferrer != null ? request.UrlReferrer.AbsoluteUri : null;

                // 由这里记录执行毫秒数
                logItem.ElapsedMilliseconds = elapsedTime > 0 ? elapsedTime : 0;
                // context.Error decides failure, because an error page written through the filter
                // would otherwise look like normal output; a failure records Status as 500
                // whatever response.StatusCode holds.
                logItem.IsError = context.Error != null;
                logItem.HostName = request.UserHostName;
                logItem.Status = logItem.IsError ? 500 : response.StatusCode;
                logItem.ContentType = response.ContentType;
                logItem.Browser = request.UserAgent;
                logItem.ProcessId = GetCurrentProcessId();
                logItem.ThreadId = GetCurrentThreadId();
                logItem.IPAddress = WebUtils.GetIP();

                // AddHeader runs before LogQueue.Add, and a header can only be added while the
                // response headers have not yet been sent.
                AddHeader(response);

                // Response 输出的数据长度
                GetResponseBytes(response);

                // The item is queued only after every field above has been set.
                LogQueue.Add(logItem);

            }
            catch (Exception ex)
            {
                try { Log.Error("[DoEndRequest] " + request.RawUrl, ex); }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// 在响应头中返回当前请求记录的 ID
        /// </summary>
        /// <param name="response">即将发送至客户端的 HTTP 响应</param>
        private void AddHeader(HttpResponse response)
        {
            // The header is written only when client logging is on, the item has a positive
            // RequestId and the request did not fail.
            if (!LogQueue.SaveClientLog)
            {
                return;
            }
            if (logItem.RequestId < 1 || logItem.IsError)
            {
                return;
            }
            try
            {
                // 通过 Response.AddHeader 在响应头返回操作 ID
                response.AddHeader("GalbeniaRequestID", logItem.RequestId.ToString());
            }
            catch (Exception)
            {
                // 这里肯定不能再写日志了，否则记录下来的请求就无法对应了
            }
        }

        /// <summary>
        /// 获取服务端输出信息字节数
        /// </summary>
        /// <param name="response">当前请求的HTTP响应</param>
        private void GetResponseBytes(HttpResponse response)
        {
            try
            {
                // If another filter replaced the sniffer after DoBeginRequest, Filter is not a
                // ResponseSniffer and ResponseBytes keeps its earlier value.
                ResponseSniffer rSniffer = response.Filter as ResponseSniffer;
                if (rSniffer == null)
                    return;
                // StreamReader decodes the recorded bytes as UTF-8 by default, and ResponseBytes
                // takes the character count, so a body of two Chinese characters in UTF-8 (6
                // bytes) records 2.
                System.IO.StreamReader reader = new System.IO.StreamReader(new System.IO.MemoryStream(rSniffer.RecordStream.ToArray()));
                string html = reader.ReadToEnd();
                logItem.ResponseBytes = html.Length;
            }
            catch (Exception ex)
            {
                Log.ErrorText(string.Format("[GetResponseBytes] {0}", logItem.Url), ex);
            }
        }

        /// <summary>
        /// 请求是否保存日志
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private bool IsSaveRequestLog(HttpRequest request)
        {
            // For example, "/default.aspx" is logged; "/WebResource.axd", or a "/js" path info,
            // only when LogQueue.SaveResourceLog is on; the speed-report path info and any path
            // without an extension, such as "/Home/Index", are never logged.
            string fileExt = request.CurrentExecutionFilePathExtension;
            string pathInfo = request.PathInfo;
            if (pathInfo == "/_LogGalbeniaClientSpeed"
                || ((pathInfo == "/js" || fileExt == ".axd") && !LogQueue.SaveResourceLog)
                || fileExt == "")
            {
                logItem = null;
                watch = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获得URL参数信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private string GetRequestParams(HttpRequest request)
        {
            // Joins PathInfo and the query string, each followed by a space: PathInfo "/js" with
            // query "a=1" gives "/js a=1 ", and with neither the result is empty.
            StringBuilder strB = new StringBuilder();
            if (!StringUtils.IsEmpty(request.PathInfo))
                strB.AppendFormat("{0} ", request.PathInfo);
            if (request.QueryString.Count > 0)
                strB.AppendFormat("{0} ", request.QueryString.ToString());

            return strB.ToString();
        }


        /// <summary>
        /// A failure is logged and reported as 0, so a missing id does not stop the log entry.
        /// </summary>
        private static int GetCurrentProcessId()
        {
            try
            {
                return Process.GetCurrentProcess().Id;
            }
            catch (Exception ex)
            {
                Log.Error("GetCurrentProcessId", ex);
                return 0;
            }
        }

        /// <summary>
        /// Falls back to 0 on failure, as GetCurrentProcessId does.
        /// </summary>
        private static int GetCurrentThreadId()
        {
            try
            {
                return System.Threading.Thread.CurrentThread.ManagedThreadId;
            }
            catch (Exception ex)
            {
                Log.Error("GetCurrentThreadId", ex);
                return 0;
            }
        }
        #endregion
    }
}
