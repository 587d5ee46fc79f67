/*
 * Page with no behaviour beyond calling the base Initialize.
 */
using Galbenia.Web.Script;

namespace D9.Report.Sale
{
    public class UpdateAlertDaysPage : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

    }
}
