using System;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Common;

namespace D9
{
    public class QQChart : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // QQUrl is attribute-encoded before it goes into the script src; a missing parameter
            // gives an empty src.
            Context["html"] = string.Format("<script charset=\"utf-8\" type=\"text/javascript\" src=\"{0}\"></script>", HttpUtility.HtmlAttributeEncode(Convert.ToString(pageParams["QQUrl"])));   
        }
    }
}
