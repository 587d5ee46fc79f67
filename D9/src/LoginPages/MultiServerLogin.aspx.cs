/*
 * Receives the handoff from the main frame. It decodes the userdata query value from Base64 JSON
 * into a LoginUser and logs in through LoginHelper on this server. A non-negative result code
 * leads on to MainFrame.
 */
using System.Text;
using Galbenia.Web.Script;
using System.Web;
using D9.Common;
using Newtonsoft.Json;
using D9.Model;
using D9.BLL;

namespace D9.LoginPages
{
    public class MultiServerLogin : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            IHashObject ret = MyHttpUtils.GetQueryString(Request.Url.Query);
            // A request with no query values skips the login and renders the page as it is.
            if (ret.Count > 0)
            {
                string userdata = ret.GetValue<string>("userdata", "");

                LoginUser user = JsonConvert.DeserializeObject<LoginUser>(Utils.DecodeBase64(System.Text.Encoding.UTF8, userdata));

                string DomonUrl = MyHttpUtils.GetDomonUrl(HttpContext.Current);
                LoginHelper login = new LoginHelper(user, DomonUrl);
                var errorInfo = login.Login();
                if (errorInfo.Code >= 0)
                {
                    Redirect("../MainFrame.gspx");
                }
            }
        }

        
    }
}
