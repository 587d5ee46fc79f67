/*
 * Builds the data a client page receives when it asks the server for its context. WebServiceBase
 * finds the current HttpContext on first use and exposes its Application, Server and Session, and
 * PageService adds the request handling. _GetServerContextData reads the client's info hash,
 * initializes the ServerContext, adds grid configs and processed grid infos, runs the Initialize
 * hook, then adds form config, menu config and any client caches that are out of date, and returns
 * the context's data hash. Grid configs are stored before Initialize so that a pager data source
 * assigned to Context there can read them. One static grid info processor serves all instances,
 * and the indexer keeps page-scoped values in the session.
 */
using System;
using System.Web.SessionState;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia.Common;
using System.Collections;
using System.Globalization;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Common;
using System.Web;

namespace Galbenia.Web.Ajax
{
    [AttributeUsage(AttributeTargets.Class)]
    sealed class PageServiceAttribute : Attribute
    {
    }

    /// <summary>
    /// 
    /// </summary>
    public class WebServiceBase
    {
        /// <summary>
        /// Filled from HttpContext.Current on first access and reused after that.
        /// </summary>
        private HttpContext context;
        /// <summary>
        /// 获取当前请求的 HttpContext。
        /// </summary>
        public HttpContext HttpContext
        {
            get
            {
                if (context == null)
                {
                    context = HttpContext.Current;
                }
                // HttpContext.Current is null outside a request thread, so any use of Application,
                // Server or Session there ends in this exception.
                if (context == null)
                {
                    throw new InvalidOperationException("找不到 HttpContext");
                }
                return context;
            }
        }
        /// <summary>
        /// Gets the Application object for the current HTTP request.
        /// </summary>
        public HttpApplicationState Application
        {
            get
            {
                return HttpContext.Application;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public HttpServerUtility Server
        {
            get
            {
                return HttpContext.Server;
            }
        }
        /// <summary>
        /// Gets the Session object provided by ASP.
        /// </summary>
        public HttpSessionState Session
        {
            get
            {
                return HttpContext.Session;
            }
        }
    }

    /// <summary>
    /// 
    /// </summary>
    [WebServiceAttribute(EnableSession=true)]
    public class WebService : WebServiceBase
    {
    }

    /// <summary>
    /// 表示该类是需要处理 AJAX 页面方法的页
    /// </summary>
    [PageServiceAttribute]
    public class PageService : WebService
    {
        /// <summary>
        /// Used both to read the client's cache version map and to return refreshed caches under
        /// the same key.
        /// </summary>
        private const string CachesKey = "__Caches";
        /// <summary>
        /// Each PageService instance has its own ServerContext, which gathers everything
        /// _GetServerContextData returns.
        /// </summary>
        private ServerContext context = new ServerContext();
        /// <summary>
        /// Static and shared by all instances. It stays null until RegisterGridInfoProcessor runs,
        /// and while it is null grid infos are not processed.
        /// </summary>
        private static IGridInfoProcessor gridInfoProcessor;

        private Galbenia.Web.Script.HashObject clientTag;
        public Galbenia.Web.Script.HashObject ClientTag
        {
            get => clientTag;
            private set => clientTag = value;
        }
        internal static void RegisterGridInfoProcessor(IGridInfoProcessor gridInfoProcessor)
        {
            if (gridInfoProcessor == null) throw new ArgumentNullException("gridInfoProcessor");

            // A second registration throws instead of replacing the first one.
            if (PageService.gridInfoProcessor != null)
            {
                throw new InvalidOperationException("GridInfoProcessor 不能注册多次");
            }

            PageService.gridInfoProcessor = gridInfoProcessor;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="clientInfo"></param>
        /// <returns></returns>
        [WebMethod]
        public Script.IHashObject _GetServerContextData(string formId, HashObject clientInfo)
        {
            // Null when the client sent no info or no __Tag entry. It is set before Initialize
            // runs, so subclass code can read it.
            ClientTag = (clientInfo != null) ? clientInfo.GetValue<HashObject>("__Tag", null) : null;
            // Must run before anything assigns data sources to Context, because their conversion
            // needs the session, the form id and the client info set here.
            context.Init(Session, formId, clientInfo);
            CheckReturnGridConfig(clientInfo);
            if (clientInfo != null)
            {
                // Set before CheckReturnFormConfig, which loads a form config only when this value
                // is non-empty.
                ConfigGUID = clientInfo.GetValue<string>("__ConfigGUID");
            }
            else
            {
                ConfigGUID = null;
            }
            InternalInitialize();
            CheckReturnFormConfig(clientInfo);
            CheckReturnMenuConfig(clientInfo);
            CheckReturnClientCaches(clientInfo);
            // When the request has a log item, its request id is returned to the client as
            // __RequestId, and a web log item also records the client's __FormGuid.
            LogItem item = LogQueue.GetLogItem(HttpContext);
            if (context.Data != null && item != null)
            {
                context.Data["__RequestId"] = item.RequestId;
                if(item is WebLogItem && clientInfo != null)
                {
                    ((WebLogItem)item).FormGuid = clientInfo.GetValue<string>("__FormGuid");
                }
            }
            return context.Data;
        }

        private string configGuid;
        public string ConfigGUID
        {
            get => configGuid;
            private set => configGuid = value;
        }
        private void CheckReturnGridConfig(HashObject clientInfo)
        {
            // Without a client grid list the method returns here, so grid infos are skipped too,
            // even if the client sent some.
            if (clientInfo == null || !clientInfo.ContainsKey(ServerContext.GridsKey)) return;
            IHashObject grids = new HashObject();
            // The client sends the config GUIDs as an array, and each element is cast to string by
            // the foreach.
            object[] keys = (object[])clientInfo[ServerContext.GridsKey];
            foreach (string configGUID in keys)
            {
                // Configs that fail to load are left out. The grids entry is written only when at
                // least one config loaded.
                GridConfigData gridConfig = GridConfig.LoadData(configGUID);
                if (gridConfig != null)
                {
                    grids[configGUID] = gridConfig;
                }
            }
            if (grids.Count > 0)
            {
                context[ServerContext.GridsKey] = grids;
            }
            // Each grid info is passed to the processor under its config GUID. Null entries and
            // null results are dropped, and nothing is written when no entry remains.
            IHashObject gridInfos = clientInfo.GetValue<IHashObject>(ServerContext.GridInfosKey);
            if (gridInfos != null && gridInfoProcessor != null)
            {
                IHashObject result = new HashObject();
                foreach (KeyValuePair<string, object> pair in gridInfos)
                {
                    string configGUID = pair.Key;
                    IHashObject gridInfo = (IHashObject)pair.Value;
                    if (gridInfo != null)
                    {
                        IHashObject newGridInfo = gridInfoProcessor.ProcessGridInfo(gridInfo);
                        if (newGridInfo != null)
                        {
                            result[configGUID] = newGridInfo;
                        }
                    }
                }
                if (result.Count > 0)
                {
                    context[ServerContext.GridInfosKey] = result;
                }
            }
        }

        private void CheckReturnFormConfig(HashObject clientInfo)
        {
            if (String.IsNullOrEmpty(ConfigGUID)) return;
            context["__Config"] = FormConfig.LoadData(ConfigGUID);
        }

        private void CheckReturnMenuConfig(HashObject clientInfo)
        {
            // The menu config is loaded only when the client names a __MainMenu.
            string menu = (clientInfo != null) ? clientInfo.GetValue<string>("__MainMenu") : null;
            if (String.IsNullOrEmpty(menu)) return;
            context["__MainMenu"] = MenuConfig.LoadData(menu);
        }

        /// <summary>
        /// This is the hook between grid-config collection and the remaining checks in
        /// _GetServerContextData. An override that skips the base call also skips Initialize.
        /// </summary>
        protected internal virtual void InternalInitialize()
        {
            Initialize();
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        public ServerContext Context
        {
            get
            {
                return context;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public IHashObject PageParams
        {
            get
            {
                return context.PageParms;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public object this[string name]
        {
            get
            {
                return Session[GetPageVarName(name)];
            }
            // Assigning null removes the session entry instead of storing a null.
            set
            {
                string varName = GetPageVarName(name);
                if (value != null)
                {
                    Session[varName] = value;
                }
                else
                {
                    Session.Remove(varName);
                }
            }
        }

        /// <summary>
        /// The key is the hex string of the runtime type's full-name hash plus "_" and the name,
        /// for example "&lt;hex&gt;_Filter". Every instance of the same page type shares these
        /// values, and other page types get separate keys.
        /// </summary>
        private string GetPageVarName(string name)
        {
            string s = GetType().FullName;
            return s.GetHashCode().ToString("x", CultureInfo.InvariantCulture) + "_" + name;
        }

        private void CheckReturnClientCaches(HashObject clientInfo)
        {
            // Nothing is sent when no cache providers are configured or the user is not logged in.
            IDictionary<string, IClientCacheProvider> providers = Settings.ClientCacheProviders;
            if (providers == null || providers.Count == 0) return;
            if (!LoginPageInfo.InternalGetHasLogin(Session)) return;

            IHashObject clients = null;
            if (clientInfo != null)
            {
                clients = clientInfo.GetValue<IHashObject>(PageService.CachesKey);
            }

            IDictionary<string, int> versions = Settings.ClientCacheVersions;
            IHashObject result = null;
            foreach (KeyValuePair<string, IClientCacheProvider> pair in providers)
            {
                string key = pair.Key;
                int ver = -1;
                if (clients != null)
                {
                    // A client that did not report a version for this key counts as -1.
                    ver = clients.GetValue<int>(key, -1);
                }
                int serverVer;
                if (!versions.TryGetValue(key, out serverVer))
                {
                    // A key with no server version counts as 0, so a client that sent nothing (-1)
                    // still receives the data.
                    serverVer = 0;
                }
                // For example, a client at version 3 with the server at 5 receives Version 5 and
                // fresh Data, while a client already at 5 receives nothing for that key.
                if (serverVer > ver)
                {
                    IHashObject cache = new HashObject();
                    cache["Version"] = serverVer;
                    cache["Data"] = pair.Value.GetData();
                    // The result hash is created and put into the context only when the first
                    // out-of-date cache is found.
                    if (result == null)
                    {
                        result = new HashObject();
                        context[PageService.CachesKey] = result;
                    }
                    result[key] = cache;
                }
            }
        }
    }
}
