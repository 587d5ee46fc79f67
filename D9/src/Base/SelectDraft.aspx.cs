/*
 * Page with no logic of its own beyond the base initialization.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Common;

namespace D9.Base
{
    public class SelectDraft : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
