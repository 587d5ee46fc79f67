/*
 * Before an Ajax call, writes the logged-in user's connection string and account database into the
 * session again, then always lets the call continue.
 */
using System.Web;
using Galbenia.Web.Script;
using D9.Model;

namespace D9.BLL
{
    /// <summary>
    /// 判断Ajax登录
    /// </summary>
    public class LoginBeforeCheck : IAlternateLogin
    {
        /// <summary>
        /// 判断Ajax登录
        /// </summary>
        /// <returns>true:继续，false终止</returns>
        public bool CheckAlternateLogin(HttpContext context)
        {
            SessionManager.SetSessionValue(context, SessionManager.GetLoginUser());
            return true;
        }
    }
}
