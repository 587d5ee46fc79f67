using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Galbenia.Web.Script;

namespace D9.Common
{
    /// <summary>
    /// 请求地址工具
    /// </summary>
    public static class MyHttpUtils
    {
        /// <summary>
        /// The host (and port when it is not the scheme's default) the request came to, as the
        /// access addresses and server domains of D9Master hold it; empty outside a request.
        /// </summary>
        public static string GetDomonUrl(HttpContext context)
        {
            if (context == null || context.Request == null || context.Request.Url == null)
            {
                return string.Empty;
            }
            return context.Request.Url.Authority;
        }

        /// <summary>
        /// The pairs of a query string ("?a=1&amp;b=2"), values as they stand in the URL (the
        /// callers decode them); a name without "=" gets an empty value, a repeated name keeps the
        /// last value.
        /// </summary>
        public static IHashObject GetQueryString(string query)
        {
            IHashObject result = new HashObject();
            if (string.IsNullOrEmpty(query))
            {
                return result;
            }
            foreach (string pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                result[kv[0]] = kv.Length > 1 ? kv[1] : string.Empty;
            }
            return result;
        }

        /// <summary>
        /// 本机标识: the SHA-1 of the machine name and the domain's base folder, in hex, so two
        /// sites on one machine differ.
        /// </summary>
        public static string GetComputerIdentity()
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + AppDomain.CurrentDomain.BaseDirectory));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
