// Stand-in for xsp4: a request and its response as they cross between the listener and the
// site's application domain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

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

        public static RequestData From(HttpListenerRequest request)
        {
            var body = new MemoryStream();
            if (request.HasEntityBody)
            {
                request.InputStream.CopyTo(body);
            }
            string rawUrl = request.RawUrl;
            int q = rawUrl.IndexOf('?');
            string path = Uri.UnescapeDataString(q < 0 ? rawUrl : rawUrl.Substring(0, q));
            // As xsp4 does: the first path segment with an extension ends the file path, the rest is
            // the path info (/D9/D9.Login.ajax/js).
            Match file = Regex.Match(path, @"^(.*?/[^/]*\.[^/]*)(/.*)$");
            return new RequestData
            {
                FilePath = file.Success ? file.Groups[1].Value : path,
                PathInfo = file.Success ? file.Groups[2].Value : string.Empty,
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
                        response.AppendHeader(header.Key, header.Value);
                        break;
                }
            }
            response.ContentLength64 = Body.Length;
            response.OutputStream.Write(Body, 0, Body.Length);
            response.Close();
        }
    }
}
