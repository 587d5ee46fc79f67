/*
 * Handles the return from WeChat OAuth. When the query string carries state, it exchanges the code
 * for an access token and openid, fetches the user profile and looks up the ERP account bound to
 * that openid. An unbound user is redirected to WeChatBind.gspx with nickname and openid; a bound
 * one is logged in from the stored account fields and sent to MainFrame.gspx. HttpPost makes both
 * service calls. On an error reply or a failed login, the method returns without redirecting and
 * the page renders as is.
 */
using System.Text;
using Galbenia.Web.Script;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net;
using System.IO;
using D9.BLL;
using D9.Common;
using D9.Model;

namespace D9.WeChatLogin
{
    public class WXLogin : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            var hash = MyHttpUtils.GetQueryString(Request.Url.Query);
            // The page only acts when a state parameter is present; code is taken from the same
            // query.
            if (hash != null && hash.Count > 0 && hash["state"] != null)
            {
                JObject tokenModel = (JObject)JsonConvert.DeserializeObject(HttpPost("https://api.weixin.qq.com/sns/oauth2/access_token" + "?appid=YOUR_APP_ID&secret=YOUR_APP_SECRET&" + "code=" + hash["code"] + "&grant_type=authorization_code", ""));
                if (tokenModel.Count > 0)
                {
                    // An errcode field marks a failed exchange, and the method then returns
                    // without redirecting.
                    if (tokenModel.Count > 0 && tokenModel["errcode"] != null)
                    {
                        return;
                    }
                    string access_token = tokenModel["access_token"].ToString();
                    string openid = tokenModel["openid"].ToString();
                    // The profile request reuses the token and openid from the exchange.
                    JObject userInfo = (JObject)JsonConvert.DeserializeObject(HttpPost("https://api.weixin.qq.com/sns/userinfo?access_token=" + access_token + "&openid=" + openid, ""));
                    WXUserInfo wxUserInfo = new WXUserInfo();
                    if (userInfo.Count > 0)
                    {
                        wxUserInfo.openid = userInfo["openid"].ToString();
                        wxUserInfo.nickname = userInfo["nickname"].ToString();
                        wxUserInfo.city = userInfo["city"].ToString();
                        wxUserInfo.country = userInfo["country"].ToString();
                        wxUserInfo.headimgurl = userInfo["headimgurl"].ToString();
                        wxUserInfo.privilege = userInfo["privilege"].ToString();
                        wxUserInfo.province = userInfo["province"].ToString();
                        wxUserInfo.sex = userInfo["sex"].ToString();
                        // unionid may be absent from the profile, so it falls back to null; the
                        // other fields are read directly.
                        wxUserInfo.unionid = userInfo["unionid"] != null ? userInfo["unionid"].ToString() : null;
                    }
                    // The lookup key is the profile's openid, or the string 0 when the profile
                    // came back empty. A null result means no bound account.
                    IHashObject wxuserHash = new LoginHelper(new LoginUser(), "").doGetWeChatUser(userInfo.Count > 0 ? userInfo["openid"].ToString() : "0");
                    if (wxuserHash == null)
                    {
                        // The nickname is URL-encoded with Encoding.Default, the same encoding
                        // WeChatBind uses to decode it. The openid is encoded with WebUtility.
                        Redirect("WeChatBind.gspx" + "?nickname=" + System.Web.HttpUtility.UrlEncode(wxUserInfo.nickname, Encoding.Default) + "&openid=" + WebUtility.UrlEncode(wxUserInfo.openid));
                        return;
                    }
                    else
                    {
                        // The login user is rebuilt from the stored binding; ErpUserID must parse
                        // as an int, and IsWxLogin is set on it.
                        LoginHelper lh = new LoginHelper(new LoginUser()
                        {
                            UserId = int.Parse(wxuserHash["ErpUserID"].ToString()),
                            UserCode = wxuserHash["ErpUserCode"].ToString(),
                            ZTName = wxuserHash["ErpZTName"].ToString(),
                            ZTCode = wxuserHash["ErpZTCode"].ToString(),
                            DBName = wxuserHash["DbName"].ToString(),
                            IsWxLogin = true
                        },
                       "");
                        // Only result code 0 redirects; any other code leaves the page in place.
                        if (lh.Login().Code == 0)
                        {
                            Redirect("../MainFrame.gspx");
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 向指定url地址通过post形式发送字符串，获得地址返回的值
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="body">post发送信息</param>
        /// <returns></returns>
        public static string HttpPost(string url, string body)
        {
            // The body is sent as UTF-8 JSON with an explicit Content-Length. Both calls here pass
            // an empty body, so the length is 0 and the parameters travel in the URL.
            Encoding encoding = Encoding.UTF8;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = "POST";
            httpWebRequest.Accept = "text/html, application/xhtml+xml, */*";
            httpWebRequest.ContentType = "application/json";
            //避免中文在发送流中被编码，将编码规定为UTF-8转为byte数组
            byte[] btBodys = encoding.GetBytes(body);
            httpWebRequest.ContentLength = btBodys.Length;
            httpWebRequest.GetRequestStream().Write(btBodys, 0, btBodys.Length);
            // GetResponse throws a WebException for an error HTTP status, so such replies never
            // reach the JSON parsing in Initialize.
            HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8))
            {
                // The reply is read as UTF-8 text and returned whole.
                return streamReader.ReadToEnd();
            }
        }
    }
    /// <summary>
    /// Property names match the JSON keys of the token reply, including errcode and errmsg on
    /// failure; all are typed as strings.
    /// </summary>
    public class WXLoginTokenModel{
        public string access_token { get; set; }
        public string expires_in { get; set; }
        public string refresh_token { get; set; }
        public string openid { get; set; }
        public string scope { get; set; }
        public string unionid { get; set; }
        public string errcode { get; set; }
        public string errmsg { get; set; }
    }
}
