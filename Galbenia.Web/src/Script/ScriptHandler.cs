/*
 * Serves page requests by resolving a controller type for the page, running its login check and
 * initialization, then compiling the page script and rendering it into a buffer that is written
 * out, gzip-compressed when allowed. DoProcessRequest sets the order: input validation,
 * call-context and SQL-debug setup, InvokeController, InitResponse, rendering or the cached Gspx
 * path, then DoResponseWrite. Controller types and compiled scripts sit in static tables keyed by
 * controller name and shared by all requests. When the controller refuses to render, the redirect
 * or error is written at once and rendering is skipped.
 */
namespace Galbenia.Web.Script {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Web.Configuration;
    using System.Web.SessionState;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Common;
    using Galbenia.Web.Configuration;
    using Galbenia.Web.Handlers;
    using Galbenia.Web.Script.Internal;
    using System.Xml;
    using Galbenia.Web.Script.UI;
#pragma warning disable 0436
    public class ScriptHandler:IHttpHandler,IRequiresSessionState
    {
        /// <summary>
        /// Runs once, before the first use of the type, so Platform.Init has finished before any
        /// request is handled.
        /// </summary>
        static ScriptHandler()
        {
			Platform.Init();
        }
        void IHttpHandler.ProcessRequest(HttpContext context)
        {
            this.DoProcessRequest(context);
        }
        
       
        /// <summary>
        /// Synchronized wrapper, because lookups and writes happen from concurrent requests without
        /// a lock.
        /// </summary>
        private static readonly Hashtable controllerTypeCache = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Written only while scriptCacheLock is held; reads at the top of CompileScript happen
        /// without the lock.
        /// </summary>
        private static readonly Hashtable scriptCache = new Hashtable();
        private static readonly object scriptCacheLock = new object();
        /// <summary>
        /// Each call builds a fresh context; subclasses override this to adjust the context before
        /// it is used.
        /// </summary>
        protected virtual ScriptContext ScriptContext
        {
            get { return new ScriptContext(); }
        }

        private void DoProcessRequest(HttpContext context)
        {
            PagesSection pagesConfig = (PagesSection)ConfigurationManager.GetSection("system.web/pages");
            // Input is validated unless the pages section exists and turns validation off; a
            // missing section counts as on.
            if ( pagesConfig == null || pagesConfig.ValidateRequest)
            {
                context.Request.ValidateInput();
            }

             HttpResponse response = context.Response;
            response.Clear();
            ScriptContext scriptContext = this.ScriptContext;
            scriptContext.HttpContext = context;

            ApplicationContext.InitCallContext(context);
            InitSqlDebug(context);
            // When the controller refuses to render, the redirect or error has already been
            // written, so nothing more is done here.
            if (!InvokeController(scriptContext, response))
            {
                return;
            }

            InitResponse(response, scriptContext);

            // Initial capacity of 0xFFFF (65535) characters for the rendered page.
            StringBuilder buffer = new StringBuilder(0xFFFF);
            try
            {
                if (Settings.GspxResolveCache== true)
                {
                    DealGspxBuffer(response,scriptContext,buffer);
                }
                else
                {
                    RunScript(scriptContext, new HtmlTextWriter(buffer, !string.IsNullOrEmpty(context.Request.QueryString["DebugHtml"])));
                }
            }
            catch (Exception exception)
            {
                // In each handled case any partial page output is discarded by setting the length
                // to 0, so only the error block is sent.
                if(exception.GetIsMessageException())
                {
                 
                    buffer.Length = 0;
                    PrepareResponseErrorOutput(scriptContext, exception.Message, buffer);
                }
                else
                if(exception.GetIsSessionException())
                {
					// Session-type failures also clear the session, so the next request starts
					// without the old state.
					scriptContext.Session.Clear();
                    buffer.Length = 0;
                    PrepareResponseErrorOutput(scriptContext,"产品已升级，会话已失效，请按F5刷新或重新登录后才能继续使用!", buffer);
                }
                else if (!(exception is ThreadAbortException))
                {
                    buffer.Length = 0;
                    PrepareResponseErrorOutput(scriptContext, exception.Message, buffer);
                    Common.InternalUtils.LogError("页面请求出错", exception, context.Request, context.Session);
                }
                else
                {
                    // ThreadAbortException is rethrown, so a redirect or end that aborts the
                    // thread leaves the buffer unwritten.
                    throw;
                }
            }
            DoResponseWrite(context, response, buffer);
        }

