/*
 * Backs the WeChat binding page. Initialize decodes the nickname and openid passed by WXLogin into
 * the page context, and doBindWeChat, exposed as a web method, binds the submitted user through
 * LoginHelper. MyUrlDeCode URL-decodes text and guesses between UTF-8 and GB2312 when no encoding
 * is given.
 */
using System;
using System.Text;
using System.Web.UI;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Model.CustomException;
using D9.Model;
using D9.BLL;
using D9.Common;
using System.Web;

namespace D9.WeChatLogin
{
    public class WeChatBind : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject hash = MyHttpUtils.GetQueryString(Request.Url.Query);
            // Decoded with Encoding.Default to match how WXLogin encoded it; an absent or empty
            // query gives empty strings.
            Context["nickname"] = hash == null || hash.Count == 0 ? "" : HttpUtility.UrlDecode(hash["nickname"].ToString(), Encoding.Default);
            Context["openid"] = hash == null || hash.Count == 0 ? "" : hash["openid"];
        }

        [WebMethod]
        public IResultInfo doBindWeChat(WXBindUser user)
        {
            // The domain is read from the current HttpContext before the lambda runs, then passed
            // to LoginHelper with the user.
            string localDomain = MyHttpUtils.GetDomonUrl(HttpContext.Current);
            return TryResult.Action(() =>
            {
                if (user == null)
                {
                    throw new TipInfoException("无法获取登录相关信息!");
                }
                return new LoginHelper(user, localDomain).doBindWeChatUser(user);
            });
        }

        public static string MyUrlDeCode(string str, Encoding encoding)
        {
            if (encoding == null)
            {
                System.Text.Encoding utf8 = System.Text.Encoding.UTF8;
                // Decodes the uppercased text as UTF-8, re-encodes it and uppercases the result;
                // only when that round trip equals str exactly is UTF-8 chosen. Example: %E4%B8%AD
                // comes back unchanged, so UTF-8 is used. Input that changes on the round trip,
                // such as text with lowercase letters, falls to GB2312.
                string tmpStr = System.Web.HttpUtility.UrlEncode(System.Web.HttpUtility.UrlDecode(str.ToUpper(), utf8), utf8).ToUpper();

                if (str == tmpStr)
                {
                    encoding = System.Text.Encoding.UTF8;
                }
                else
                {
                    encoding = System.Text.Encoding.GetEncoding("gb2312");
                }

            }
            return System.Web.HttpUtility.UrlDecode(str, encoding);
        }
    }
}
