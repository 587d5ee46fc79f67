using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace D9.ApiUtils
{
    /// <summary>
    /// 接口辅助方法：签名与请求来源
    /// </summary>
    public static class ApiHelper
    {
        /// <summary>
        /// The sign of a request: the parameters with a name and a value, ordered by name, written as
        /// name + value one after another, with the secret before them (and after them too when
        /// secretAtBothEnds), hashed with MD5 over UTF-8 and written as upper-case hex.
        /// </summary>
        public static string CreateSign(IDictionary<string, string> parameters, string secret, bool secretAtBothEnds)
        {
            StringBuilder query = new StringBuilder(secret);
            foreach (KeyValuePair<string, string> item in parameters.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                if (!string.IsNullOrEmpty(item.Key) && !string.IsNullOrEmpty(item.Value))
                {
                    query.Append(item.Key).Append(item.Value);
                }
            }
            if (secretAtBothEnds)
            {
                query.Append(secret);
            }

            return Galbenia.Common.StringUtils.MD5(query.ToString()).ToUpperInvariant();
        }

        /// <summary>
        /// The caller's address: the first address of X-Forwarded-For when a proxy set it, else the
        /// address the request came from.
        /// </summary>
        public static string GetReqeustIP(HttpRequest request)
        {
            string forwarded = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (!string.IsNullOrEmpty(forwarded))
            {
                return forwarded.Split(',')[0].Trim();
            }
            return request.UserHostAddress;
        }
    }
}
