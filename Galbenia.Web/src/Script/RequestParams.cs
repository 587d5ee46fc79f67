/*
 * Gives one lookup over Ajax request params and the query string. A name present in the request
 * dictionary wins, even if its value is null; otherwise the query string value, or null, is
 * returned.
 */
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 提供以强类型形式访问查询字符串及Ajax请求参数的类型。
    /// </summary>
    public class RequestParams
    {
        private NameValueCollection queryString;
        private IDictionary<string, object> requestParams;

        internal RequestParams(NameValueCollection queryString, IDictionary<string, object> requestParams)
        {
            this.queryString = queryString;
            this.requestParams = requestParams;
        }

        /// <summary>
        /// 获取指定参数名的值。
        /// </summary>
        public string this[string name]
        {
            get
            {
                if (requestParams != null && requestParams.ContainsKey(name))
                {
                    // The value is cast, so a non-string request param throws
                    // InvalidCastException.
                    return (string)requestParams[name];
                }
                return queryString[name];
            }
        }
    }
}
