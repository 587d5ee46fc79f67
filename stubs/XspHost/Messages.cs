// Stand-in for xsp4: a request and its response as they cross between the listener and the
// site's application domain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;

namespace XspHost
{
    [Serializable]
    public sealed class RequestData
    {
        public string Method;
        public string RawUrl;
        public string Path;
        public string FilePath;
        public string PathInfo;
        public string Query;
        public string Version;
        public string[] HeaderNames;
        public string[] HeaderValues;
        public byte[] Body;
        public string RemoteAddress;
        public int RemotePort;
        public string LocalAddress;
        public int LocalPort;

        /// <summary>
        /// The extensions that a handler serves: ASP.NET's own and those of the handlers that the
        /// site's Web.config registers (path="*.gspx", path="R.axd").
        /// </summary>
        public static string[] HandlerExtensions(string siteRoot)
        {
            var extensions = new List<string> { ".aspx", ".ashx", ".asmx", ".axd", ".svc", ".rem", ".soap" };
            string config = System.IO.Path.Combine(siteRoot, "Web.config");
            if (File.Exists(config))
            {
                foreach (XElement add in XDocument.Load(config).Descendants().Where(e => e.Name.LocalName == "add"
                    && (e.Parent.Name.LocalName == "httpHandlers" || e.Parent.Name.LocalName == "handlers")))
                {
                    string extension = System.IO.Path.GetExtension((string)add.Attribute("path") ?? string.Empty);
                    if (extension.Length > 1 && !extensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
                    {
                        extensions.Add(extension);
                    }
                }
            }
            return extensions.ToArray();
        }

        /// <summary>
        /// As IIS does, the file path ends at the first segment whose extension a handler serves; the
        /// rest is the path info (/D9/D9.Login.ajax/js,
        /// /Galbenia.Web/Galbenia.Web.Script.DataService.ajax/GetPagerData).
        /// </summary>
        public static void SplitPath(string path, string[] handlerExtensions, out string filePath, out string pathInfo)
        {
            for (int end = path.IndexOf('/', 1); end > 0; end = path.IndexOf('/', end + 1))
            {
                if (handlerExtensions.Contains(System.IO.Path.GetExtension(path.Substring(0, end)), StringComparer.OrdinalIgnoreCase))
                {
                    filePath = path.Substring(0, end);
                    pathInfo = path.Substring(end);
                    return;
                }
            }
            filePath = path;
            pathInfo = string.Empty;
        }

        public static RequestData From(HttpListenerRequest request, string[] handlerExtensions)
        {
            var body = new MemoryStream();
            if (request.HasEntityBody)
            {
                request.InputStream.CopyTo(body);
            }
            string rawUrl = request.RawUrl;
            int q = rawUrl.IndexOf('?');
            string path = Uri.UnescapeDataString(q < 0 ? rawUrl : rawUrl.Substring(0, q));
            string filePath, pathInfo;
            SplitPath(path, handlerExtensions, out filePath, out pathInfo);
            return new RequestData
            {
                FilePath = filePath,
                PathInfo = pathInfo,
                Method = request.HttpMethod,
                RawUrl = rawUrl,
                Path = path,
                Query = q < 0 ? string.Empty : rawUrl.Substring(q + 1),
                Version = "HTTP/" + request.ProtocolVersion,
                HeaderNames = request.Headers.AllKeys,
                HeaderValues = Array.ConvertAll(request.Headers.AllKeys, k => request.Headers[k]),
                Body = body.ToArray(),
                RemoteAddress = request.RemoteEndPoint.Address.ToString(),
                RemotePort = request.RemoteEndPoint.Port,
                LocalAddress = request.LocalEndPoint.Address.ToString(),
                LocalPort = request.LocalEndPoint.Port
            };
        }

        public string Header(string name)
        {
            for (int i = 0; i < HeaderNames.Length; i++)
            {
                if (string.Equals(HeaderNames[i], name, StringComparison.OrdinalIgnoreCase))
                {
                    return HeaderValues[i];
                }
            }
            return null;
        }
    }

    [Serializable]
    public sealed class ResponseData
    {
        public int Status = 200;
        public string Description = "OK";
        public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        public byte[] Body = new byte[0];

        private static readonly MethodInfo ChangeWithoutCheck =
            typeof(WebHeaderCollection).GetMethod("ChangeInternal", BindingFlags.NonPublic | BindingFlags.Instance);

        public void WriteTo(HttpListenerResponse response)
        {
            response.StatusCode = Status;
            response.StatusDescription = Description;
            foreach (var header in Headers)
            {
                switch (header.Key.ToLowerInvariant())
                {
                    // The listener writes these itself.
                    case "content-length":
                    case "transfer-encoding":
                    case "connection":
                    case "keep-alive":
                    case "server":
                    case "date":
                        break;
                    case "content-type":
                        response.ContentType = header.Value;
                        break;
                    default:
                        try
                        {
                            response.AppendHeader(header.Key, header.Value);
                        }
                        catch (ArgumentException)
                        {
                            // The listener's check reads each character's low byte and refuses text
                            // such as an error's jsonmessage in Chinese; IIS sends such a value as
                            // its UTF-8 bytes, and so does the listener once the value is set
                            // without the check.
                            ChangeWithoutCheck.Invoke(response.Headers, new object[] { header.Key, header.Value });
                        }
                        break;
                }
            }
            response.ContentLength64 = Body.Length;
            response.OutputStream.Write(Body, 0, Body.Length);
            response.Close();
        }
    }
}
