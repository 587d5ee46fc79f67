/*
 * Product query dialog page that requires login and only runs the base initialization.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace D9.Base
{
      [Galbenia.Web.Script.NeedLogin]
    public  class PtypeQueryForm : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
