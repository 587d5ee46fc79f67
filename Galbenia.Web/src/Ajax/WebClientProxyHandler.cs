/*
 * Serves the generated client-side JavaScript proxy for the web service named by the request path.
 * Requests with one particular X-ClientType header value get a freshly generated script each time.
 * All other requests go through GetItem, which builds the script once per path and v5 query flag,
 * wraps it in a ResourceItem stamped with the service assembly's modified time, and keeps it in a
 * static table. ProcessRequest then applies the not-modified check and optional gzip before
 * writing the cached bytes, and logs and rethrows any error.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;

using Galbenia.Web.Handlers;
using Galbenia.Web.Common;

namespace Galbenia.Web.Ajax {
    internal class WebClientProxyHandler : IHttpHandler {

        /// <summary>
        /// Cache of built scripts shared by all requests in the process, keyed by path plus v5
        /// flag. Synchronized wraps each single read and write in a lock, and this code never
        /// removes an entry.
        /// </summary>
        private static readonly Hashtable itemCache = Hashtable.Synchronized(new Hashtable());

        public void ProcessRequest(HttpContext context) {
            try {
                if (context == null) {
                    throw new ArgumentNullException("context");
                }            
                HttpResponse response = context.Response;
                // Any buffered output is cleared first. The class name below is the app-relative
                // path without its two-character ~/ prefix, so ~/App.Service.ashx gives
                // App.Service.ashx.
                response.Clear();

                // 类名
                string className = context.Request.AppRelativeCurrentExecutionFilePath.Substring(2);
                // 客户端类型信息
                String clientType = context.Request.Headers["X-ClientType"];                
                // When the header has exactly this value, the script is generated on every
                // request, with no cache and no Last-Modified handling.
                Boolean v5 = clientType == "Rokh";
                if (v5) {
                    // 获取对象
                    WebServiceData data = WebServiceData.GetWebServiceData(className);
                    V5WebServiceClientProxyGenerator generator = new V5WebServiceClientProxyGenerator(className);
                    String script = generator.GetClientProxyScript(data, false, false);
                    response.Write(script);
                } else {
                    ResourceItem item = GetItem(context, className);

                    // When WebUtils reports the request as not modified since the item's time,
                    // nothing is written to the body.
                    bool send = !WebUtils.IsRequestNotModified(context, item.LastModifiedTime);
                    if (send) {
                        WebUtils.SetCacheLastModified(context, item.LastModifiedTime, false);
                        response.ContentType = item.ContentType;
                        // Gzip is used only when the item allows it and
                        // ResourceHandler.IsCompressionEnabled agrees for this request; otherwise
                        // the plain stream is written.
                        if (item.CompressionEnabled && ResourceHandler.IsCompressionEnabled(context, false)) {
                            response.AddHeader("Content-encoding", "gzip");
                            item.GzipContent.WriteTo(response.OutputStream);
                        } else {
                            item.Content.WriteTo(response.OutputStream);
                        }
                    }
                }
            } catch (Exception ex) {
                InternalUtils.LogError("资源请求出错", ex, context.Request);
                // The bare throw rethrows after logging and keeps the original stack trace.
                throw ;
            }
        }

        internal static ResourceItem GetItem(HttpContext context, string path) {
            string key = String.IsNullOrEmpty(context.Request.QueryString["v5"]) ? path : path + "?v5";
            ResourceItem item = (ResourceItem)itemCache[key];
            if (item == null) {
                // Double-checked locking: the first read avoids the lock on a hit, and the second
                // read inside the lock stops two threads that both missed from building the same
                // item twice.
                lock (itemCache) {
                    item = (ResourceItem)itemCache[key];
                    if (item == null) {
                        // The cache key is the path plus the v5 query flag, since the content
                        // depends on that flag.
                        item = DoGetItem(context, path);
                        itemCache[key] = item;
                    }
                }
            }
            return item;
        }

        private static ResourceItem DoGetItem(HttpContext context, string path) {
            WebServiceData data = WebServiceData.GetWebServiceData(path);

            // The Last-Modified value comes from the assembly of the service type, so conditional
            // requests see a change only when that assembly's time changes.
            DateTime lastModified = InternalUtils.GetAssemblyModifiedTime(data.TypeData.Type.Assembly);
            string script;
            if (String.IsNullOrEmpty(context.Request.QueryString["v5"])) {
                WebServiceClientProxyGenerator generator = new WebServiceClientProxyGenerator(path);
                script = generator.GetClientProxyScript(data);
            } else {
                V5WebServiceClientProxyGenerator generator = new V5WebServiceClientProxyGenerator(path);
                script = generator.GetClientProxyScript(data, true, false);
            }

            MemoryStream content = new MemoryStream();
            JavaScriptResouce.WriteContent(content, script);
            // Rewinds after writing, so readers of the stream start at the first byte.
            content.Position = 0;
            return new ResourceItem(context, path, new ResourceType("application/x-javascript; charset=utf-8"), content, true, lastModified);
        }

        public bool IsReusable {
            // ASP.NET creates a new handler for each request. The static cache is still shared
            // across requests.
            get { return false; }
        }
    }
}
