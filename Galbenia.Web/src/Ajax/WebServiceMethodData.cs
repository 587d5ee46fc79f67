/*
 * Wraps one [WebMethod] method: flags taken from its attribute, plus a case-insensitive table of
 * its parameters with their positions. CallMethodFromRawParams builds the argument array from a
 * name-to-value dictionary. It converts each value with the owning service's serializer, validates
 * it, rejects unknown names, and then invokes the method by reflection, optionally timing it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Galbenia.Web.Ajax.Serialization;
using Galbenia.Web.Validation;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// Web 服务中一个 [WebMethod] 方法：参数、会话与登录要求，以及按名称从请求值调用它。
    /// </summary>
    internal class WebServiceMethodData
    {
        private readonly WebServiceData owner;
        private readonly MethodInfo methodInfo;
        private readonly WebMethodAttribute attribute;
        /// <summary>
        /// Parameter names differing only in case make Add throw ArgumentException, which surfaces
        /// while the owning WebServiceData is being built.
        /// </summary>
        private readonly Dictionary<string, WebServiceParameterData> parameterDatas = new Dictionary<string, WebServiceParameterData>(StringComparer.OrdinalIgnoreCase);

        internal WebServiceMethodData(WebServiceData owner, MethodInfo methodInfo, WebMethodAttribute attribute)
        {
            this.owner = owner;
            this.methodInfo = methodInfo;
            this.attribute = attribute;
            ParameterInfo[] parameters = methodInfo.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
                parameterDatas.Add(parameters[i].Name, new WebServiceParameterData(parameters[i], i));
        }

        internal WebServiceData Owner
        {
            get { return owner; }
        }

        internal string MethodName
        {
            get { return methodInfo.Name; }
        }

        internal MethodInfo MethodInfo
        {
            get { return methodInfo; }
        }

        internal bool IsStatic
        {
            get { return methodInfo.IsStatic; }
        }

        internal bool RequiresSession
        {
            // These flags come from the method's own attribute, separate from the owner's
            // type-level RequiresSession and NeedLogin.
            get { return attribute.EnableSession; }
        }

        internal bool ReadOnlySession
        {
            get { return attribute.ReadOnlySession; }
        }

        internal bool NeedLogin
        {
            get { return attribute.NeedLogin; }
        }

        /// <summary>
        /// [NeedSyncProxy]: the client proxy also gets a synchronous variant of the method.
        /// </summary>
        internal bool NeedSyncProxy
        {
            // This is read by reflection on each access rather than cached.
            get { return methodInfo.IsDefined(typeof(NeedSyncProxyAttribute), true); }
        }

        internal ICollection<WebServiceParameterData> ParameterDatas
        {
            get { return parameterDatas.Values; }
        }

        /// <summary>
        /// Converts each raw value (by parameter name) to its parameter type, validates the
        /// parameters that carry validators, and calls the method. A missing value gives the
        /// parameter's default; an unknown name throws. busiElapse, when not negative, gets the
        /// milliseconds spent in the method.
        /// </summary>
        internal object CallMethodFromRawParams(object target, IDictionary<string, object> rawParams, ref long busiElapse)
        {
            object[] args = new object[parameterDatas.Count];
            foreach (WebServiceParameterData parameter in parameterDatas.Values)
            {
                ParameterInfo pi = parameter.ParameterInfo;
                object raw;
                // A missing value gives the type's zero value (0 for int, false for bool, null for
                // a reference type), not a default declared on the parameter.
                object value = rawParams.TryGetValue(pi.Name, out raw)
                    ? ObjectConverter.ConvertObjectToType(raw, pi.ParameterType, owner.Serializer, pi.Name)
                    : (pi.ParameterType.IsValueType ? Activator.CreateInstance(pi.ParameterType) : null);
                ValidationResults results = new ValidationResults();
                bool hasValidation;
                // Validation also runs on the zero values used for missing parameters.
                ValidationManager.Validate(pi, value, results, out hasValidation);
                if (hasValidation && !results.IsValid)
                    throw new ArgumentException(string.Format("参数“{0}”验证失败：\n{1}", pi.Name, results));
                args[parameter.Index] = value;
            }
            // Unknown names are checked only after every parameter has been converted and
            // validated, so a conversion or validation error is reported first; the method is not
            // invoked when any check fails.
            foreach (string name in rawParams.Keys)
            {
                if (!parameterDatas.ContainsKey(name))
                    throw new ArgumentException(string.Format("方法 {0} 没有参数“{1}”", MethodName, name));
            }

            // A negative busiElapse turns timing off and is left unchanged; for example, -1 stays
            // -1, while 0 becomes the elapsed milliseconds.
            Stopwatch watch = busiElapse >= 0 ? Stopwatch.StartNew() : null;
            try
            {
                // Reflection wraps an exception thrown by the method in TargetInvocationException.
                // The finally block still records the elapsed time when the method throws.
                return methodInfo.Invoke(target, args);
            }
            finally
            {
                if (watch != null)
                    busiElapse = watch.ElapsedMilliseconds;
            }
        }
    }
}
