/*
 * Keeps per-request values in the logical call context, so code that runs without an HttpContext,
 * such as ASMX services, can read them much like session data. InitCallContext runs once per
 * request. It stores the request path and client IP. Unless the request is one of the listed .ajax
 * endpoints, it then makes a new request id, stamps it on the request's log item, stores it, and
 * lets the registered IApplicationContext initialize. Errors in that last step are logged, not
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Web;
using System.Web.Security;
using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 应用程序上下文
    /// </summary>
    public static class ApplicationContext
    {
        #region 字段

        static ApplicationContext()
        {

            // The ignore list is filled once here and only read afterwards. FilterAjaxRequest
            // compares entries to Request.PathInfo with an exact string match, so each entry needs
            // the leading slash and the same case.
            ignoreAjax = new List<string>();

            ignoreAjax.Add("/_LogGalbeniaClientSpeed");
            ignoreAjax.Add("/GetServerStatus");
            ignoreAjax.Add("/RemoveSessionData");
        }

        /// <summary>
        /// Holds the one registered manager. While it is null, InitCallContext skips provider
        /// initialization. A later RegisterContextManager call replaces the earlier manager.
        /// </summary>
        private static IApplicationContext _sessionProvider = null;

        private static IList<string> ignoreAjax;
        #endregion

        #region 公共方法
        /// <summary>
        /// 注册ApplicationContext管理器
        /// </summary>
        public static void RegisterContextManager(IApplicationContext manager)
        {
            if (manager == null)
            {
                throw new Exception("注册ApplicationContext管理器不能为null");
            }

            _sessionProvider = manager;
        }


        internal static void InitCallContext(HttpContext context)
        {    
            // URL and IP are stored before the filter, so ignored .ajax calls still get them; only
            // the request id and provider initialization are skipped.
            SetValue("_RequestUrl", context.Request.Path);
            SetValue("_RequestIP", WebUtils.GetIP());

            if (FilterAjaxRequest(context))
                return;

            try
            {
                // The new id is stored in the call context and, when the request has a log item,
                // copied onto that item as well.
                ulong requestId = Cuid.NewCuid();

                LogItem logItem = LogQueue.GetLogItem(context);
                if (logItem != null)
                {
                    logItem.RequestId = requestId;
                }

                SetValue("_RequestID", requestId);

                if (_sessionProvider != null)
                {
                    _sessionProvider.Initialize(context);
                }
            }
            catch (Exception ex)
            {
                // Failures in id creation, log lookup or provider initialization are logged and
                // swallowed, so the request continues and _RequestID may be unset.
                InternalUtils.LogError("[InitCallContext]", ex, context.Request, context.Session);
            }
        }


        /// <summary>
        /// 是否是调用Carpa.Web的请求
        /// </summary>
        /// <param name="context"></param>
        /// <returns>返回是否是Carpa.Web的请求</returns>
        private static bool isGalbeniaWebRequest(HttpContext context)
        {
            HttpRequest request = context.Request;
            // Matches the markers anywhere in the path, not only as a prefix.
            return request.Path.Contains("Galbenia.Web") ||
                   request.Path.Contains("_Sys/");
        }


        /// <summary>
        /// 过滤Ajax请求
        /// </summary>
        /// <remarks>
        /// 只针对.ajax请求
        /// </remarks>
        /// <param name="context"></param>
        /// <returns>
        /// true表示过滤掉，不记录请求日志
        /// false表示保留，记录Http请求日志
        /// </returns>
        private static bool FilterAjaxRequest(HttpContext context)
        {
            HttpRequest request = context.Request;

            string extension = request.CurrentExecutionFilePathExtension;

            // Only requests whose executing file ends in .ajax can be filtered. For example,
            // "/svc.ajax/GetServerStatus" has PathInfo "/GetServerStatus" and is ignored, while
            // any other extension is always kept.
            if (extension != ".ajax") return false;

            return ignoreAjax.Contains(request.PathInfo) ;
        }


        #endregion

        #region 模拟HttpContext.Session，在ASMX中也可以用HttpContext.Session
        /// <summary>
        /// 设置Session值
        /// Session为线程会话
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetValue(string key, object value)
        {
            CallContext.LogicalSetData(key, value);
        }

        /// <summary>
        /// 获取Session值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetValue(string key)
        {
            return CallContext.LogicalGetData(key);
        }

        public static object GetSessionValue(string key)
        {
            HttpContext httpContext = HttpContext.Current;
            if (httpContext == null)
            {
                // Without an HttpContext the value comes from the logical call context set through
                // SetValue. With one, it reads the ASP.NET session instead, so values set through
                // SetValue are not seen there.
                return CallContext.LogicalGetData(key);
            }
            else
            {
                return httpContext.Session[key];
            }
        }
        #endregion
    }
}
