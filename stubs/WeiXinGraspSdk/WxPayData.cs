// Stands in for WeiXinGraspSdk.WxPayData of the WeChat Pay SDK: the fields of a request or answer.
using System.Collections.Generic;

namespace WeiXinGraspSdk
{
    public class WxPayData
    {
        readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>();

        public void SetValue(string key, object value)
        {
            values[key] = value;
        }

        /// <summary>
        /// 字段值，没有该字段时为 null
        /// </summary>
        public object GetValue(string key)
        {
            object value;
            values.TryGetValue(key, out value);
            return value;
        }
    }
}
