/*
 * Produces config ids by MD5-hashing the controller name; the parameter string is not used.
 */
using Galbenia.Web.Common;

namespace Galbenia.Web.Script.UI
{
	class GalbeniaConfigIdCreator : IConfigIdCreator
	{
		public string GetId(string controlerName, string paramsString)
		{
            return Galbenia.Common.StringUtils.MD5(controlerName);
		}
	}
}
