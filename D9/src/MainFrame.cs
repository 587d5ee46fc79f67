/*
 * A page that requires login and runs only the base initialization.
 */
using Galbenia.Web.Script;

namespace D9
{   
    [NeedLogin]
    public class MainFrame: Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
