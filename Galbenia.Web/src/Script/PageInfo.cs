/*
 * Derives a Galbenia page's naming and URL data from its app-relative script path, and builds URLs
 * for its web and script resources. Init takes either the current request or an explicit path and
 * optionally routes it. ParsePath then maps the first path segment through the configured PathMap
 * to an assembly name and a root prefix, and ControllerName, PageName, BaseUrl and the Ajax paths
 * are all derived from those values. SetControllerName must come before SetController, because
 * SetController looks up web service methods by ControllerPath. Unless JavaScript debugging is on,
 * script resource URLs pass through a process-wide cache that swaps each script path for the
 * binary path its assembly declares.
 */
using System;
using System.Web;
using Galbenia.Expressions;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Web.UI;
using Galbenia.Web.Common;
using Galbenia.Web.Handlers;
using Galbenia.Web.Ajax;
using Galbenia.Web.Configuration;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// PageInfo 包含当前页面的基本信息
    /// </summary>
    public class PageInfo
    {
        /// <summary>
        /// Gspx 文件的扩展名
        /// </summary>
        internal const string cGspx = ".gspx";
        /// <summary>
        /// Config-Pane 文件的扩展名
        /// </summary>
        internal const string cGdpx = ".gdpx";
        /// <summary>
        /// Suffix appended to ControllerPath to form AjaxPath, and the key checked for web service
        /// methods.
        /// </summary>
        const string cAjax = ".ajax";
        /// <summary>
        /// Shared by all instances. The static constructor sets it from configuration,
        /// RegisterPagesAssembly replaces it, and ParsePath returns it for paths with no mapped
        /// root.
        /// </summary>
        private static string rootAssemblyName;
        /// <summary>
        /// Keeps the path-derived controller name after SetControllerName replaces ControllerName.
        /// </summary>
        private string gspxControllerName = "";

        /// <summary>
        /// Maps an assembly name to a Hashtable of script path to binary path. The synchronized
        /// wrapper allows unlocked reads, and each inner table is filled completely before it is
        /// stored.
        /// </summary>
        private static readonly Hashtable assemblyScriptResourceMap = Hashtable.Synchronized(new Hashtable());
        
        /// <summary>
        /// PagesAssembly from configuration wins. If it is empty, the PathMap entry under the empty
        /// key names the root assembly; if neither exists, the name stays null.
        /// </summary>
        static PageInfo()
        {
            rootAssemblyName = GalbeniaWebSection.ApplicationSettings.PagesAssembly;
            if (string.IsNullOrEmpty(rootAssemblyName))
            {
                Hashtable map = GalbeniaWebSection.ApplicationSettings.PathMap;
                if (map != null)
                {
                    rootAssemblyName = (string)map[string.Empty];
                }
            }
        }
        internal ScriptRouter Router
        {
            get { return router; }
            set { router = value; }
        }

        HttpContext context;
        string scriptPath;
        string baseUrl;
        string assemblyName;
        string controllerName;
        string pageName;
        Controller controller;
        bool hasWebService;
        string rootPath;
        ScriptRouter router;

        /// <summary>
        /// AppRelativeCurrentExecutionFilePath starts with "~/", so Substring(2) leaves a path such
        /// as "admin/users/list.gspx". The context is kept for IsJsDebuggingEnabled.
        /// </summary>
        internal void Init(HttpContext context)
        {
            this.context = context;
            HttpRequest request = context.Request;
            Init(request.AppRelativeCurrentExecutionFilePath.Substring(2));
        }

        internal void Init(string scriptPath)
        {
            bool hasRouter = Router != null;
            //优先级：指定的Path > Request.Path
            string path = scriptPath;
            if (hasRouter)
            {
                // The router rewrites only scriptPath. The unrouted copy in path still drives
                // ControllerName, while the routed one drives AssemblyName, PageName and BaseUrl.
                scriptPath = Router.Invoke(scriptPath);
            }
            this.scriptPath = scriptPath;
            // Only the stripped path is used here. rootPath is then taken from the routed path.
            ParsePath(ref path);
            // ParsePath sets rootPath only on a match. Clearing it here stops the first call's
            // prefix from surviving when the routed path has no mapped root.
            rootPath = null;
            assemblyName = ParsePath(ref scriptPath);

            // Trace for "admin/users/list.gspx" with no router and PathMap mapping "admin" to
            // "Admin.Pages": path becomes "users/list.gspx", AssemblyName "Admin.Pages", RootPath
            // "admin/", ControllerName "Admin.Pages.users.list" and PageName "users/list.gspx".
            // With an AppRootPath of "/app/", BaseUrl is "/app/admin/users/".
            controllerName = assemblyName + "." + Path.GetFileNameWithoutExtension(path.Replace('/', '.'));
            gspxControllerName = controllerName;
            // ChangeExtension forces the .gspx extension, whatever extension the routed path
            // carried.
            pageName = Path.ChangeExtension(scriptPath, cGspx);

            baseUrl = WebUtils.AppRootPath + rootPath + scriptPath;
            // Everything after the last '/' is dropped, so BaseUrl ends in '/' and names the
            // page's folder.
            int p = baseUrl.LastIndexOf('/');
            if (p >= 0)
            {
                baseUrl = baseUrl.Substring(0, p + 1);
            }
        }


        internal string ScriptPath
        {
            get { return this.scriptPath; }
        }

        /// <summary>
        /// A match needs a non-empty first segment followed by '/'. The segment is then stripped
        /// from path, rootPath becomes the segment plus '/', and the mapped assembly is returned. A
        /// path with no '/', one starting with '/', or one whose first segment is unmapped is left
        /// unchanged, leaves rootPath as it was and yields the root assembly name.
        /// </summary>
        internal string ParsePath(ref string path)
        {
            Hashtable map = GalbeniaWebSection.ApplicationSettings.PathMap;
            if (map != null)
            {
                int p = path.IndexOf('/');
                if (p > 0)
                {
                    string root = path.Substring(0, p);
                    string assemblyName = (string)map[root];
                    if (assemblyName != null)
                    {
                        path = path.Substring(p + 1);
                        rootPath = root + '/';
                        return assemblyName;
                    }
                }
            }
            return rootAssemblyName;
        }

        /// <summary>
        /// Replaces the root assembly name for all instances and registers the assembly with
        /// ResourceHandler under that name.
        /// </summary>
        internal static void RegisterPagesAssembly(Assembly assembly)
        {
            rootAssemblyName = assembly.GetName().Name;

            ResourceHandler.AddAssembly(rootAssemblyName, assembly);
        }

        /// <summary>
        /// HasWebService is computed from the current ControllerPath, so any SetControllerName call
        /// must come first. A null controller skips the lookup and leaves the previous flag in
        /// place.
        /// </summary>
        internal void SetController(Controller value)
        {
            controller = value;
            if (value != null)
            {

                hasWebService = WebServiceClientProxyGenerator.HasWebServiceMethod(ControllerPath + cAjax);

            }
        }

        /// <summary>
        /// Saves the name being replaced into GspxControllerName before switching. A second call
        /// therefore saves the first override, not the path-derived name.
        /// </summary>
        internal void SetControllerName(string value)
        {
            gspxControllerName = controllerName;
            controllerName = value;
        }

        /// <summary>
        /// Galbenia 页面的根程序集的名称
        /// </summary>
        public static string RootAssemblyName
        {
            get { return rootAssemblyName; }
        }

        /// <summary>
        /// Galbenia 页面所属程序集的名称
        /// </summary>
        public string AssemblyName
        {
            get { return assemblyName; }
        }

        /// <summary>
        /// 控制器的名称，即页面文件名 + 默认的命名空间
        /// </summary>
        public string ControllerName
        {
            get { return controllerName; }
        }


        internal string GspxControllerName
        {
            get { return gspxControllerName; }
        }
        /// <summary>
        /// 页面的名称，页面的后缀名是 .gspx
        /// </summary>
        public string PageName
        {
            get { return pageName; }
        }

        /// <summary>
        /// 页面的文件名部分
        /// </summary>
        public string PageFilename
        {
            get { return Path.GetFileName(pageName); }
        }

        /// <summary>
        /// 控制器的路径
        /// </summary>
        public string ControllerPath
        {
            // Joins the assembly and the dotted controller name with '/', e.g.
            // "Admin.Pages/Admin.Pages.users.list".
            get { return assemblyName + "/" + controllerName; }
        }

        /// <summary>
        /// 页面的相对路径
        /// </summary>
        public string BaseUrl
        {
            get { return this.baseUrl; }
        }

        /// <summary>
        /// 控制器
        /// </summary>
        internal Controller Controller
        {
            get { return controller; }
        }

        /// <summary>
        /// 是否有控制器
        /// </summary>
        public bool HasController
        {
            get { return controller != null; }
        }

        internal bool HasWebService
        {
            get { return hasWebService; }
        }

        internal string AjaxPath
        {
            get { return ControllerPath + cAjax; }
        }

        internal string WebMethodBasePath
        {
            get
            {
                // Example with AppRootPath "/app/":
                // "/app/Admin.Pages/Admin.Pages.users.list.ajax". GetWebMethodPath then appends
                // "/" and the method name.
                return WebUtils.AppRootPath + AjaxPath;
            }
        }

        internal string RootPath
        {
            get { return rootPath; }
        }

        internal string GetWebMethodPath(string methodName)
        {
            return WebMethodBasePath + '/' + methodName;
        }

        /// <summary>
        /// 取得输出静态资源的根路径
        /// </summary>
        /// <returns></returns>
        public static string GetAssemblyWebResourceRootPath(string assemblyName, bool useVersionTag)
        {
            // Example without a version tag: "/app/R.axd?Galbenia.Web/". With a tag,
            // ResourceHandler's tag for the assembly replaces the name.
            return string.Format("{0}R.axd?{1}/", WebUtils.AppRootPath, useVersionTag ? ResourceHandler.GetAssemblyResourceTag(assemblyName) : assemblyName);
        }

        /// <summary>
        /// 取得静态资源的地址
        /// </summary>
        /// <returns></returns>
        public string GetWebResourceUrl(string path)
        {
            // Always uses the version tag, with the page's own assembly.
            return GetAssemblyWebResourceRootPath(assemblyName, true) + path;
        }

        public string GetGalbeniaWebResourceUrl(string path)
        {
            // Same as GetWebResourceUrl, but for the framework's own "Galbenia.Web" assembly.
            return GetAssemblyWebResourceRootPath("Galbenia.Web", true) + path;
        }

        private bool IsJsDebuggingEnabled
        {
            get
            {
                // The configuration switch overrides everything. Otherwise "DebugJs=1" turns
                // debugging on for the session and "DebugJs=0" turns it off. The session flag then
                // persists across requests. This branch needs the HttpContext from
                // Init(HttpContext), else the current request's, and an active session.
                if (GalbeniaWebSection.ApplicationSettings.EnableDebugJs)
                {
                    //优先级最高
                    return true;
                }
                else
                {
                    HttpContext context = this.context ?? HttpContext.Current;
                    string debug = context.Request.QueryString["DebugJs"];
                    if ("1" == debug)
                    {
                        context.Session["__DebugJs"] = true;
                        return true;
                    }
                    else if ("0" == debug)
                    {
                        context.Session.Remove("__DebugJs");
                        return false;
                    }
                    else if (context.Session["__DebugJs"] != null)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 取得脚本资源的地址
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public string GetAssemblyScriptResourceUrl(string assemblyName, string path)
        {
            return GetAssemblyScriptResourceUrl(assemblyName, path, true);
        }


        /// <summary>
        /// 取得脚本资源的地址
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <param name="path"></param>
        /// <param name="useVersionTag"></param>
        /// <returns></returns>
        public string GetAssemblyScriptResourceUrl(string assemblyName, string path, bool useVersionTag)
        {
            // The path is rewritten first, so the root is prefixed to the declared binary path
            // whenever one exists.
            ModifyAssemblyScriptResourcePath(assemblyName, ref path);

            return GetAssemblyWebResourceRootPath(assemblyName, useVersionTag) + path;
        }

        //缓存脚本文件对应的路径，防止每次都读取程序集的特性。
        internal void ModifyAssemblyScriptResourcePath(string assemblyName, ref string path)
        {
            // With debugging on, the path is used exactly as given and the cache is neither read
            // nor built.
            if (!IsJsDebuggingEnabled)//如果处于正式运行阶段
            {
                // Double-checked: an unlocked read, then a second read under the lock, so only one
                // thread reflects over a given assembly's attributes.
                Hashtable map = (Hashtable)assemblyScriptResourceMap[assemblyName];
                if (map == null)
                {
                    Monitor.Enter(assemblyScriptResourceMap);
                    try
                    {
                        map = (Hashtable)assemblyScriptResourceMap[assemblyName];
                        if (map == null)
                        {
                            map = new Hashtable();
                            Assembly asm = ResourceHandler.GetAssembly(assemblyName);
                            // A later attribute with the same ScriptPath overwrites an earlier
                            // one. An assembly with no attributes caches an empty table, so
                            // reflection runs at most once per name.
                            ScriptResourceAttribute[] attrs = (ScriptResourceAttribute[])asm.GetCustomAttributes(typeof(ScriptResourceAttribute), false);
                            foreach (ScriptResourceAttribute attr in attrs)
                            {
                                map[attr.ScriptPath] = attr.BinaryPath;
                            }
                            assemblyScriptResourceMap[assemblyName] = map;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(assemblyScriptResourceMap);
                    }
                }
                // Paths the assembly does not declare are returned unchanged.
                if (map.ContainsKey(path))
                {
                    path = (string)map[path];
                }
            }
        }

        /// <summary>
        /// 取得当前页面的脚本资源的地址
        /// </summary>
        /// <param name="path">脚本资源的相对路径</param>
        /// <returns></returns>
        public string GetScriptResourceUrl(string path)
        {
            return GetAssemblyScriptResourceUrl(this.assemblyName, path);
        }


        /// <summary>
        ///取得当前页面的脚本资源的地址
        /// </summary>
        /// <param name="path">脚本资源的相对路径</param>
        /// <param name="useVersionTag">是否使用版本标签缓存</param>
        /// <returns></returns>
        public string GetScriptResourceUrl(string path,bool useVersionTag)
        {
            return GetAssemblyScriptResourceUrl(this.assemblyName, path, useVersionTag);
        }
    }
}
