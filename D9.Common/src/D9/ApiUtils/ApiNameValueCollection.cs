using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace D9.ApiUtils
{
    /// <summary>
    /// 接口请求参数
    /// The parameters of one interface request, by name; built from the posted form. A name that the
    /// form sends twice keeps its last value.
    /// </summary>
    public class ApiNameValueCollection : Dictionary<string, string>
    {
        public ApiNameValueCollection(NameValueCollection values)
            : base(StringComparer.Ordinal)
        {
            if (values != null)
            {
                foreach (string key in values.AllKeys)
                {
                    if (key != null)
                    {
                        this[key] = values[key];
                    }
                }
            }
        }
    }
}
