// Stands in for OneV.HttpSDK.AopDictionary: the text parameters of a request.
using System.Collections.Generic;

namespace OneV.HttpSDK
{
    /// <summary>
    /// 请求参数表
    /// </summary>
    public class AopDictionary : Dictionary<string, string>
    {
    }
}
