/*
 * Login-only dialog page that copies the title, usercode and fullname page parameters into the
 * context.
 */
using Galbenia.Web.Script;


namespace D9.Base
{
      [Galbenia.Web.Script.NeedLogin]
    public   class QueryForm : Page
    {

        public override void Initialize()
        {
            base.Initialize();
            Context["title"] = pageParams["title"];

            Context["usercode"] = pageParams["usercode"];

            Context["fullname"] = pageParams["fullname"];
        }
    }
}
