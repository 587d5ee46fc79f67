/*
 * Renders the account filter page with nothing beyond the base page setup.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Interface.Model;
using D9.Common;
using D9.BLL.Master;

namespace D9.Master
{
    public class FilterAccount : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
