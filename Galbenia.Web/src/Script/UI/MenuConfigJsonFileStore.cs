/*
 * Per-user UI config store fixed to the menu kind.
 */
namespace Galbenia.Web.Script.UI
{
	public class MenuConfigJsonFileStore : UIConfigJsonFileStore
	{
		public MenuConfigJsonFileStore()
			: base("menu")
		{
		}
	}
}
