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

            // QQUrl is attribute-encoded before it goes into the script src. Only a QQ address
            // (qq.com or below it) is loaded; a missing parameter or any other address gives an
            // empty src.
            string qqUrl = Convert.ToString(pageParams["QQUrl"]);
            Uri uri;
            if (!Uri.TryCreate(qqUrl, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                || !(uri.Host == "qq.com" || uri.Host.EndsWith(".qq.com")))
            {
                qqUrl = "";
            }
            Context["html"] = string.Format("<script charset=\"utf-8\" type=\"text/javascript\" src=\"{0}\"></script>", HttpUtility.HtmlAttributeEncode(qqUrl));   
        }
    }
}
