/*
 * Renders the master console frame, which is marked as needing a master login.
 */
using Galbenia.Web.Script;

namespace D9.Master
{
    [MasterNeedLogin]
    public class MasterMainFrame : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
