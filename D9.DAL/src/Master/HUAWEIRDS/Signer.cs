/*
 * Turns an HttpRequest description into a signed HttpWebRequest for the cloud API gateway. Sign
 * fills in X-Sdk-Date and host when they are missing, then lower-cases and sorts the header names.
 * It joins the method, escaped path, sorted query, header lines, signed-header list and body hash
 * into the canonical request. It hashes that request into the string to sign and puts an
 * HMAC-SHA256 of it, keyed with Secret, into the Authorization header. The same escaping helpers
 * then build the URL, so the request that is sent matches what was signed. Key and Secret must be
 * set before Sign, and the HttpRequest is changed in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace D9.DAL.Master.HUAWEIRDS
{
    /// <summary>
    /// 签名器
    /// Signs an HttpRequest for the cloud's API gateway with SDK-HMAC-SHA256 and turns it into
    /// an HttpWebRequest: the X-Sdk-Date and Host headers are added, the canonical request and the
    /// string to sign are kept on the request, and the Authorization header carries Key, the
    /// signed header names and the HMAC of Secret.
    /// </summary>
    public class Signer
    {
        /// <summary>
        /// This name begins both the string to sign and the Authorization header value.
        /// </summary>
        private const string Algorithm = "SDK-HMAC-SHA256";
        /// <summary>
        /// A compact UTC timestamp with a literal T and Z; formatting with the invariant culture
        /// keeps the digits independent of the server's locale.
        /// </summary>
        private const string DateFormat = "yyyyMMdd'T'HHmmss'Z'";
        private const string HeaderXDate = "X-Sdk-Date";
        private const string HeaderHost = "host";
        private const string HeaderAuthorization = "Authorization";
        private const string HeaderContentType = "Content-Type";

        /// <summary>
        /// Access Key
        /// </summary>
        public string Key = "";

        /// <summary>
        /// Secret Access Key
        /// </summary>
        public string Secret = "";

        public HttpWebRequest Sign(HttpRequest r)
        {
            // A date already set by the caller is kept, so a request can be signed with a fixed
            // time.
            if (string.IsNullOrEmpty(r.headers[HeaderXDate]))
            {
                r.headers[HeaderXDate] = DateTime.UtcNow.ToString(DateFormat, CultureInfo.InvariantCulture);
            }
            Uri hostUri = new Uri(r.host);
            if (string.IsNullOrEmpty(r.headers[HeaderHost]))
            {
                r.headers[HeaderHost] = hostUri.IsDefaultPort ? hostUri.Host : hostUri.Host + ":" + hostUri.Port;
            }

            // Names are lower-cased, case-only duplicates merge into one, and the order is
            // ordinal. This list is built before Authorization is added, so that header is never
            // signed.
            List<string> signedHeaders = r.headers.AllKeys.Select(k => k.ToLowerInvariant()).Distinct().OrderBy(k => k, StringComparer.Ordinal).ToList();
            // The six parts are joined with "\n". CanonicalHeaders already ends each line with
            // "\n", so an empty line separates the headers from the signed-name list. A null body
            // is hashed as an empty string.
            r.canonicalRequest = string.Join("\n", new[]
            {
                r.method.ToUpperInvariant(),
                CanonicalUri(r.uri),
                CanonicalQueryString(r.query),
                CanonicalHeaders(r, signedHeaders),
                string.Join(";", signedHeaders),
                HexSha256(r.body ?? string.Empty)
            });
            // The string to sign is the algorithm, the X-Sdk-Date value, and the hex SHA-256 of
            // the canonical request, one per line.
            r.stringToSign = Algorithm + "\n" + r.headers[HeaderXDate] + "\n" + HexSha256(r.canonicalRequest);
            string signature;
            // A null Secret is used as an empty key.
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Secret ?? string.Empty)))
            {
                signature = ToHex(hmac.ComputeHash(Encoding.UTF8.GetBytes(r.stringToSign)));
            }
            r.headers[HeaderAuthorization] = string.Format("{0} Access={1}, SignedHeaders={2}, Signature={3}", Algorithm, Key, string.Join(";", signedHeaders), signature);

            // The sent path is escaped but gets no trailing "/", whereas the signed path does:
            // "/v1/x" is sent as "/v1/x" and signed as "/v1/x/".
            string url = r.host + EscapePath(r.uri);
            string query = CanonicalQueryString(r.query);
            // With no query pairs, no "?" is added.
            if (query.Length > 0)
            {
                url += "?" + query;
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = r.method;
            foreach (string name in r.headers.AllKeys)
            {
                // Host and Content-Type are restricted headers that HttpWebRequest will not take
                // through Headers, so they go through its properties.
                if (string.Equals(name, HeaderHost, StringComparison.OrdinalIgnoreCase))
                {
                    request.Host = r.headers[name];
                }
                else if (string.Equals(name, HeaderContentType, StringComparison.OrdinalIgnoreCase))
                {
                    request.ContentType = r.headers[name];
                }
                else
                {
                    request.Headers[name] = r.headers[name];
                }
            }
            return request;
        }

        /// <summary>
        /// Each path segment escaped, ending with "/".
        /// </summary>
        private static string CanonicalUri(string uri)
        {
            string path = EscapePath(uri);
            // For example "/a/b" becomes "/a/b/", while "/" stays "/".
            return path.EndsWith("/") ? path : path + "/";
        }

        private static string EscapePath(string uri)
        {
            // A null uri counts as "/". Splitting keeps empty segments, so the slashes survive:
            // "/a b/c" becomes "/a%20b/c".
            return string.Join("/", (uri ?? "/").Split('/').Select(Uri.EscapeDataString));
        }

        /// <summary>
        /// key=value pairs escaped and sorted by key, then by value.
        /// </summary>
        private static string CanonicalQueryString(Dictionary<string, List<string>> query)
        {
            List<string> pairs = new List<string>();
            // Keys and values are compared ordinally; a key with several values gives one pair per
            // value, and a null value gives "key=".
            foreach (string key in query.Keys.OrderBy(k => k, StringComparer.Ordinal))
            {
                string escapedKey = Uri.EscapeDataString(key);
                foreach (string value in query[key].OrderBy(v => v, StringComparer.Ordinal))
                {
                    pairs.Add(escapedKey + "=" + Uri.EscapeDataString(value ?? string.Empty));
                }
            }
            return string.Join("&", pairs);
        }

        private static string CanonicalHeaders(HttpRequest r, List<string> signedHeaders)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string name in signedHeaders)
            {
                // Each value is trimmed, and a header missing from the lookup gives an empty
                // value.
                sb.Append(name).Append(':').Append((r.headers[name] ?? string.Empty).Trim()).Append('\n');
            }
            return sb.ToString();
        }

        private static string HexSha256(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        private static string ToHex(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                // Each byte becomes two lower-case hex digits, so a 32-byte hash gives 64
                // characters.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
