/*
 * Selector-kind per-user store that also exposes an element's config file path, discarding the
 * cache id.
 */
namespace Galbenia.Web.Script.UI
{
	internal class SelectorConfigJsonFileStore : UIConfigJsonFileStore
	{
		internal const string ConfigKind = "selector";
		public SelectorConfigJsonFileStore()
			: base("selector")
		{
		}

		public string GetConfigFilename(string elementId)
		{
			string cacheId;
			return base.GetConfigFilename(elementId, out cacheId);
		}
	}

}
