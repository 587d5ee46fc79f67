/*
 * Per-user UI config store fixed to the form kind.
 */
namespace Galbenia.Web.Script.UI
{
	public class FormConfigJsonFileStore : UIConfigJsonFileStore
	{
		public FormConfigJsonFileStore()
			:base("form")
		{
		}
	}
}
