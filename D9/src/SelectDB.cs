/*
 * A page that, after base initialization, copies the ZTList page parameter into the script context
 * and sets ztCaption to 账套 for the view.
 */
using Galbenia.Web.Script;
using Galbenia.Task;
using Galbenia.Web;

namespace D9
{
    public class SelectDB : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            base.Context["ZTList"] = pageParams["ZTList"];
            AgentSet();
        }

        /// <summary>
        /// 账户
        /// </summary>
        private void AgentSet()
        {
            string ztCaption = "账套";

            base.Context["ztCaption"] = ztCaption;
        }
    }
}
