/*
 * Page with no login attribute whose setup only runs base initialization.
 */
using Galbenia.Web.Script;

namespace D9.Base
{
    public class GaveBill : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
