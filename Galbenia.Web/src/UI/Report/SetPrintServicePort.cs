/*
 * A page whose initialization does only what the base Page does.
 */
using System.Web;
using Galbenia.Web.Script;

namespace Galbenia.Web.UI.Report
{
	public class SetPrintServicePort : Page
	{
		public override void Initialize()
		{
			base.Initialize();
		}
	}
}
