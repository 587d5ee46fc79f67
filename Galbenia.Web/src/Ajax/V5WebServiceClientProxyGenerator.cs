/*
 * Supplies the inherited proxy-script logic with a proxy path used exactly as given, with no
 * application root added.
 */
using System.Web;

namespace Galbenia.Web.Ajax
{
	internal class V5WebServiceClientProxyGenerator : ClientProxyGenerator
	{
		private string _proxyPath;

		#region Ctor

		internal V5WebServiceClientProxyGenerator(string path)
		{
			_proxyPath = path;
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
