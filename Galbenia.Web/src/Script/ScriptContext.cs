/*
 * Holds the variables, tag libraries, page metadata and validation rules a Galbenia script runs
 * against, and compiles and runs scripts within it. Contexts form a chain through Parent. Reads of
 * missing variables and lookups of request parameters and tag libraries fall back to the parent,
 * while IsExport and IsExportLibraries push writes and registrations upward. Assigning HttpContext
 * binds a context to a request: it caches Request, Response, Session and Application, initializes
 * PageInfo, and seeds script variables for Request, Session, Application, Server and client sizes;
 * members that read the request need this step first. BrowserHelper classifies the client from
 * browser data and the user agent, and the IPropertyGetter classes expose session, application,
 * request and server values to scripts by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;

using Galbenia.Expressions;
using Galbenia.Web.Common;
using Galbenia.Web.Configuration;
using Galbenia.Web.Handlers;
using Galbenia.Web.Validation;
using Galbenia.Web.Validation.Validators;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// ScriptContext 保存了程序的上下文信息。
    /// </summary>
    public class ScriptContext
    {
        /// <summary>
        /// Defaults for IsInherit and IsExport: a new context reads through to its parent but keeps
        /// its writes local.
        /// </summary>
        private const bool DefaultIsInherit = true;
        private const bool DefaultIsExport = false;
        private HttpContext httpContext;
        private HttpRequest request;
        private bool isAsyncRequest;
        private HttpResponse response;
        private HttpSessionState session;
        private HttpApplicationState application;
        /// <summary>
        /// Each context owns its PageInfo, and the HttpContext setter initializes it, so a child
        /// built from a parent gets its own initialized copy.
        /// </summary>
        private PageInfo pageInfo = new PageInfo();
        private BrowserHelper browser;
        private PageStage pageStage = PageStage.FullRequest;
        IDictionary<string, object> requestParams;
        /// <summary>
        /// Local variables only; the indexer walks Parent for names absent here. The constructor
        /// seeds it with "Context".
        /// </summary>
        Hashtable variables = new Hashtable();
        string updatingControlId;

        private ScriptContext parent;
        private bool isIherit = DefaultIsInherit;
        private bool isExport = DefaultIsExport;
        /// <summary>
        /// By default, libraries registered here are also registered with the parent.
        /// </summary>
        private bool isExportLibraries = true;
        /// <summary>
        /// Each value is either a TagLibrary instance or an "Assembly/Class" string that
        /// GetTagLibrary loads and caches on first use.
        /// </summary>
        private Hashtable taglibs = new Hashtable();

        private ITag rootTag;
        private Url rootUrl;
        private Url currentUrl;
        private Dictionary<string, object> validationRules = new Dictionary<string, object>();
        internal Dictionary<string, object> ValidationRules
        {
            get{ return validationRules; }
        }

        private ValidationRule rootValidationRule;


        public ScriptContext()
        {
            // CurrentUrl starts as whatever RootUrl holds, which in a new instance is null.
            // RunScript resolves against it, so it must be assigned before a script runs.
            currentUrl = rootUrl;

            // Exposes the context itself to scripts under "Context"; ContextData leaves it out.
            variables.Add("Context", this);
        }

        public ScriptContext(ScriptContext parent) : this()
        {
            // The field is set directly, bypassing the Parent setter, so no tag libraries are
            // exported here. parent must be non-null, and its HttpContext must already be set,
            // because the setter below dereferences it.
            this.parent = parent;
            this.RootUrl = parent.rootUrl;
            this.CurrentUrl = parent.CurrentUrl;
            this.HttpContext = parent.HttpContext;
            this.RootTag = parent.RootTag;
        }

        /// <summary>
        /// 设置 HttpContext 到 Script 环境中
        /// </summary>
        public HttpContext HttpContext
        {
            get { return httpContext; }
            set
            {
                // Precondition: value is non-null. Reassigning rebuilds every seeded entry and
                // replaces script variables of the same names.
                httpContext = value;
                request = value.Request;
                isAsyncRequest = GetIsAsyncRequest(request);
                response = value.Response;
                session = value.Session;
                application = value.Application;
                pageInfo.Init(value);
                // These wrappers are written through the indexer, so with IsExport they land in
                // the parent instead of here.
                this["Request"] = new ContextRequest(request);
                this["Session"] = new ContextSession(session);
                this["Application"] = new ContextApplication(application);
                this["Server"] = new ContextServer();
                int width;
                if (!string.IsNullOrEmpty(Settings.ClientWidthContextName))
                {
                    // The session value, or 984 when absent, is only the fallback. A valid
                    // ClientWidth header value wins, and the result is raised to MinClientWidth.
                    // Example: with no header, an empty session and a MinClientWidth of 1000, the
                    // result is 1000. Needs a session whenever this setting is configured.
                    width = this.Session[Settings.ClientWidthContextName] == null ? 984 : Convert.ToInt32(this.Session[Settings.ClientWidthContextName]);
                    int cltWidth= this.GetClientWidth(width);
                    cltWidth = cltWidth > Settings.MinClientWidth ? cltWidth : Settings.MinClientWidth;
                    this[Settings.ClientWidthContextName] = cltWidth;
                }
                if (!string.IsNullOrEmpty(Settings.ClientHeightContextName))
                {
                    // Same steps for height, with a fallback of 555; the local named width carries
                    // the height here.
                    width = this.Session[Settings.ClientHeightContextName] == null ? 555 : Convert.ToInt32(this.Session[Settings.ClientHeightContextName]);
                    int cltHeight= this.GetClientHeight(width);
                    cltHeight = cltHeight > Settings.MinClientHeight ? cltHeight : Settings.MinClientHeight;
                    this[Settings.ClientHeightContextName] = cltHeight;
                }
                // Taken straight from the header with no fallback, so these are 0 when the entry
                // is absent or outside 101 to 10239.
                this["WindowWidth"] = GetGalbeniaClientSize("WindowWidth=");
                this["WindowHeight"] = GetGalbeniaClientSize("WindowHeight=");
            }
        }

        internal IHashObject ContextData
        {
            get
            {
                // A snapshot of this context's own entries, without parent values or the five
                // built-in names. Adding or removing variables afterwards does not change the
                // returned object.
                IHashObject obj = new HashObject();
                foreach (DictionaryEntry entry in variables)
                {
                    string name = (string)entry.Key;
                    if ((name != "Context") && (name != "Request") && (name != "Session") && (name != "Application") && (name != "Server"))
                    {
                        obj[name] = entry.Value;
                    }
                }
                return obj;
            }
        }

        /// <summary>
        /// 是否处在开发模式
        /// </summary>
        public bool IsDebuggingEnabled
        {
            get { return httpContext != null && httpContext.IsDebuggingEnabled; }
        }

        /// <summary>
        /// 指明页面处在什么阶段
        /// </summary>
        public PageStage PageStage
        {
            get { return this.pageStage; }
        }

        /// <summary>
        /// 指明是否处在完整页面输出阶段
        /// </summary>
        public bool IsFullRequest
        {
            // RunPagePart counts as full output along with FullRequest; other stages do not.
            get { return this.pageStage == PageStage.FullRequest || this.pageStage == PageStage.RunPagePart; }
        }

        /// <summary>
        /// Browser辅助对象，可用来辅助判断终端和浏览器类型。
        /// </summary>
        public BrowserHelper Browser
        {
            get
            {
                // Created on first use. With no HttpContext the request is null, and BrowserHelper
                // then reports false for every test except IsStandard and IsPC.
                if(this.browser==null)
                {
                    this.browser = new BrowserHelper(this.request);
                }
                return this.browser;
            }
        }

        /// <summary>
        /// 是否在Server端更新的控件里
        /// </summary>
        /// <param name="controlId">需要判断的控件Id</param>
        /// <returns></returns>
        public bool IsUpdatingControl(string controlId)
        {
            // True only during the UpdateControl stage, and only for the exact id passed to
            // InitPageStage, compared case-sensitively.
            return pageStage == PageStage.UpdateControl && updatingControlId == controlId;
        }

        internal void InitPageStage(PageStage pageStage)
        {
            this.pageStage = pageStage;
        }

        internal void InitPageStage(PageStage pageStage, string updatingControlId)
        {
            InitPageStage(pageStage);
            this.updatingControlId = updatingControlId;
        }


        internal IDictionary<string, object> RequestParams
        {
            // A null local value defers to the parent recursively, whatever IsInherit says.
            // Setting null restores the fallback.
            get { return (requestParams == null && parent != null) ? parent.RequestParams : requestParams; }
            set { requestParams = value; }
        }

        /// <summary>
        /// 当前网页的元信息
        /// </summary>
        public PageInfo PageInfo
        {
            get { return pageInfo; }
        }


        /// <summary>
        /// 当前的 HttpRequest 对象
        /// </summary>
        public HttpRequest Request
        {
            get { return request; }
        }

        /// <summary>
        /// 当前的 Session 对象
        /// </summary>
        public HttpSessionState Session
        {
            get { return session; }
        }

        /// <summary>
        /// 当前的 Application 对象
        /// </summary>
        public HttpApplicationState Application
        {
            get { return application; }
        }

        /// <summary>
        /// 是否是基于 Web 的环境
        /// </summary>
        public bool IsWeb
        {
            get { return httpContext != null; }
        }

        /// <summary>
        /// 当前是否使用异步XMLHttpRequest对象请求
        /// </summary>
        public bool IsAsyncRequest
        {
            get { return this.isAsyncRequest; }
        }

        private bool serverResolve;
        internal bool ServerResolve
        {
            // Ordinary requests always resolve on the server; asynchronous ones do so only when
            // ServerResolve was set to true.
            get { return !IsAsyncRequest || serverResolve; }
            set { serverResolve = value; }
        }

        private static bool GetIsAsyncRequest(HttpRequest request)
        {
            string[] galbeniaHeader = GetGalbeniaRequestHeaderValues(request);
            if (galbeniaHeader != null)
            {
                for (int i = 0; i < galbeniaHeader.Length; i++)
                {
                    // Example: an X-GalbeniaAjax value of "Delta=true, ClientWidth=1280" marks the
                    // request as asynchronous. The match is exact after trimming, so "delta=true"
                    // does not.
                    if (galbeniaHeader[i].Trim() == "Delta=true")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public int GetClientWidth(int defaultWidth)
        {
            int width = this.GetGalbeniaClientWidth();
            // Only a header value from 101 to 10239 counts. A 0 from GetGalbeniaClientSize means
            // absent or invalid and selects the default.
            return width > 0 ? width : defaultWidth;
        }

        public int GetClientHeight(int defaultHeight)
        {
            int height = this.GetGalbeniaClientHeight();
            return height > 0 ? height : defaultHeight;
        }
        /// <summary>
        /// 取客户端浏览器区域的客户宽度。
        /// </summary>
        /// <returns></returns>
        internal int GetGalbeniaClientWidth()
        {
            return this.GetGalbeniaClientSize("ClientWidth=");
        }
        /// <summary>
        /// 取客户端浏览器区域的客户高度。
        /// </summary>
        /// <returns></returns>
        private int GetGalbeniaClientHeight()
        {
            return this.GetGalbeniaClientSize("ClientHeight=");
        }

        private int GetGalbeniaClientSize(string name)
        {
            // Needs the HttpContext to be set first, because request is read here.
            string[] galbeniaHeader = GetGalbeniaRequestHeaderValues(request);
            if (galbeniaHeader != null)
            {
                // Scans from the end, so the last entry with the prefix decides. If that entry is
                // invalid, the loop breaks and returns 0 without trying earlier entries. Example:
                // "ClientWidth=50" gives 0, while "ClientWidth=1280" gives 1280.
                for(int i=galbeniaHeader.Length-1;i>=0;i--)
                {
                    string size = galbeniaHeader[i].Trim();
                    if (size.StartsWith(name))
                    {
                        string ss = size.Substring(name.Length);
                        int sizeValue;
                        if (Int32.TryParse(ss, out sizeValue) && sizeValue > 100 && sizeValue < 10240)
                            return sizeValue;
                        break;
                    }
                }
            }
            return 0;
        }

        private static string[] GetGalbeniaRequestHeaderValues(HttpRequest request)
        {
            // GetValues returns null when the header is missing, and every caller then reports no
            // value.
            string[] galbeniaHeader = request.Headers.GetValues("X-GalbeniaAjax");
            if (galbeniaHeader != null && galbeniaHeader.Length > 0)
            {
                // Only the first X-GalbeniaAjax value is used. Entries are split on ',' and trimmed
                // by the callers.
                return galbeniaHeader[0].Split(',');
            }
            return null;
        }


        /// <summary>
        /// 当前的 HttpResponse 对象
        /// </summary>
        public HttpResponse Response
        {
            get { return response; }
        }


        /// <summary>
        /// 父环境
        /// </summary>
        public ScriptContext Parent
        {
            get { return parent; }
            set { 
                parent = value;
                // Only the libraries already registered here are pushed up on assignment, and
                // strings stay unresolved. Each parent call may export further up the chain.
                if(IsExportLibraries && parent!=null)
                {
                    foreach(DictionaryEntry entry in taglibs)
                    {
                        string uri = (string)entry.Key;
                        object taglib = entry.Value;
                        if(taglib is TagLibrary)
                        {
                            parent.RegisterTagLibrary(uri, (TagLibrary)taglib);
                        }else
                        {
                            parent.RegisterTagLibrary(uri, (string)taglib);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 定义执行脚本过程中新声明的变量是否可传递到父环境。
        /// </summary>
        public bool IsExport
        {
            get { return isExport; }
            set { isExport = value; }
        }

        /// <summary>
        /// 当前环境是否从父环境继承变量
        /// </summary>
        public bool IsInherit
        {
            get { return isIherit; }
            set { isIherit = value; }
        }

        internal Hashtable Variables
        {
            get { return variables; }
        }

        /// <summary>
        /// 是否传递加入当前环境的标签库到父环境
        /// </summary>
        public bool IsExportLibraries
        {
            get { return isExportLibraries; }
            set { isExportLibraries = value; }
        }

        /// <summary>
        /// 判断上下文中是否有指定变量
        /// </summary>
        /// <param name="name">变量名称</param>
        /// <returns></returns>
        public bool VariableExists(string name)
        {
            //先检查当前执行环境
            bool exists = variables.ContainsKey(name);
            // Recursion uses each parent's own IsInherit, so a non-inheriting ancestor stops the
            // search above it.
            if (!exists && IsInherit) //如果当前执行环境没有且允许从父环境获取，则获取父环境的值
            {
                ScriptContext context = this.Parent; //取得父环境
                if (context != null)
                {
                    exists = context.VariableExists(name);//返回父环境的值
                }
            }
            return exists;
        }

        /// <summary>
        /// 读取和设置上下文中的变量
        /// </summary>
        public object this[string name]
        {
            get
            {

                //获取本环境的值
                object obj = variables[name];
                // ContainsKey separates a variable stored as null from a missing one: a local null
                // hides any parent value and is returned as null.
                bool exists = obj != null || variables.ContainsKey(name);
                //如果存在，直接返回该值
                if (exists) return obj;
                //如果不存在且允许从父环境获取
                if (obj == null && IsInherit )
                {
                    // Reading through the parent's indexer applies the parent's own IsInherit on
                    // the way up.
                    ScriptContext context = this.Parent; //取得父环境
                    if (context != null)
                    {
                        obj = context[name];//返回父环境的值
                    }
                }
                return obj;
            }
            set
            {
                // With IsExport, writes go to the parent, which may pass them further up, and the
                // local table is left untouched. A local entry with the same name then keeps
                // shadowing the exported value on reads.
                if (this.IsExport && this.Parent != null)
                {
                    this.Parent[name] = value;
                }
                else
                {
                    variables[name] = value;
                }
            }
        }

        /// <summary>
        ///取得或者设置传递给下级页面的数据
        /// </summary>
        public object RunParams
        {
            // Stored as an ordinary variable under "__RunParams", so inheritance and export apply
            // to it.
            get { return this["__RunParams"]; }
            set { this["__RunParams"] = value; }
        }

        /// <summary>
        /// 移掉指定的变量
        /// </summary>
        /// <param name="name"></param>
        public void RemoveVariable(string name)
        {
            // Removes only the local entry; with IsInherit, a parent's value of the same name
            // becomes visible again.
            variables.Remove(name);
        }

        protected void ClearVariables()
        {
            // Also removes the "Context" entry and any seeded request wrappers.
            variables.Clear();
        }

        internal ITag RootTag
        {
            get { return rootTag; }
            set
            {
                rootTag = value;
            }
        }

        public Url RootUrl
        {
            get { return rootUrl; }
            set { rootUrl = value; }
        }

        public Url CurrentUrl
        {
            get { return currentUrl; }
            set { currentUrl = value; }
        }


        private class LocalTagLibrary : TagLibrary
        {
            public LocalTagLibrary()
            {
            }
        }


        /// <summary>
        /// 返回指定命名空间的标签对象
        /// </summary>
        /// <param name="namespaceURI"></param>
        /// <returns></returns>
        public TagLibrary GetTagLibrary(string namespaceURI)
        {
            // Lookup order is the static registry, then this context's table, then the parent
            // chain. A string entry such as "MyAssembly/MyNamespace.MyTags" is split on '/': the
            // first part is loaded as an assembly and the second used as a type name. Extra parts
            // are ignored, and a string without a class part yields null.
            object obj = TagLibrary.GetStatic(namespaceURI);
            if (obj == null)
            {
                obj = taglibs[namespaceURI];
            }
            if (obj == null && parent != null)
            {
                obj = parent.GetTagLibrary(namespaceURI);
            }
            if (obj is TagLibrary)
            {
                return (TagLibrary) obj;
            }
            else if (obj is string)
            {
                string tagLib = ((string) obj);
                string[] args = tagLib.Split('/');
                string assemblyName = null;
                string className = null;
                int n = 0;
                if (n < args.Length)
                {
                    assemblyName = args[n];
                }
                n++;
                if (n < args.Length)
                {
                    className = args[n];
                }
                Type type = null;
                if (assemblyName != null && className != null)
                {
                    try
                    {
                        // Load and type lookup failures surface as ScriptException. A missing type
                        // counts too, because GetType is asked to throw.
                        Assembly assembly = Assembly.Load(assemblyName);
                        type = assembly.GetType(className, true);
                    }
                    catch (Exception e)
                    {
                        throw new ScriptException("无法加载标签库 " + tagLib, e);
                    }
                }
                if (type != null)
                {
                    object instance = Activator.CreateInstance(type);
                    if (instance is TagLibrary)
                    {
                        // The instance replaces the string in this context's table, even when the
                        // string came from a parent, so later lookups here skip loading.
                        taglibs[namespaceURI] = instance;
                        return (TagLibrary) instance;
                    }
                    else
                    {
                        throw new ScriptException("The tag library object mapped to: " + namespaceURI + " is not a TagLibrary. Object = " + instance);
                    }
                }
            }
            // Also reached for entries that are neither a TagLibrary nor a string.
            return null;
        }

        /// <summary>
        /// Registers a tag element name to a particular type
        /// </summary>
        public void RegisterTag(string namespaceURI, string name, Type type)
        {
            TagLibrary taglib = GetLocalTagLibrary(namespaceURI);
            taglib.RegisterTag(name, type);
        }

        /// <summary>
        /// Registers a tag element name to a particular type
        /// </summary>
        public void RegisterTag(string namespaceURI, Type type)
        {
            TagLibrary taglib = GetLocalTagLibrary(namespaceURI);
            taglib.RegisterTag(type);
        }

        private TagLibrary GetLocalTagLibrary(string namespaceURI)
        {
            // An existing library from any level, static or parent, is reused, so RegisterTag can
            // add to a library shared with other contexts. A LocalTagLibrary is created and
            // registered here only when none exists.
            TagLibrary taglib = GetTagLibrary(namespaceURI);
            if (taglib == null)
            {
                taglib = new LocalTagLibrary();
                RegisterTagLibrary(namespaceURI, taglib);
            }
            return taglib;
        }

        /// <summary>
        /// Registers a tag library to a tag library class
        /// </summary>
        public void RegisterTagLibrary(string namespaceURI, TagLibrary taglib)
        {
            // Overwrites any previous entry for the URI. With IsExportLibraries the same object is
            // registered up the chain, so parent and child share it.
            taglibs[namespaceURI] = taglib;
            if (this.IsExportLibraries && parent != null)
            {
                parent.RegisterTagLibrary(namespaceURI, taglib);
            }
        }

        /// <summary>
        /// Registers a tag library to a tag library class
        /// </summary>
        public void RegisterTagLibrary(string namespaceURI, string className)
        {
            // Stores the "Assembly/Class" string for lazy loading by GetTagLibrary, and exports it
            // upward like the instance overload does.
            taglibs[namespaceURI] = className;
            if (this.IsExportLibraries && parent != null)
            {
                parent.RegisterTagLibrary(namespaceURI, className);
            }
        }

        /// <summary>
        /// 判断指定的 NamespaceURI 对应的 TagLibrary 类是否已经注册
        /// </summary>
        /// <param name="namespaceURI"></param>
        /// <returns></returns>
        public bool IsTagLibraryRegistered(string namespaceURI)
        {
            bool exists = TagLibrary.IsRegistered(namespaceURI);
            if (exists) return true;
            // A string entry counts as registered without being loaded, so this can return true
            // while GetTagLibrary later fails.
            exists = taglibs.ContainsKey(namespaceURI);
            if (exists) return true;
            else if (parent != null)
            {
                return parent.IsTagLibraryRegistered(namespaceURI);
            }
            return false;
        }

        /// <summary>
        /// 编译指定的调用标记脚本
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public IScript CompileScript(Url url)
        {
            // Get the compiler loader
            Script.Internal.Parser compiler = new Script.Internal.Parser();
            compiler.Context = this;
            IScript script = compiler.Parse(url);

            return script.Compile();
        }

        /// <summary>
        /// 取得要设置给 Script 的上下文的地址，见 CompileScript
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        internal static Url GetContextUrl(Url url)
        {
            return url.GetBaseUrl();
        }

        /// <summary>
        /// 执行一个独立的脚本
        /// </summary>
        /// <param name="url">脚本路径</param>
        public void RunScript(string url)
        {
            HtmlTextWriter writer = new HtmlTextWriter(null, false);
            this.RunScript(url, writer);
        }

        /// <summary>
        /// 执行一个独立的脚本,并且指定输出的Html书写器
        /// </summary>
        /// <param name="url">脚本路径</param>
        /// <param name="writer">Html书写器</param>
        public void RunScript(string url, HtmlTextWriter writer)
        {
            // A relative url resolves against CurrentUrl, which must be set. Each call builds a
            // new parser through CompileScript.
            Url resolvedUrl = this.currentUrl.Combine(url);

            // Get the compiler loader
            IScript script = this.CompileScript(resolvedUrl);
            script.Run(this, writer);
        }

        /// <summary>
        /// 转换某个虚地址
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string ConvertUrl(string url)
        {
            // RootPath is PageInfo's mapped root prefix, such as "admin/", or null when the page
            // path had none.
            return WebUtils.ConvertUrl(url, this.pageInfo.RootPath);
        }

        /// <summary>
        /// 增加验证规则
        /// </summary>
        /// <param name="type"></param>
        public void AddValidationType(Type type)
        {
            AddValidationType(string.Empty, type);
        }

        /// <summary>
        /// 增加数据验证规则
        /// </summary>
        /// <param name="dataField"></param>
        /// <param name="type"></param>
        public void AddValidationType(string dataField, Type type)
        {
            if (null == type) throw new ArgumentNullException("type");
            // Types and rules share one dictionary whose Add throws on a duplicate key, so each
            // dataField holds a single entry. The parameterless overloads and SetValidation's root
            // rule all use string.Empty, so only one of them can be added per context.
            validationRules.Add(dataField, type);
        }

        /// <summary>
        /// 增加数据验证规则根节点
        /// </summary>
        /// <param name="rule"></param>
        public void AddValidationRule(ValidationRule rule)
        {
            AddValidationRule(string.Empty, rule);
        }

        /// <summary>
        /// 设置数据验证混合属性
        /// </summary>
        /// <param name="dataField"></param>
        /// <param name="attribute"></param>
        internal ValidationRule SetValidation(string dataField, ValidatorAttribute attribute)
        {
            // The first call creates the root rule and adds it under string.Empty; later calls
            // only add children to it.
            if (rootValidationRule == null)
            {
                rootValidationRule = new ValidationRule();
                AddValidationRule(rootValidationRule);
            }
            return rootValidationRule.AddChild(dataField, attribute);
        }

        /// <summary>
        /// 增加数据验证规则
        /// </summary>
        /// <param name="dataField"></param>
        /// <param name="rule"></param>
        public void AddValidationRule(string dataField, ValidationRule rule)
        {
            if (null == rule) throw new ArgumentNullException("rule");
            validationRules.Add(dataField, rule);
        }
    }


    /// <summary>
    /// <c>BrowserHelper</c> 类，提供用来检测客户端浏览器类型及是否是移动浏览器的方法。
    /// </summary>
    public class BrowserHelper
    {
        private HttpBrowserCapabilities browser;
        /// <summary>
        /// Uses the current request, so it needs an active HttpContext.
        /// </summary>
        public BrowserHelper() : this(HttpContext.Current.Request) {}
        private string userAgent=string.Empty;
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="request"></param>
        public BrowserHelper(HttpRequest request)
        {
            // A null request leaves browser null, so the browser-name tests return false and
            // UserAgent stays empty.
            if (request == null) return;
            this.browser = request.Browser;
            // UserAgent may be null here. The UserAgent property then returns empty, and the
            // substring tests return false.
            this.userAgent = request.UserAgent;
        }
        /// <summary>
        /// 判断客户端浏览器是否是IE及兼容浏览器
        /// </summary>
        public bool IsIE
        {
            // Either the IsBrowser check or an exact Browser name of "InternetExplorer" counts.
            get { return this.browser != null && (this.browser.IsBrowser("IE") || this.browser.Browser == "InternetExplorer"); }
        }

        /// <summary>
        /// 判断是否符合标准，IE 8 以下版本视为不符合标准。
        /// </summary>
        public bool IsStandard
        {
            get {
                if(this.IsIE)
                {
                    // Non-IE browsers always count as standard; IE needs a major version of 8 or
                    // more.
                    return this.browser.MajorVersion >= 8;
                }else return true;
            }
        }

        /// <summary>
        /// 判断客户端浏览器是否是Mozilla Firefox浏览器。
        /// </summary>
        public bool IsFirefox
        {
            // Exact, case-sensitive comparison with the browser name ASP.NET reports.
            get { return this.browser != null && this.browser.Browser == "Firefox"; }
        }
        /// <summary>
        /// 判断客户端浏览器是否是Safari浏览器。
        /// </summary>
        public bool IsSafari
        {
            get { return this.browser != null && this.browser.Browser == "AppleMAC-Safari"; }
        }
        /// <summary>
        /// 判断客户端浏览器是否是Chrome浏览器。
        /// </summary>
        public bool IsChrome
        {
            // Also true for every client that IsSafari matches.
            get { return this.IsSafari || (this.browser != null && this.browser.Browser == "Chrome"); }
        }
        /// <summary>
        /// 判断客户端浏览器是否是Apple IPad浏览器。
        /// </summary>
        public bool IsIPad
        {
            // Case-sensitive substring match on the user agent.
            get { return this.userAgent!=null && this.userAgent.IndexOf("iPad")>-1; }
        }

        /// <summary>
        /// 判断客户端浏览器是否是Apple IPhone浏览器。
        /// </summary>
        public bool IsIPhone
        {
            get { return this.userAgent != null && this.userAgent.IndexOf("iPhone") > -1; }
        }

        /// <summary>
        /// 客户端浏览器的UserAgent。
        /// </summary>
        public string UserAgent
        {
            get { return this.userAgent ?? string.Empty; }
        }

        /// <summary>
        /// 判断客户端浏览器是否是基于Android系统的
        /// </summary>
        public bool IsAndroid
        {
            get {
                //Mozilla/5.0 (Linux; U; Android 2.2; en-us; Nexus One Build/FRF91) AppleWebKit/533.1 (KHTML, like Gecko) Version/4.0 Mobile Safari/533.1
                //Mozilla/5.0 (Linux; U; Android 2.3.6; en-us; Nexus S Build/GRK39F) AppleWebKit/533.1 (KHTML, like Gecko) Version/4.0 Mobile Safari/533.1
                //Mozilla/5.0 (Linux; U; Android 4.0.4; en-us; Galaxy Nexus Build/IMM76B) AppleWebKit/534.30 (KHTML, like Gecko) Version/4.0 Mobile Safari/534.30
                //Mozilla/5.0 (Linux; Android 4.0.4; Galaxy Nexus Build/IMM76B) AppleWebKit/535.19 (KHTML, like Gecko) Chrome/18.0.1025.133 Mobile Safari/535.19
                //Mozilla/5.0 (Linux; Android 4.0.4; Galaxy Nexus Build/IMM76B) AppleWebKit/535.7 (KHTML, like Gecko) CrMo/16.0.912.75 Mobile Safari/535.7
                if (this.userAgent == null) return false;
                // Any of three forms counts: "; Android", " Android/", or both " Linux" and "
                // Android" anywhere in the string.
                return this.userAgent.IndexOf("; Android") > -1 || this.userAgent.IndexOf(" Android/") > -1 || (this.userAgent.IndexOf(" Linux") > -1 && this.userAgent.IndexOf(" Android") > -1);
            }
        }

        /// <summary>
        /// ROKH 的IOS客户端
        /// </summary>
        public bool IsIOSRokh
        {
            get 
            {
                if (this.IsIPad || this.IsIPhone)
                {
                    // userAgent is non-null here because IsIPad or IsIPhone already checked it. An
                    // iPad or iPhone agent without " Safari/" qualifies.
                    return this.userAgent.IndexOf(" Safari/") < 0;
                }
                return false;
            }
        }

        /// <summary>
        /// ROKH 的Android客户端
        /// </summary>
        public bool IsAndroidRokh
        {
            get
            {
                // Identical to IsAndroid.
                return this.IsAndroid;
            }
        }

        /// <summary>
        /// 判断客户端浏览器是否是基于PC的
        /// </summary>
        public bool IsPC
        {
            // Anything that is not iPad, iPhone or Android counts as PC, including other mobile
            // agents.
            get { return !this.IsIPad && !this.IsIPhone && !this.IsAndroid; }
        }
    }

    #region 脚本使用的 Session 参数对象
    internal class ContextSession : IPropertyGetter
    {
        private HttpSessionState session;

        public ContextSession(HttpSessionState session)
        {
            this.session = session;
        }

        #region IPropertyGetter 成员

        object IPropertyGetter.GetValue(string name)
        {
            // A missing key and a stored null both raise ScriptException rather than yielding
            // null.
            object obj = session[name];
            if (obj == null) throw new ScriptException("Session 没有初始化 " + name + " 变量");
            return obj;
        }

        #endregion
    }
    #endregion

    #region 脚本使用的 Application 参数对象
    internal class ContextApplication : IPropertyGetter
    {
        private HttpApplicationState application;

        public ContextApplication(HttpApplicationState application)
        {
            this.application = application;
        }

        #region IPropertyGetter 成员

        object IPropertyGetter.GetValue(string name)
        {
            // As with the session, a missing or null value raises ScriptException.
            object obj = application[name];
            if (obj == null) throw new ScriptException("Application 没有初始化 " + name + " 变量");
            return obj;
        }

        #endregion
    }
    #endregion

    #region 脚本使用的 Request 参数对象
    internal class ContextRequest : IPropertyGetter
    {
        private HttpRequest requst;

        public ContextRequest(HttpRequest requst)
        {
            this.requst = requst;
        }

        #region IPropertyGetter Members

        object IPropertyGetter.GetValue(string name)
        {
            // Params merges query string, form, cookie and server variable values; a missing name
            // yields an empty string instead of null.
            string obj = requst.Params[name];
            return (obj ?? string.Empty);
        }

        #endregion
    }
    #endregion

    #region 脚本使用的 Server 参数
    internal class ContextServer : IPropertyGetter
    {
        #region IPropertyGetter Members

        object IPropertyGetter.GetValue(string name)
        {
            // Only "VirPath" is supported: it returns AppRootPath without its last character, so
            // "/app/" becomes "/app". Any other name throws NotImplementedException.
            if (name == "VirPath")
            {
                string root = WebUtils.AppRootPath;
                return root.Substring(0, root.Length - 1);
            }
            else
            {
                throw new NotImplementedException("不支持属性 " + name);
            }
        }

        #endregion
    }
    #endregion
}
