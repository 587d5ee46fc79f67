/*
 * Sends a signed-in user of a multi-server deployment to the server that hosts their account set.
 * When the IsMultiServer setting is 1 and the session has no MultiServerUser, the frame is pointed
 * at the login page. Otherwise the session user is copied into a LoginUser, and LoginHelper
 * resolves the account set and its server. The page then redirects to that server's
 * MultiServerLogin page with the session user attached as Base64 JSON.
 */
using System;
using System.Linq;
using System.Web;
using System.Configuration;
using Galbenia.Web.Script;
using Newtonsoft.Json;
using D9.BLL;
using D9.Model;
using D9.Model.D9Master;
using D9.Common;

namespace D9.LoginPages
{
    public class MutilServerMainFrame : Page
    {
        public override void Initialize()
        {
            base.Initialize();


             // Base URL of the current request, handed to LoginHelper together with the user.
             string DomonUrl = MyHttpUtils.GetDomonUrl(HttpContext.Current);
            if (Convert.ToInt32(ConfigurationManager.AppSettings["IsMultiServer"].ToString()) == 1)
            {
                
                if (HttpContext.Current.Session["MultiServerUser"] == null)
                {
                    //先登录
                    Context["framesrc"] = "../Login.gspx";
                }
                else
                {
                    LoginUser user = new LoginUser();
                    IHashObject userinfo = (HashObject)HttpContext.Current.Session["MultiServerUser"];
                    user.UserCode = userinfo.GetValue<string>("UserCode", "");
                    user.UserName = userinfo.GetValue<string>("UserName", "");
                    user.ZTCode = userinfo.GetValue<string>("ZTCode", "");
                    user.ZTName = userinfo.GetValue<string>("ZTName", "");
                    user.Password = userinfo.GetValue<string>("Password", "");

                    var login = new LoginHelper(user, DomonUrl);
                    var accinfo = login.GetAccountInfo();
                    //获取账套对应的服务器
                    ServerInfoModel si = login.GetServerInfo(accinfo.ServerID);

                    // The account set's ServerID has no matching server record, so the
                    // TipInfoException message is raised instead of redirecting.
                    if (si == null)
                    {
                        throw new D9.Model.CustomException.TipInfoException("账套关联的服务器不存在！");
                    }


                    // The whole session hash is serialized, not the LoginUser built above, so the
                    // target page receives whatever keys the session holds.
                    string user_json = JsonConvert.SerializeObject(userinfo);
                    string base64 = Utils.EncodeBase64(System.Text.Encoding.UTF8, user_json);

                    if (si.ServerPath.ToLower().Contains("http://") == false
                        && si.ServerPath.ToLower().Contains("https://") == false)
                    {
                        si.ServerPath = "http://" + si.ServerPath;
                    }

                    Redirect(si.ServerPath + "/LoginPages/MultiServerLogin.gspx?userdata=" + base64);
                }

            }


        }

    }
}
