// Stand-in for xsp4: the ASP.NET worker request over one listener request, run in the site's
// application domain. The request body arrives whole; the response is kept until the end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web;

namespace XspHost
{
    public sealed class WorkerRequest : HttpWorkerRequest
    {
        private readonly RequestData request;
        private readonly MemoryStream body = new MemoryStream();

        public WorkerRequest(RequestData request)
        {
            this.request = request;
            Response = new ResponseData();
            Done = new ManualResetEvent(false);
        }

        public ResponseData Response { get; private set; }
        public ManualResetEvent Done { get; private set; }

        public override string GetUriPath() { return request.Path; }
        public override string GetFilePath() { return request.FilePath; }
        public override string GetPathInfo() { return request.PathInfo; }
        public override string GetQueryString() { return request.Query; }
        public override string GetRawUrl() { return request.RawUrl; }
        public override string GetHttpVerbName() { return request.Method; }
        public override string GetHttpVersion() { return request.Version; }
        public override string GetRemoteAddress() { return request.RemoteAddress; }
        public override int GetRemotePort() { return request.RemotePort; }
        public override string GetLocalAddress() { return request.LocalAddress; }
        public override int GetLocalPort() { return request.LocalPort; }
        public override string GetAppPath() { return HttpRuntime.AppDomainAppVirtualPath; }
        public override string GetAppPathTranslated() { return HttpRuntime.AppDomainAppPath; }
        public override string GetFilePathTranslated() { return MapPath(GetFilePath()); }

        public override string MapPath(string virtualPath)
        {
            string app = HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/');
            string relative = virtualPath ?? string.Empty;
            if (relative.StartsWith(app, StringComparison.OrdinalIgnoreCase))
            {
                relative = relative.Substring(app.Length);
            }
            relative = relative.TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(HttpRuntime.AppDomainAppPath, relative);
        }

        public override string GetKnownRequestHeader(int index)
        {
            return request.Header(GetKnownRequestHeaderName(index));
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return request.Header(name);
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            var list = new List<string[]>();
            for (int i = 0; i < request.HeaderNames.Length; i++)
            {
                if (GetKnownRequestHeaderIndex(request.HeaderNames[i]) < 0)
                {
                    list.Add(new[] { request.HeaderNames[i], request.HeaderValues[i] });
                }
            }
            return list.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return request.Body; }
        /// <summary>
        /// Unlike the HttpWorkerRequest base class, which reports false and preloads nothing, this
        /// hands over the whole body through GetPreloadedEntityBody and reports it complete, so
        /// ReadEntityBody is left with nothing to read and always returns 0.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Response.Status = statusCode;
            Response.Description = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            Response.Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            body.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                CopyFrom(file, offset, length);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            using (var file = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.Read))
            {
                CopyFrom(file, offset, length);
            }
        }

        // length below 0: to the end of the file
        private void CopyFrom(FileStream file, long offset, long length)
        {
            file.Seek(offset, SeekOrigin.Begin);
            var buffer = new byte[length < 0 ? file.Length - offset : length];
            int read = file.Read(buffer, 0, buffer.Length);
            body.Write(buffer, 0, read);
        }

        public override void FlushResponse(bool finalFlush)
        {
            // Mono's runtime ends a request with a final flush; EndOfRequest may not follow.
            if (finalFlush)
            {
                EndOfRequest();
            }
        }

        public override void EndOfRequest()
        {
            lock (body)
            {
                Response.Body = body.ToArray();
            }
            Done.Set();
        }
    }
}
