/*
 * Writes the JavaScript for a web service's client proxy from its WebServiceData. The output
 * registers the namespace, then defines a constructor and a prototype with a _get_path helper and
 * one function per method, plus a _Sync variant when requested. It then registers the class on
 * Sys.Net.WebServiceProxy and creates a shared _staticInstance whose path comes from GetProxyPath.
 * Methods are sorted by name and parameters by Index, so the same service always gives the same
 * text. Subclasses supply only the path.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 生成 Web 服务的客户端代理脚本：以服务类型全名注册一个派生自 Sys.Net.WebServiceProxy 的类，
    /// 每个 WebMethod 一个方法，并建立 _staticInstance。
    /// </summary>
    internal abstract class ClientProxyGenerator
    {
        /// <summary>
        /// 客户端调用服务时使用的路径
        /// </summary>
        protected abstract string GetProxyPath();

        internal string GetClientProxyScript(WebServiceData data)
        {
            // By default, _Sync variants are written only for methods marked NeedSyncProxy, and
            // the script is not wrapped.
            return GetClientProxyScript(data, false, false);
        }

        /// <param name="withSyncMethods">also write a "Name_Sync" variant for every method,
        /// not only for those marked [NeedSyncProxy]</param>
        /// <param name="inline">the script goes into the page: it is wrapped so that it runs once
        /// even when the page includes it again</param>
        internal string GetClientProxyScript(WebServiceData data, bool withSyncMethods, bool inline)
        {
            // Nested types use '+' in FullName, so for example A.B+C becomes the script name
            // A.B.C.
            string typeName = data.TypeData.Type.FullName.Replace('+', '.');
            StringBuilder sb = new StringBuilder();
            if (inline)
                sb.Append("if (typeof(").Append(typeName).Append(") === 'undefined' || !").Append(typeName).Append("._staticInstance) {\r\n");
            string ns = data.TypeData.Type.Namespace;
            // A type in the global namespace gets no registerNamespace call.
            if (!string.IsNullOrEmpty(ns))
                sb.Append("Type.registerNamespace('").Append(ns).Append("');\r\n");

            sb.Append(typeName).Append(" = function() {\r\n");
            sb.Append("  ").Append(typeName).Append(".initializeBase(this);\r\n");
            sb.Append("  this._timeout = 0;\r\n  this._userContext = null;\r\n  this._succeeded = null;\r\n  this._failed = null;\r\n");
            sb.Append("};\r\n");

            sb.Append(typeName).Append(".prototype = {\r\n");
            // An instance without its own path falls back to the static instance's path, which is
            // set at the end of the script.
            sb.Append("  _get_path: function() {\r\n    var p = this.get_path();\r\n    return p ? p : ")
              .Append(typeName).Append("._staticInstance.get_path();\r\n  }");
            List<WebServiceMethodData> methods = new List<WebServiceMethodData>(data.MethodDatas);
            // Ordinal sorting fixes the order whatever order MethodDatas is in.
            methods.Sort((a, b) => string.CompareOrdinal(a.MethodName, b.MethodName));
            foreach (WebServiceMethodData method in methods)
            {
                // Every appended function starts with ",\r\n", so the comma after _get_path and
                // between functions comes out right.
                AppendMethod(sb, method, false);
                if (withSyncMethods || method.NeedSyncProxy)
                    AppendMethod(sb, method, true);
            }
            sb.Append("\r\n};\r\n");

            sb.Append(typeName).Append(".registerClass('").Append(typeName).Append("', Sys.Net.WebServiceProxy);\r\n");
            sb.Append(typeName).Append("._staticInstance = new ").Append(typeName).Append("();\r\n");
            // The path is serialized as a JavaScript string literal, so quotes and backslashes in
            // it are escaped.
            sb.Append(typeName).Append("._staticInstance.set_path(").Append(JavaScriptSerializer.SerializeInternal(GetProxyPath())).Append(");\r\n");
            if (inline)
                sb.Append("}\r\n");
            return sb.ToString();
        }

        private static void AppendMethod(StringBuilder sb, WebServiceMethodData method, bool sync)
        {
            List<WebServiceParameterData> parameters = new List<WebServiceParameterData>(method.ParameterDatas);
            // Sorting by Index makes the script's argument order match the method's parameter
            // order.
            parameters.Sort((a, b) => a.Index.CompareTo(b.Index));
            string name = sync ? method.MethodName + "_Sync" : method.MethodName;
            sb.Append(",\r\n  ").Append(name).Append(": function(");
            foreach (WebServiceParameterData p in parameters)
                sb.Append(p.ParameterInfo.Name).Append(", ");
            if (sync)
                sb.Append("userContext) {\r\n");
            else
                sb.Append("succeededCallback, failedCallback, userContext) {\r\n");
            // In Sys.Net.WebServiceProxy._invoke the third argument is useGet, so passing false
            // makes each call a POST. The parameters are sent as an object keyed by name.
            sb.Append("    return this._invoke(this._get_path(), '").Append(method.MethodName).Append("', false, {");
            bool first = true;
            foreach (WebServiceParameterData p in parameters)
            {
                if (!first)
                    sb.Append(", ");
                first = false;
                sb.Append(p.ParameterInfo.Name).Append(": ").Append(p.ParameterInfo.Name);
            }
            // For example, Save(a, b) gets a sync form taking (a, b, userContext) that passes null
            // callbacks and an extra true. The async form takes (a, b, succeededCallback,
            // failedCallback, userContext).
            if (sync)
                sb.Append("}, null, null, userContext, true);\r\n  }");
            else
                sb.Append("}, succeededCallback, failedCallback, userContext);\r\n  }");
        }
    }
}
