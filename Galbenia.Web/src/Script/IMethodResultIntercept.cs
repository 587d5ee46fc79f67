/*
 * Hook receiving a target, its MethodInfo, the arguments and the method's result object.
 */
using System.Reflection;

namespace Galbenia.Web.Script {
    public interface IMethodResultIntercept {
        void MethodResultIntercept(object target, MethodInfo methodInfo, object[] methodParams, object result);
    }
}
