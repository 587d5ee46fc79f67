/*
 * Per-user UI config store fixed to the panel kind.
 */
namespace Galbenia.Web.Script.UI
{
	public class PanelConfigJsonFileStore : UIConfigJsonFileStore
	{
		public PanelConfigJsonFileStore()
			: base("panel")
		{
		}
	}
}
