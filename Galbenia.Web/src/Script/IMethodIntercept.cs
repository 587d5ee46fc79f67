/*
 * Hook receiving a target, its reflected MethodInfo and the argument array.
 */
using System.Reflection;

namespace Galbenia.Web.Script {
    public interface IMethodIntercept {
        void MethodIntercept(object target, MethodInfo methodInfo, object[] methodParams);
    }
}