        private static void DealGspxBuffer(HttpResponse response, ScriptContext scriptContext, StringBuilder buffer)
        {
            StringBuilder builder = new StringBuilder();
            GspxResolveHandler.GetGspxCache(response, scriptContext, builder);

            // ServerResolve is set in InvokeController when the controller type carries
            // ResolveAttribute.
            if (scriptContext.ServerResolve)
            {
                PageTag pageTag = new PageTag();
                pageTag.Title = "欢迎访问...";
                pageTag.Context = scriptContext;
                // The cached reply is serialized and embedded in a page whose init script parses
                // it on the client, then either alerts the server error or hands the result to the
                // form's loaded callback.
                pageTag.AddInitScript(string.Format(@"
                            var pageEx = new Sys.Net.PageRequestEx(true);
                            var gspxString = '{0}';
                            var delta = pageEx._parseReply(gspxString, true);",Galbenia.Web.Ajax.JavaScriptSerializer.SerializeInternal(builder.ToString())));
                pageTag.AddInitScript(@"
                            if (delta.error) {
                                var error = Sys.Net.WebServiceProxy.formatWebServiceFailedServerError(delta.error);
                                $common.alert(error);
                            } else {
                                var delegateSuccess = Function.createDelegate(form, form.serverResolvePageLoaded);
                                pageEx._doSuccess(delegateSuccess, delta);
                            }");

                HtmlTextWriter writer = new HtmlTextWriter(buffer, true);

                pageTag.DoRenderPage(writer);
            }
            else
            {
                // Without server resolve, the cached text is sent as the page body unchanged.
                buffer.Append(builder);
            }
        }

        private static void DoResponseWrite(HttpContext context, HttpResponse response, StringBuilder buffer)
        {
            // Compression needs both the application setting and the ResourceHandler check for the
            // request; otherwise the text goes out as is.
            if (GalbeniaWebSection.ApplicationSettings.EnableCompression && Galbenia.Web.Handlers.ResourceHandler.IsCompressionEnabled(context,true))
            {
                response.AddHeader("Content-encoding", "gzip");

                // The stream is opened with leaveOpen true, so closing it flushes the gzip data
                // without closing the response stream.
                Stream stream = new GZipStream(response.OutputStream, CompressionMode.Compress, true);
                // Bytes use the response's content encoding, which InitResponse sets to
                // InternalUtils.DefaultEncoding.
                byte[] bts = response.ContentEncoding.GetBytes(buffer.ToString());
                stream.Write(bts,0,bts.Length);
                stream.Close();
            }
            else
            {
                response.Output.Write(buffer.ToString());
            }
        }

       private static void InitResponse(HttpResponse response, ScriptContext scriptContext)
        {
            // Pages are never cached. Async requests get text/plain and normal pages text/html,
            // both with the configured charset name; only normal pages may get the P3P header.
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            if (scriptContext.IsAsyncRequest)
            {
                response.ContentType = "text/plain; charset=" + GalbeniaWebSection.ApplicationSettings.DefaultEncodingName;
            }
            else
            {
                response.ContentType = "text/html; charset=" + GalbeniaWebSection.ApplicationSettings.DefaultEncodingName;
                CheckAddP3PHeader(response);
            }
            response.ContentEncoding = InternalUtils.DefaultEncoding;
            Ajax.AjaxHandler.AddRequestIDHeader(response);
        }

        private static void CheckAddP3PHeader(HttpResponse response)
        {
            if (Settings.AddP3PHeader)
            {
                response.AddHeader("P3P", "CP=CAO PSA OUR");
            }
        }
        /// <summary>
        /// Unless the client is Silverlight, a full error page is sent with the normal headers. Otherwise the raw
        /// error text is sent as text/plain.
        /// </summary>
        private static void EndResponse(HttpResponse response, ScriptContext scriptContext, string responseError)
        {
            bool isSilverlightClient;
            bool isV5Client;
            // Only the Silverlight flag is used here; the call also sets up response encoding for
            // the request.
            AjaxHandler.InitResponseEncoding(scriptContext.HttpContext, out isSilverlightClient, out isV5Client);
            if(!isSilverlightClient)
            {
                StringBuilder buffer = new StringBuilder();
                PrepareResponseErrorOutput(scriptContext, responseError, buffer);
                // Headers are set here because DoProcessRequest returns before its own
                // InitResponse when the controller reports an error.
                InitResponse(response, scriptContext);
                response.Write(buffer.ToString());
            }
            else
            {
                response.Cache.SetCacheability(HttpCacheability.NoCache);
                response.ContentType = "text/plain";
                response.Write(responseError);
            }
        }

        private static void PrepareResponseErrorOutput(ScriptContext scriptContext, string responseError, StringBuilder output)
        {
            // Normal pages get a full HTML error block; async requests get the block format
            // PageTag builds for async replies.
            if(!scriptContext.IsAsyncRequest)
            {
                // A configured friendly-error provider takes over the HTML entirely; otherwise the
                // default block is built.
                if(Settings.IExceptionFriendly!=null)
                {
                    output.Append(Settings.IExceptionFriendly.GetHtml(scriptContext,responseError));
                }else
                {
                    string errorCss = scriptContext.PageInfo.GetGalbeniaWebResourceUrl("skins/error.css");
                    // The error text is HTML-encoded, while CustomHelpHTML is inserted as is.
                    string html = string.Format(@"<link type='text/css' rel='stylesheet' href='{0}'>
                                      <div class='ErrorCaption'>系统出现异常，请刷新后重试！如果重试不能解决问题，请将以下错误信息一并反馈给我们</div>
                                      <div class='ErrorException'>
                                       <pre><p><span class='ErrorTitle'>错误信息:</span>{1}</p></pre>
                                      <div class='CustomHelper'>{2}</div>
                                      </div>", errorCss, HttpUtility.HtmlEncode(responseError), Settings.CustomHelpHTML);
                    output.Append(html);
                }
            }
            else
            {
                PageTag.PrepareAsyncPageErrorBlock(output, responseError);
            }
        }
        private static void InitSqlDebug(HttpContext context)
        {
            DoInitSqlDebug(context, "DebugSql", "__DebugSql");
        }

        private static void DoInitSqlDebug(HttpContext context, string queryStringKey, string sessionKey)
        {
            // Only local requests can toggle the flag. DebugSql=1 stores true in the session,
            // DebugSql=0 removes it, any other value leaves it as it was, and the flag persists
            // across requests in that session.
            if (context.Request.IsLocal)
            {
                string para = context.Request.QueryString[queryStringKey];
                if (para != null)
                {
                    if ("1"== para)
                    {
                        context.Session[sessionKey] = true;
                    }
                    else if ("0" == para)
                    {
                        context.Session.Remove(sessionKey);
                    }
                }
            }
        }


        internal static void RunScript(ScriptContext scriptContext, HtmlTextWriter writer)
        {
            // Compiling goes through the script cache, so after the first request for a controller
            // only Run does work.
            IScript script = CompileScript(scriptContext);
            script.Run(scriptContext, writer);
        }

        internal static IScript CompileScript(ScriptContext scriptContext)
        {

            string cacheKey = scriptContext.PageInfo.ControllerName;
            IScript script = (IScript)scriptCache[cacheKey];
            if (script != null)
            {
                return script;
            }
            // Double-checked lookup: the cache is read again under the lock so a script compiled
            // by a concurrent request is reused.
            lock (scriptCacheLock)
            {
                script = (IScript)scriptCache[cacheKey];
            
                string assemblyName = scriptContext.PageInfo.AssemblyName;
                string pageName = scriptContext.PageInfo.PageName;
                Parser parser = new Parser();
                parser.Context = scriptContext;
                // With debugging on and a local file found, the script is parsed from that file
                // and, as script is then non-null, never cached, so each such request recompiles
                // it.
                if(scriptContext.IsDebuggingEnabled)
                {
                    script = ParseScript(scriptContext, script, assemblyName, pageName, parser); 
                }
            
                    if(script==null)
                    {
					    // Otherwise the page is loaded as a resource stream from the page
					    // assembly, and its physical path becomes the parser's file name.
					    Assembly assembly = ResourceHandler.GetAssembly(assemblyName);
					    string fullPhysicalPath;
					    Stream scriptStream = ResourceHandler.LoadResourceStream(assembly, assemblyName, pageName, out fullPhysicalPath);
					    parser.Filename = new Url(fullPhysicalPath).ToString();
                        IDynamicGspxConfig config = null;
                        // Controllers implementing IDynamicGspxConfig rewrite the page XML before
                        // parsing and decide through NeedCache whether the result is cached.
                        if (scriptContext.PageInfo.Controller is IDynamicGspxConfig)
                        {
                            config = (scriptContext.PageInfo.Controller as IDynamicGspxConfig);
                            using (XmlTextReader reader = new XmlTextReader(scriptStream))
                            {
                                scriptStream = config.Build(reader);
                            }
                        }
					    script = parser.Parse(scriptStream);
					    script = script.Compile();
                        if (config == null || config.NeedCache(cacheKey))
                        {
                            scriptCache[cacheKey] = script;
                        }
                    }
            }
            return script;
        }

         private static IScript ParseScript(ScriptContext scriptContext, IScript script, string assemblyName, string pageName, Parser parser)
        {
            String path = ResourceHandler.GetLocalFilePath(assemblyName,pageName);
            // No local file means the passed-in script is returned as it is, usually null, so
            // CompileScript falls back to the resource stream.
            if (path == null)
                return script;
            if (scriptContext.PageInfo.Controller is IDynamicGspxConfig)
            {
                using (XmlTextReader reader = new XmlTextReader(path))
                {
                    Stream scriptStream = (scriptContext.PageInfo.Controller as IDynamicGspxConfig).Build(reader);
                    script = parser.Parse(scriptStream);
                }
            }
            else
            {
                script = parser.Parse(path);
            }
            return script.Compile();
        }
        internal static bool InvokeController(ScriptContext scriptContext, HttpResponse response)
        {
            string responseRedirect;
            string responseError;
            bool canRender = InvokeController(scriptContext, out responseRedirect, out responseError);
            // On refusal the P3P header is added first; then either a redirect (endResponse false,
            // so the thread is not aborted) or an error page is written. If both are null, as
            // after IsEnded or a thread abort, nothing is written here.
            if (!canRender)
            {
                CheckAddP3PHeader(response);
                if (responseRedirect != null)
                {
                    if (!scriptContext.IsAsyncRequest)
                    {
                        response.Redirect(responseRedirect,false);
                    }
                    else
                    {
                        response.Redirect(responseRedirect, false);
                    }
                }
                else if (responseError != null)
                {
                   
                    EndResponse(response, scriptContext, responseError);
                }
            }
            return canRender;
        }


        internal static bool InvokeController(ScriptContext scriptContext, out string responseRedirect, out string responseError)
        {
            Type controlerType = GetControlerType(scriptContext);
           
            responseError = responseRedirect = null;
            // A page without a controller type renders directly, with no login check.
            if (controlerType == null)
            {
                return true;
            }

            // NeedLoginAttribute is looked up including inherited attributes and is passed to the
            // login checker, which decides; a null result counts as logged in.
            bool hasDefindLoginNeed = controlerType.IsDefined(typeof (NeedLoginAttribute), true);
            BusinessLoginInfo loginInfo = Settings.ILoginChecker.CheckHasLogin(scriptContext.HttpContext, hasDefindLoginNeed,scriptContext.IsAsyncRequest);
            if(loginInfo!=null && !loginInfo.IsLogin)
            {
                if (!scriptContext.IsAsyncRequest)
                {
				    if(!string.IsNullOrEmpty(loginInfo.ResponseRedirect))
				    {
					    responseRedirect = loginInfo.ResponseRedirect;
				    }else
				    {
					    // Without a custom target, the login page gets the current path and query
					    // in Redir, e.g. /shop/list.gspx?id=3 becomes
					    // Redir=%2fshop%2flist.gspx%3fid%3d3.
					    responseRedirect = string.Format("{0}?Redir={1}", scriptContext.ConvertUrl(LoginPageInfo.LoginPageUrl), HttpUtility.UrlEncode(scriptContext.Request.Url.PathAndQuery));
				    }
                }else
                {
                    // Async requests cannot follow a redirect, so they get an error text, with a
                    // fixed default asking the user to log in again.
                    responseError = loginInfo.ErrorInfo;
                    if(string.IsNullOrEmpty(responseError))
                    {
                        responseError ="会话已失效，请重新登录！";
                    }
                }

                return false;
            } 

            // The controller type needs a public parameterless constructor; context and page
            // parameters are set before Initialize runs.
            Controller controller = (Controller)Activator.CreateInstance(controlerType);
            scriptContext.ServerResolve = controller.GetType().IsDefined(typeof(ResolveAttribute), false);
            controller.SetContext(scriptContext);
            LogItem logItem=Galbenia.Web.Common.LogQueue.GetLogItem(scriptContext.HttpContext);
            SetPageParams(scriptContext, controller, logItem);

            Stopwatch actionStopwatch = null;
            if (logItem != null)
            {
                actionStopwatch = Stopwatch.StartNew();
            }

            try
            {
                // AbortException is swallowed so processing goes on to the redirect and IsEnded
                // checks below.
                controller.Initialize();
            }
            catch (AbortException)
            {
            }
            catch (ThreadAbortException)
            {
                return false;
            }
            catch(Exception ex)
            {
                // HttpException propagates unchanged. Other errors become the response error, with
                // the stack trace added only for local requests.
                if(ex is HttpException)
                {
                    throw;
                }
                if(ex.GetIsSessionException())
                {
					scriptContext.Session.Clear();
                    responseError ="产品已升级，会话已失效，请按F5刷新或重新登录后才能继续使用!";
                    return false;
                }


                responseError = scriptContext.Request.IsLocal
                                    ? (ex.Message + "\r\n" +ex.StackTrace) : ex.Message;
                if(Common.InternalUtils.NeedLog(ex)) Common.InternalUtils.LogError("页面初始化失败",ex,scriptContext.Request);
                return false;
            }finally
            {
                 // The finally block records elapsed business time when logging is active and runs
                 // CheckDispose; a failure there overwrites responseError.
                 if(logItem!=null)
                 {
                     logItem.BusinessElapsedMilliseconds = actionStopwatch.ElapsedMilliseconds;
                 }
                try
                {
                    Common.InternalUtils.CheckDispose(controller,"Initialize");
                }catch(Exception exception)
                {
                    responseError = scriptContext.Request.IsLocal
                        ? (exception.Message + "\r\n" + exception.StackTrace)
                        : exception.Message;

                    Common.InternalUtils.LogError("页面初始化失败", exception, scriptContext.Request);
                }
            }
            
            // Checked again because the finally block may have set an error after Initialize
            // succeeded.
            if(!string.IsNullOrEmpty(responseError)) {return false;}
            scriptContext.PageInfo.SetController(controller);
            string url = controller.RedirectUrl;
            if (!string.IsNullOrEmpty(url))
            {
                // A RedirectUrl set by the controller is converted and sent instead of rendering.
                responseRedirect = scriptContext.ConvertUrl(url);
                return false;
            }
            if (controller.IsEnded) {return false;}

            return true;
        }

        private static void SetPageParams(ScriptContext scriptContext, Controller controller, LogItem logItem)
        {
            string pageParams = InternalUtils.GetPageParams(scriptContext.Request);
            // Parameters come from the request first, then from the "__Params" entry of
            // RequestParams.
            if (string.IsNullOrEmpty(pageParams)
                && scriptContext.RequestParams != null)
            {
                if (scriptContext.RequestParams.ContainsKey("__Params"))
                {
                    pageParams = scriptContext.RequestParams["__Params"].ToString();
                }
            }
            if (!string.IsNullOrEmpty(pageParams))
            {
                JavaScriptSerializer serializer = JavaScriptSerializer.CreateInstance();
                // The converter is set before the dictionary is handed over, from the same
                // serializer that parses the JSON.
                controller.SetObjectConverter(new ParamsConverter(serializer,"pageParams"));
                IDictionary<string, object> ps = (IDictionary<string, object>)serializer.DeserializeObject(pageParams);
                if (logItem!=null)
                {
                    logItem.Url = scriptContext.Request.Path;
                    logItem.Params = InternalUtils.FormatPageParams(ps);
                }
                controller.SetPageParams(ps);
            }
        }

        private static Type GetControlerType(ScriptContext scriptContext)
        {
            string controllerName = scriptContext.PageInfo.ControllerName;
            Type controlerType;
            // Cached entries may be null, meaning the page has no controller.
            if (controllerTypeCache.ContainsKey(controllerName))
            {
                controlerType = (Type)controllerTypeCache[controllerName];
            }
            else
            {
                string assemblyName = scriptContext.PageInfo.AssemblyName;
                Assembly assembly = Galbenia.Web.Handlers.ResourceHandler.GetAssembly(assemblyName);

                // The lookup ignores case, and returns null instead of throwing when the type is
                // missing.
                controlerType = assembly.GetType(controllerName, false, true);
                bool canCacheControlerType =true;
                // A configured ScriptController may swap the type per request, so results are then
                // never cached.
                if(Settings.ScriptController!=null)
                {
                    canCacheControlerType = false;
                    controlerType=Settings.ScriptController.GetControllerType(controllerName,controlerType,scriptContext.Request);
                }
                if(controlerType!=null)
                {
                    string cName = controlerType.FullName;
                    // If the resolved FullName differs (for example after the case-insensitive
                    // match), the page info is renamed to it and the result is returned without
                    // caching, so later cache keys use the new name.
                    if(controllerName!=cName)
                    {
                        controllerName = cName;
                        scriptContext.PageInfo.SetControllerName(cName);
                        return controlerType;
                    }
                }   
                if(canCacheControlerType)
                {
                    controllerTypeCache[controllerName] = controlerType;
                }
            }
            return controlerType;
        }

        /// <summary>
        /// Reusable because the handler keeps no per-request instance state; shared state is
        /// static.
        /// </summary>
        bool IHttpHandler.IsReusable
        {
            get { return true; }
        }
    }
}
