/*
 * Login-required page that only runs the base initialization, with no logic of its own.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

namespace D9.Base
{
    [NeedLogin]
    public class ViewImage : Page
    {
        #region 页面初始化
        public override void Initialize()
        {
            base.Initialize();
        }
        #endregion
    }
}
