/*
 * Serves AJAX calls to web service methods. CreateHandler binds a handler instance to one method's
 * metadata, picking a subclass by whether session state is needed (read-only or writable) and
 * whether the X-ServerAsync header asks for background-thread processing. ProcessRequest then runs
 * ExecuteWebServiceCall, which sets up call context and the request ID header, checks login, reads
 * the POSTed JSON or multipart body into a raw parameter dictionary, invokes the method and
 * serializes its return value, gzipped for SLJson and V5 clients above a size threshold.
 * WriteExceptionJsonString turns an exception from that path into a serialized error response. The
 * compression settings are read once from configuration, when the type is first used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Galbenia.Web.Script;
using Galbenia.Web.Common;
using Galbenia.Web.Script.Core;
using System.Globalization;
using System.Web.Compilation;
using System.Web.Configuration;
using Galbenia.Web.Handlers;
using System.Threading;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// Each instance carries the method metadata that CreateHandler sets right after construction.
    /// IsReusable is false, so ASP.NET does not pool an instance for later requests.
    /// </summary>
    internal class AjaxHandler : IHttpHandler
    {
        /// <summary>
        /// Content types are matched by prefix, not compared exactly, so "application/json;
        /// charset=utf-8" still counts as JSON.
        /// </summary>
        private const string JsonContentType = "application/json";

        /// <summary>
        /// Set only by CreateHandler, before the handler is returned; ProcessRequest relies on it
        /// being non-null.
        /// </summary>
        private WebServiceMethodData _webServiceMethodData;

        #region 静态成员
        /// <summary>
        /// These statics are shared by all handlers and are changed only by the static constructor.
        /// </summary>
        private static bool compressionEnabled = true; // 启用数据压缩
        private static int dataCompressThreshold = 1024; // 小于这个字节数的数据不压缩

        /// <summary>
        /// Reads the threshold setting once. A missing or empty value leaves the defaults
        /// (compression on, 1024). A non-negative integer such as "4096" replaces the threshold.
        /// Anything unparsable or negative, such as "-1" or "abc", turns compression off entirely
        /// rather than keeping 1024.
        /// </summary>
        static AjaxHandler()
        {
            string threshold = Galbenia.Configuration.AppSettings.GetString("Silverlight.DataCompressThreshold");
            if (!string.IsNullOrEmpty(threshold))
            {
                int t;
                if (int.TryParse(threshold, out t) && t >= 0)
                {
                    dataCompressThreshold = t;
                }
                else
                {
                    compressionEnabled = false; // 如果是不正确的值，则禁用数据压缩
                }
            }
        }


        #endregion

        /// <summary>
        /// The service is identified by the executing file path and the method by the path info.
        /// For a request to ~/Orders.ashx/Save, webServicePath is "Orders.ashx" and methodName is
        /// "Save". Path info that is empty, is just "/", or does not start with '/' is rejected
        /// before any lookup.
        /// </summary>
        internal static IHttpHandler CreateHandler(HttpContext context)
        {
            if (context.Request.PathInfo.Length < 2 || context.Request.PathInfo[0] != '/')
            {
                throw new InvalidOperationException("Invalid web service call, expected path info of /js/<Method>.");
            }
            string webServicePath = context.Request.AppRelativeCurrentExecutionFilePath.Substring(2); // 去掉开头的~/
            WebServiceData webServiceData = WebServiceData.GetWebServiceData(webServicePath);
            string methodName = context.Request.PathInfo.Substring(1); // 去掉开头的/

            // An async handler is chosen only when the header is exactly "true"; the comparison is
            // case-sensitive.
            return CreateHandler(webServiceData, methodName, context.Request.Headers["X-ServerAsync"] == "true");
        }

        /// <summary>
        /// Session is needed if either the service or the method asks for it. An async call that
        /// needs session always gets the writable-session async handler, even when the method asks
        /// only for read-only session; read-only session applies only to synchronous calls. Without
        /// session, the plain or async base handler is used.
        /// </summary>
        private static IHttpHandler CreateHandler(WebServiceData webServiceData, string methodName, bool serverAsync)
        {
            WebServiceMethodData wsmd = webServiceData.GetMethodData(methodName);
            AjaxHandler handler;
            if (webServiceData.RequiresSession || wsmd.RequiresSession)
            {
                if (serverAsync)
                    handler = new AjaxAsyncHandlerWithSession();
                else if (wsmd.ReadOnlySession)
                    handler = new AjaxHandlerWithReadOnlySession();
                else
                    handler = new AjaxHandlerWithSession();
            }
            else
            {
                handler = serverAsync ? new AjaxAsyncHandler() : new AjaxHandler();
            }
            handler._webServiceMethodData = wsmd;
            return handler;
        }

        /// <summary>
        /// The result is not cached on the server and has max-age 0, so a client or proxy does not
        /// reuse an earlier result. The error path calls this again after clearing the headers.
        /// </summary>
        private static void InitializeCachePolicy(HttpContext context)
        {
            context.Response.Cache.SetNoServerCaching();
            context.Response.Cache.SetMaxAge(TimeSpan.Zero);
        }

        /// <summary>
        /// A null content type counts as non-JSON instead of throwing.
        /// </summary>
        private static bool IsJsonCall(string contentType)
        {
            return contentType != null && contentType.StartsWith(JsonContentType);
        }

        private static bool IsJsonCall(HttpContext context)
        {
            return IsJsonCall(context.Request.ContentType);
        }

        /// <summary>
        /// Non-JSON callers get text/html, so the serialized text is sent with an HTML label.
        /// </summary>
        private static string GetResponseContentType(bool isJsonCall)
        {
            return isJsonCall ? JsonContentType : "text/html";
        }

        /// <summary>
        /// Builds the name-to-value dictionary that CallMethodFromRawParams binds to the method's
        /// parameters. A JSON body is read whole, after gunzipping if Content-encoding is gzip, and
        /// deserialized as an object. A multipart body is treated as an upload: its form data and
        /// files are packed into one dictionary, which is passed as the method's single parameter.
        /// Any other content type throws.
        /// </summary>
        private static IDictionary<string, object> GetRawParamsFromPostRequest(HttpContext context,
          JavaScriptSerializer serializer, WebServiceMethodData methodData)
        {
            HttpRequest request = context.Request;
            string ContentType = request.ContentType;
            if (ContentType.StartsWith(JsonContentType))
            {
                string jsonText;
                // The time spent reading the body is measured in TickCount milliseconds and stored
                // on the web log item when there is one.
                int startTime = Environment.TickCount;
                // The decompressed text is capped at the httpRuntime maximum request length,
                // because ASP.NET's own limit applies only to the compressed bytes received.
                if (request.Headers["Content-encoding"] == "gzip")
                { //压缩的数据
                    GZipStream gz = new GZipStream(request.InputStream, CompressionMode.Decompress);
                    // The gzip path always decodes as UTF-8. The uncompressed path below uses
                    // StreamReader's default, which is UTF-8 with byte-order-mark detection.
                    var sr = new StreamReader(gz, Encoding.UTF8);
                    jsonText = ReadToEndWithLimit(sr, GetMaxRequestLength());
                }
                else
                {
                    var sr = new StreamReader(request.InputStream);
                    jsonText = sr.ReadToEnd();
                }
                int readJsonDataTime = Environment.TickCount - startTime;

                var logitem = LogQueue.GetLogItem(context);
                if (logitem is Galbenia.Web.Common.WebLogItem)
                {
                    ((WebLogItem)logitem).ReadNetworkElapsed = readJsonDataTime;
                }

                if (string.IsNullOrEmpty(jsonText))
                {
                    return new Dictionary<string, object>(); // 返回一个IDictionary对象以调用无参数的方法
                }
                // Top-level JSON keys become parameter names. For example, {"id":5,"name":"a"}
                // gives the entries id=5 and name="a".
                return serializer.Deserialize<IDictionary<string, object>>(jsonText);
            }
            else if (ContentType.StartsWith("multipart/form-data"))
            {
                // An upload method must declare exactly one parameter, because that parameter
                // receives the whole dictionary of form values and files. Zero or two parameters
                // are rejected before the form is read.
                if (methodData.ParameterDatas.Count != 1)
                {
                    throw new InvalidOperationException($"文件上传的接收方法“{methodData.MethodName}”参数只能是一个，现在是 {methodData.ParameterDatas.Count} 个");
                }

                // For the listed user-agent substrings, or when the MultiFileUpload query key is
                // present, the form is decoded as UTF-8. Setting ContentEncoding has to come
                // before the first read of request.Form below to take effect.
                if (request.UserAgent.IndexOf("Rokh") >= 0 || request.UserAgent.IndexOf("Dalvik/") >= 0 ||
                    request.UserAgent.IndexOf("Shockwave Flash") >= 0 || request.QueryString["MultiFileUpload"] != null)
                {
                    request.ContentEncoding = Encoding.UTF8; // 安卓上传文件内容变成乱码了，而multipart/form-data不能指定ContentType，所以采用权宜之计
                }
                string jsonText = request.Form["_dataField"]; // _dataField 是在客户端指定的一个特殊字段
                if (!string.IsNullOrEmpty(jsonText))
                {
                    // The field arrives escaped; unescape turns %xx and %uxxxx sequences back into
                    // characters before the text is deserialized.
                    jsonText = Microsoft.JScript.GlobalObject.unescape(jsonText);
                }
                IDictionary<string, object> param;
                if (string.IsNullOrEmpty(jsonText))
                {
                    param = new Dictionary<string, object>();
                }
                else
                {
                    param = serializer.Deserialize<IDictionary<string, object>>(jsonText);
                }
                // Each uploaded file is added under its form field name, next to the deserialized
                // values. Add throws if that name is already a key, for example a file field with
                // the same name as a JSON key.
                foreach (string name in request.Files.AllKeys)
                {
                    HttpPostedFile file = request.Files[name];
                    param.Add(name, file);
                }
                IDictionary<string, object> rawData = new Dictionary<string, object>();
                string parameterName = null;
                // Takes the name of the first parameter, which after the count check is the only
                // one; the loop stops after one pass. For Upload(IDictionary<string, object>
                // data), rawData becomes { "data": { form values and files } }.
                foreach (var parameter in methodData.ParameterDatas)
                {
                    parameterName = parameter.ParameterInfo.Name;
                    break;
                }
                rawData.Add(parameterName, param);
                return rawData;
            }
            else
            {
                throw new InvalidOperationException("不支持的 ContentType：" + ContentType);
            }
        }

        /// <summary>
        /// maxRequestLength is configured in kilobytes, so it is multiplied by 1024: the default
        /// 4096 gives 4,194,304. The same value is used when the section is missing.
        /// </summary>
        private static long GetMaxRequestLength()
        {
            var section = WebConfigurationManager.GetSection("system.web/httpRuntime") as HttpRuntimeSection;
            return section != null ? section.MaxRequestLength * 1024L : 4096 * 1024L;
        }

        /// <summary>
        /// Reads in chunks of 4096 characters and throws HTTP 413 as soon as the total would pass
        /// maxLength, so an oversized stream is not buffered in full. For example, with maxLength
        /// 4,194,304, a read that would bring the total to 4,194,305 throws.
        /// </summary>
        private static string ReadToEndWithLimit(TextReader reader, long maxLength)
        {
            var sb = new StringBuilder();
            char[] buffer = new char[4096];
            int n;
            while ((n = reader.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (sb.Length + (long)n > maxLength)
                {
                    throw new HttpException(413, "Maximum request length exceeded.");
                }
                sb.Append(buffer, 0, n);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Only POST is accepted; any other verb throws, and ExecuteWebServiceCall turns that into
        /// an error response.
        /// </summary>
        private static IDictionary<string, object> GetRawParams(WebServiceMethodData methodData, HttpContext context)
        {
            if (context.Request.HttpMethod == "POST")
            {
                return GetRawParamsFromPostRequest(context, methodData.Owner.Serializer, methodData);
            }
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                "An attempt was made to call the method '{0}' using a {1} request, which is not allowed.", methodData.MethodName, "GET"));
        }

        // 调用WebService方法，ExecutText中抛出异常的执行序列： 这里 -> SystemWebExtensionScriptHandler.ExecutText -> Page.ProcessRequest -> Page.ProcessRequestMain -> HttpApplication.PipelineEventMasks
        private static void InvokeMethod(HttpContext context, WebServiceMethodData methodData,
            IDictionary<string, object> rawParams)
        {
            // An instance method gets a new instance of the service type on every call, created
            // with its parameterless constructor. A static method is called with a null target.
            InitializeCachePolicy(context);
            object target = null;
            if (!methodData.IsStatic)
                target = Activator.CreateInstance(methodData.Owner.TypeData.Type);
            var logItem = LogQueue.GetLogItem(context);
            long busiElapse = logItem == null ? -1 : 0; //没有Web日志的调用，日志可能已经在调用的时候生成和清理了

            object returnValue;
            try
            {
                // busiElapse is passed by ref, so the call can report the business time it
                // measures through it.
                returnValue = methodData.CallMethodFromRawParams(target, rawParams, ref busiElapse);
            }
            finally
            {
                // This cleanup runs even when the method throws: the instance goes through
                // CheckDispose and the elapsed time is recorded. The exception then continues on
                // to ExecuteWebServiceCall.
                if (target != null)
                    InternalUtils.CheckDispose(target, methodData.MethodName);
                if (logItem != null)
                    logItem.BusinessElapsedMilliseconds = busiElapse;
            }

            // When the X-JSONFormat header is "true", strict JSON is produced; otherwise the
            // serializer's JavaScript format is used.
            context.Response.ContentType = GetResponseContentType(IsJsonCall(context));
            var serializer = methodData.Owner.Serializer;
            string s = serializer.Serialize(returnValue, context.Request.Headers["X-JSONFormat"] == "true" ? JavaScriptSerializer.SerializationFormat.JSON : JavaScriptSerializer.SerializationFormat.JavaScript); // 适应各种序列化格式
            // If Serialize returns null, no body is written at all.
            if (s != null)
            {
                bool isSilverlightClient, isV5Client;
                // The encoding is set before the text becomes bytes, because the gzip branch
                // encodes with response.ContentEncoding.
                InitResponseEncoding(context, out isSilverlightClient, out isV5Client);
                // Compression is used only when all of these hold: the client type is SLJson or
                // V5, compression is enabled, the text is longer than the threshold in characters,
                // and ResourceHandler allows it for this request. With the default threshold, 1025
                // characters are compressed and 1024 are not.
                HttpResponse response = context.Response;
                // 注意：Silverlight 的响应流需要兼容 gzip header（http://msdn.microsoft.com/en-us/library/dd920295(VS.100).aspx）
                if ((isSilverlightClient || isV5Client) && compressionEnabled && s.Length > dataCompressThreshold &&
                    ResourceHandler.IsCompressionEnabled(context, true))
                {
                    response.AddHeader("Content-encoding", "gzip");
                    // leaveOpen is true, so closing the GZipStream writes the gzip trailer without
                    // closing the response stream. Close must run for the compressed data to be
                    // complete.
                    Stream outputStream = new GZipStream(response.OutputStream, CompressionMode.Compress, true);
                    byte[] bytes = response.ContentEncoding.GetBytes(s);
                    outputStream.Write(bytes, 0, bytes.Length);
                    outputStream.Close();
                }
                else
                {
                    response.Write(s); //这个是写入内存，不会抛出异常
                }
            }
        }

        /// <summary>
        /// SLJson and V5 clients, and requests whose user agent contains "Shockwave Flash", get
        /// InternalUtils.DefaultEncoding; every other response uses UTF-8. The two client flags are
        /// returned so callers can choose the compression and error formats.
        /// </summary>
        internal static void InitResponseEncoding(HttpContext context, out bool isSilverlightClient, out bool isV5Client)
        {
            string cltType = context.Request.Headers["X-ClientType"]; //考虑跨域等情况不能修改消息Header，所以采取在消息体内也这样定义
            isSilverlightClient = cltType == "SLJson";
            bool flashFileUpload = context.Request.UserAgent != null && context.Request.UserAgent.IndexOf("Shockwave Flash") >= 0;
            isV5Client = cltType == "V5";
            if (isSilverlightClient || isV5Client || flashFileUpload)
            {
                context.Response.ContentEncoding = InternalUtils.DefaultEncoding;
            }
            else
            {
                context.Response.ContentEncoding = Encoding.UTF8;
            }
        }

        /// <summary>
        /// Copies the per-call _RequestID value from ApplicationContext into a RequestID header;
        /// nothing is added when it is absent.
        /// </summary>
        internal static void AddRequestIDHeader(HttpResponse response)
        {
            object RequestID = ApplicationContext.GetValue("_RequestID");
            if (RequestID != null)
            {
                response.AddHeader("RequestID", RequestID.ToString());
            }
        }

        /// <summary>
        /// Runs one call from start to finish. Call context is set up before the request ID header
        /// is read from it, and the login check comes before the body is read or the method runs.
        /// checkLogin is true only when both the service and the method require login. A failed
        /// check becomes an exception, with a default message if none was given. Exceptions from
        /// any of these steps, including parameter reading, are caught and written as an error
        /// response.
        /// </summary>
        internal static void ExecuteWebServiceCall(HttpContext context, WebServiceMethodData methodData)
        {
            try
            {
                ApplicationContext.InitCallContext(context);
                AddRequestIDHeader(context.Response);
                bool checkLogin = methodData.Owner.NeedLogin && methodData.NeedLogin;
                var loginInfo = Settings.ILoginChecker.CheckHasLogin(context, checkLogin, true);
                if (loginInfo != null && !loginInfo.IsLogin)
                {
                    if (string.IsNullOrEmpty(loginInfo.ErrorInfo))
                    {
                        loginInfo.ErrorInfo = "会话已失效，请重新登录！";
                    }
                    throw new Exception(loginInfo.ErrorInfo);
                }
                else
                {
                    IDictionary<string, object> rawParams = GetRawParams(methodData, context);
                    InvokeMethod(context, methodData, rawParams);
                }
            }
            catch (Exception ex) // 这里抓住的异常中有一部分不是当前的Assembly中捕获到的，因此如果这里需要重抛异常，除了restex.InnerException外，还得加上restex.Message。Message属性里会包含来自其他Assembly中的详细异常信息
            {
                WriteExceptionJsonString(context, ex);
            }
        }

        /// <summary>
        /// Throws away any headers and content already produced, then rebuilds the response:
        /// no-cache policy, request ID header, content type and encoding. A
        /// TargetInvocationException is unwrapped one level, so the message of the exception thrown
        /// inside the method is reported.
        /// </summary>
        internal static void WriteExceptionJsonString(HttpContext context, Exception ex)
        {
            context.Response.ClearHeaders();
            context.Response.ClearContent();
            context.Response.Clear();
            InitializeCachePolicy(context);
            AddRequestIDHeader(context.Response);

            bool json = IsJsonCall(context);
            context.Response.ContentType = GetResponseContentType(json);
            bool isSilverlightClient, isV5Client;
            InitResponseEncoding(context, out isSilverlightClient, out isV5Client);
            if (ex is TargetInvocationException)
            {
                ex = ex.InnerException;
            }
            var errMsg = ex.Message;
            // OutOfMemoryException and session exceptions get fixed messages; for a session
            // exception the session is cleared too.
            if (ex is OutOfMemoryException)
            {
                errMsg = "服务器内存不够，请关掉部分窗口后重试！";
            }
            else if (Common.InternalUtils.GetIsSessionException(ex))
            {
                context.Session.Clear();
                errMsg = "产品已升级，会话已失效，请按F5刷新或重新登录后才能继续使用!";
            }
            // The same flag decides, for JSON callers, whether the status is set to 500. An error
            // that is not logged keeps the current status and is marked only by the jsonerror
            // header.
            bool log = InternalUtils.NeedLog(ex);
            object error;
            // V5 clients get a plain object holding only Message. Other clients get a
            // _ScriptWebServiceError, which includes the stack trace only for local requests.
            if (!isV5Client)
                error = new _ScriptWebServiceError(errMsg,
                    context.Request.IsLocal ? ex.StackTrace : null,
                    ex.GetType().FullName, ex as ICustomException);
            else
                error = new HashObject(new[] { "Message" }, errMsg);
            string errStr = JavaScriptSerializer.SerializeInternal(error);
            // JSON callers other than SLJson get the error in both headers and body: the jsonerror
            // and jsonmessage headers let the client intercept it, and the body is UTF-8 without a
            // byte-order mark. SLJson and non-JSON callers get the serialized error as an ordinary
            // body.
            if (json && !isSilverlightClient)
            {
                if (log)
                {
                    context.Response.StatusCode = (int)System.Net.HttpStatusCode.InternalServerError;
                    context.Response.StatusDescription = HttpWorkerRequest.GetStatusDescription((int)System.Net.HttpStatusCode.InternalServerError);
                    context.Response.TrySkipIisCustomErrors = true;
                }
                context.Response.AddHeader("jsonerror", "true"); // 在客户端统一拦截错误
                // errStr was serialized earlier, so this replacement changes only the jsonmessage
                // header, not the body.
                if (ex is OutOfMemoryException)
                {
                    errMsg = "结果记录数太大，请调整查询条件后重试";
                }
                context.Response.AddHeader("jsonmessage", errMsg);
                context.Response.ContentType = context.Response.ContentType + "; charset=utf-8";
                // Disposing the writer also closes the response output stream.
                StreamWriter writer = new StreamWriter(context.Response.OutputStream, new UTF8Encoding(false));
                using (writer)
                {
                    writer.Write(errStr);
                    writer.Flush();
                }
            }
            else
            {
                context.Response.Write(errStr);
            }
            // The error is logged only after the response has been written, using the unwrapped
            // exception.
            if (log)
            {
                InternalUtils.LogError("WebService调用出错", ex, context.Request, context.Session);
            }
        }

        /// <summary>
        /// ASP.NET calls this directly for synchronous handlers; the async subclasses run it on
        /// their worker thread.
        /// </summary>
        public virtual void ProcessRequest(HttpContext context)
        {
            ExecuteWebServiceCall(context, _webServiceMethodData);
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Error object sent to non-V5 clients. ReturnValue carries the value from an ICustomException,
    /// so the client can receive data along with the error; otherwise it is null.
    /// </summary>
    public class _ScriptWebServiceError
    {
        public string Message;
        public string StackTrace;
        public string ExceptionType;
        public object ReturnValue; // 不需要初始化
        public _ScriptWebServiceError(string msg, string stack, string type, ICustomException custom = null)
        {
            this.Message = msg;
            this.StackTrace = stack;
            this.ExceptionType = type;
            this.ReturnValue = custom == null ? null : custom.ReturnValue;
        }
    }

    /// <summary>
    /// Implementing IRequiresSessionState is what makes ASP.NET load writable session state for
    /// this handler.
    /// </summary>
    internal class AjaxHandlerWithSession : AjaxHandler, IRequiresSessionState
    {
    }

    /// <summary>
    /// IReadOnlySessionState gives read access to session without taking the exclusive session
    /// lock.
    /// </summary>
    internal class AjaxHandlerWithReadOnlySession : AjaxHandler, IReadOnlySessionState, IRequiresSessionState
    {
    }

    /// <summary>
    /// BeginProcessRequest starts the call on a new background thread and returns at once. The
    /// returned AsyncRequestState reports completion by invoking ASP.NET's callback, which leaves
    /// EndProcessRequest nothing to do.
    /// </summary>
    internal class AjaxAsyncHandler : AjaxHandler, IHttpAsyncHandler
    {
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            var ars = new AsyncRequestState(context, cb, extraData);
            // ProcessRequest here binds to the override below, so the worker thread sets
            // HttpContext.Current before the call runs.
            var ar = new AsyncRequest(ars, ProcessRequest);

            // there are other async equivalents of the ThreadStart() but for this example I only need ThreadStart
            ThreadStart ts = new ThreadStart(ar.ProcessRequest);

            // spawn the new thread, start it going, and return the ars
            new Thread(ts) { IsBackground = true }.Start();

            // IAsyncResult is returned to the caller before calling EndProcessRequest (IHttpAsyncHandler)
            return ars;
        }

        /// <summary>
        /// Runs on the spawned worker thread, which does not have the request's HttpContext.Current
        /// on its own.
        /// </summary>
        public override void ProcessRequest(HttpContext context)
        {
            HttpContext.Current = context; // 支持在处理过程中得到当前请求的HttpContext。这样做10-15岁那个半途而废的项目的遗留代码也可以正常工作了。
            base.ProcessRequest(context);
        }

        public void EndProcessRequest(IAsyncResult result)
        {
            // nothing to do here as the async request is completed and doesn't need to return a value
        }

        // implement the async state object
        private class AsyncRequestState : IAsyncResult
        {
            // local fields to store the state for this request
            internal HttpContext _context;

            internal AsyncCallback _cb;
            internal object _extraData;
            /// <summary>
            /// Set before the wait handle is signalled, so a waiter that wakes up sees IsCompleted
            /// as true.
            /// </summary>
            private bool _isCompleted;
            /// <summary>
            /// Created lazily by AsyncWaitHandle; every access is guarded by locking this instance.
            /// </summary>
            private ManualResetEvent _callCompleteEvent;

            public AsyncRequestState(HttpContext context, AsyncCallback cb, object extraData)
            {
                this._context = context;
                this._cb = cb;
                this._extraData = extraData;
            }

            /// <summary>
            /// Marks the request complete and signals the wait handle if one has been created. It
            /// then invokes ASP.NET's callback outside the lock.
            /// </summary>
            internal void CompleteRequest()
            {
                _isCompleted = true;
                lock (this)
                {
                    if (null != _callCompleteEvent)
                        _callCompleteEvent.Set();
                }
                if (null != _cb)
                    _cb(this);
            }

            #region IHttpAsyncResult Members

            public object AsyncState
            {
                get
                {
                    return _extraData;
                }
            }

            /// <summary>
            /// Always false, because the work finishes on another thread after BeginProcessRequest
            /// has returned.
            /// </summary>
            public bool CompletedSynchronously
            {
                get
                {
                    return false;
                }
            }

            public bool IsCompleted
            {
                get
                {
                    return _isCompleted;
                }
            }

            /// <summary>
            /// The event is created on first access under the same lock that CompleteRequest takes,
            /// so an event created before completion gets set.
            /// </summary>
            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    lock (this)
                    {
                        if (null == _callCompleteEvent)
                            _callCompleteEvent = new ManualResetEvent(false);
                        return _callCompleteEvent;
                    }
                }
            }

            #endregion IHttpAsyncResult Members
        }

        // implement a class to encapsulate the work of processing the request
        private class AsyncRequest
        {
            private AsyncRequestState _asyncRequestState;
            private ProcessRequestDelegate _processRequestDelegate;

            public AsyncRequest(AsyncRequestState ars, ProcessRequestDelegate prd)
            {
                this._asyncRequestState = ars;
                this._processRequestDelegate = prd;
            }

            /// <summary>
            /// Completion is reported only after the call returns or throws, on the spawned thread.
            /// </summary>
            public void ProcessRequest()
            {
                try
                {
                    // Errors inside ExecuteWebServiceCall are already written as error responses
                    // before they could reach this catch.
                    this._processRequestDelegate(this._asyncRequestState._context);
                }
                catch (Exception)
                {
                    // 后台线程上的未处理异常会终止进程，这里只能结束请求
                }
                finally
                {
                    this._asyncRequestState.CompleteRequest();
                }
            }
        }

        /// <summary>
        /// Same signature as ProcessRequest(HttpContext), so the handler's method can be passed to
        /// AsyncRequest.
        /// </summary>
        private delegate void ProcessRequestDelegate(HttpContext context);
    }

    /// <summary>
    /// CreateHandler uses this for every async call that needs session, whether the method asks for
    /// read-only or writable session.
    /// </summary>
    internal class AjaxAsyncHandlerWithSession : AjaxAsyncHandler, IRequiresSessionState
    {
    }
}
