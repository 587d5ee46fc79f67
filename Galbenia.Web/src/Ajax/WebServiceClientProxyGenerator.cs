/*
 * Builds client proxy scripts for a web service at an application-relative path. It reads the
 * service's method data through WebServiceData and passes it to the inherited
 * GetClientProxyScript, while the instance only supplies a proxy path prefixed with
 * WebUtils.AppRootPath.
 */
using System.Runtime.CompilerServices;
using Galbenia.Web.Common;

namespace Galbenia.Web.Ajax
{
	internal class WebServiceClientProxyGenerator : ClientProxyGenerator
	{
		#region Private Fields

		private string _proxyPath;

		#endregion

		#region Public Methods

		#region static methods

		internal static string GetInlineClientProxyScript(string path)
		{
			var webserviceData = WebServiceData.GetWebServiceData(path);
			var proxyGenerator = new WebServiceClientProxyGenerator(path);

			return proxyGenerator.GetClientProxyScript(webserviceData, false, true);
		}

		internal static bool HasWebServiceMethod(string path)
		{
			var webserviceData = WebServiceData.GetWebServiceData(path);
			// True only when the service exposes at least one method.
			return webserviceData.MethodDatas.Count > 0;
		}

		#endregion

		#endregion

		#region Ctor

		internal WebServiceClientProxyGenerator(string path)
		{
			_proxyPath = WebUtils.AppRootPath + path;
		}

		#endregion

		#region Protected Methods

		protected override string GetProxyPath()
		{
			return _proxyPath;
		}

		#endregion
	}
}
