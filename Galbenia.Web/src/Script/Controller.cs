/*
 * Base class for server-side API controllers that pages call. SetContext and SetObjectConverter
 * supply the script context and the object converter, Initialize is the setup hook that subclasses
 * override, and RedirectUrl and IsEnded expose what Redirect and End recorded. Request, Session
 * and the page-variable indexer all go through the HttpContext property. That property prefers the
 * script context's HTTP context and falls back to the current request. Pager state is kept in
 * session under the pi_ prefix, and page variables are session entries scoped by a hash of the
 * page path. BinaryContent adds access to the response and turns off caching.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Galbenia.Web.Ajax;
using System.Collections;
using System.Web.SessionState;
using Galbenia.Web.Script.UI;
using Galbenia.Logging;
using Galbenia.Web.Common;
using Galbenia.Web.UI.Report;
using System.Globalization;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// <para>为页面提供 API 的接口。 该控制器被 <see cref="WebServiceAttribute"/> 标记，以提供 API 服务。</para>
    /// </summary>
    [WebService(EnableSession = true)]
    public partial class Controller
    {
        /// <summary>
        /// Session key prefix for pager state; pager "grid1" is stored under "pi_grid1".
        /// </summary>
        internal const string SessionPrefixPagerInfo = "pi_";

        private ScriptContext context;
        private HttpContext httpContext;
        private string redirectUrl;
        private bool ended;
        private IObjectConverter objectConverter;
        private RequestParams requestParams;

        internal void SetContext(ScriptContext context)
        {
            this.context = context;
        }

        internal void SetObjectConverter(IObjectConverter objectConverter)
        {
            this.objectConverter = objectConverter;
        }

        /// <summary>
        /// Requires SetObjectConverter to have been called first. The converter builds an object of
        /// type T from the page's parameter dictionary, and the result is cast to T, so an object
        /// of another type throws InvalidCastException.
        /// </summary>
        protected T ConvertToType<T>(IDictionary<string, object> pageParams)
        {
            return (T)objectConverter.ConvertObjectToType(pageParams, typeof(T));
        }

        /// <summary>
        /// 设置页面参数字典。
        /// </summary>
        /// <param name="pageParams">页面参数字典。</param>
        public virtual void SetPageParams(IDictionary<string, object> pageParams)
        {
        }

        /// <summary>
        /// Delegates id creation to the creator configured in Settings, passing the controller name
        /// and the raw page parameters through unchanged.
        /// </summary>
        public virtual string InitConfigId(string controlerName, string pageParams)
        {
            return Settings.IConfigIdCreator.GetId(controlerName, pageParams);
        }

        public virtual void Initialize()
        {
        }

        public void Redirect(string url)
        {
            Redirect(url, false);
        }

        /// <summary>
        /// Only sets a flag, which is read internally through IsEnded. Unlike Redirect with abort,
        /// code after End keeps running.
        /// </summary>
        public void End()
        {
            this.ended = true;
        }

        /// <summary>
        /// Records the target URL, which is read internally through RedirectUrl. With abort set, it
        /// throws AbortException so the rest of the current method does not run. Otherwise
        /// execution continues, and a later call overwrites the URL.
        /// </summary>
        public void Redirect(string url, bool abort)
        {
            this.redirectUrl = url;
            if (abort)
            {
                throw new AbortException();
            }
        }

        internal string RedirectUrl
        {
            get
            {
                return redirectUrl;
            }
        }

        internal bool IsEnded
        {
            get
            {
                return ended;
            }
        }

        public ScriptContext Context
        {
            get
            {
                return context;
            }
        }

        /// <summary>
        /// Resolved on every read. When a context is set, its HttpContext is used and stored in the
        /// field. When no context is set, the value cached by an earlier read is reused. In either
        /// case, a null falls back to HttpContext.Current. If all of these are null it throws, so
        /// Request, Session and page variables fail the same way outside a request.
        /// </summary>
        public HttpContext HttpContext
        {
            get
            {
                if (context != null)
                {
                    httpContext = context.HttpContext;
                }

                if (httpContext == null)
                {
                    httpContext = System.Web.HttpContext.Current;
                }

                if (httpContext == null)
                {
                    throw new InvalidOperationException("找不到 HttpContext");
                }

                return httpContext;
            }
        }

        public HttpRequest Request
        {
            get
            {
                return HttpContext.Request;
            }
        }

        public HttpSessionState Session
        {
            get
            {
                return HttpContext.Session;
            }
        }

        /// <summary>
        /// Looks up pager state by its prefixed key. A missing entry is treated as an expired
        /// session: the session id and key are logged, and the thrown message asks the user to
        /// refresh the page or log in again.
        /// </summary>
        internal static PagerInfo GetPagerInfo(HttpSessionState session, string pagerId)
        {
            PagerInfo pagerInfo = (PagerInfo)session[SessionPrefixPagerInfo + pagerId];
            if (pagerInfo == null)
            {
                string msg = string.Format("会话超时，查询失败。请刷新该页，或重新登录。session={0}  key={1}", session.SessionID, SessionPrefixPagerInfo + pagerId);
                Log.Info(msg);
                throw new InvalidOperationException("会话超时，查询失败。请刷新该页，或重新登录");
            }
            return pagerInfo;
        }

        private PagerInfo GetPagerInfo(string pagerId)
        {
            return Controller.GetPagerInfo(Session, pagerId);
        }

        /// <summary>
        /// Throws the same session-timeout exception as GetPagerInfo when the pager is not in
        /// session.
        /// </summary>
        protected IPagerDataSource GetPagerDataSource(string pagerId)
        {
            return GetPagerInfo(pagerId).DataSource;
        }
        #region Session Methods

        /// <summary>
        /// 获取或设置指定变量的值。该变量被存储在 Session 对象之中。
        /// </summary>
        /// <param name="name">变量的名称。</param>
        /// <returns>指定变量的值。</returns>
        public object this[string name]
        {
            get
            {
                return Session[GetPageVarName(name)];
            }
            set
            {
                Session[GetPageVarName(name)] = value;
            }
        }

        /// <summary>
        /// 删除指定变量。
        /// </summary>
        /// <param name="name">变量的名称。</param>
        public void RemoveVariable(string name)
        {
            Session.Remove(GetPageVarName(name));
        }

        /// <summary>
        /// Builds the session key for a page variable as the hex hash code of the path, an
        /// underscore, and the name. The path is the context's web-method base path when a context
        /// is set, and the request file path otherwise, so the same name on different pages maps to
        /// different keys. For example, a path hashing to 0x1a2b with name "qty" gives "1a2b_qty".
        /// </summary>
        private string GetPageVarName(string name)
        {
            string path;
            if (context != null)
            {
                path = context.PageInfo.WebMethodBasePath;
            }
            else
            {
                path = Request.FilePath;
            }
            return path.GetHashCode().ToString("x", CultureInfo.InvariantCulture) + "_" + name;
        }

        #endregion

        /// <summary>
        /// Built once on first read from the query string and the context's request parameters,
        /// then cached. Needs SetContext to have supplied a context, because context is
        /// dereferenced here.
        /// </summary>
        public RequestParams RequestParams
        {
            get 
            {
                if (requestParams == null)
                {
                    requestParams = new RequestParams(Request.QueryString, context.RequestParams);
                }
                return requestParams;
            }
        }
    }

    /// <summary>
    /// <para>二进制内容控制器，输出不缓存。</para>
    /// </summary>
    public class BinaryContent : Controller
    {

        public HttpResponse Response
        {
            get
            {
                return HttpContext.Response;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Marks the response as no-cache, after the base setup has run.
            Response.Cache.SetCacheability(HttpCacheability.NoCache);

        }
    }
}
