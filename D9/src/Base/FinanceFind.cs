/*
 * Login-protected page whose setup only runs base initialization.
 */
using Galbenia.Web.Script;

namespace D9.Base
{
    [NeedLogin]
    public class FinanceFind :Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
