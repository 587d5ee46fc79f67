using System;
using System.Reflection;

namespace Galbenia.Web.Script {
    /// <summary> method exception interceptor
    /// </summary>
    public delegate void MethodExceptionIntercepter(object target, MethodInfo methodInfo, object[] methodParams, Exception e);
}
