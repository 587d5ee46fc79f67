/*
 * Keeps login settings in static fields shared by every request and decides for each request
 * whether its session counts as logged in. Register must run before a login-required check. The
 * session key is looked up first, then an optional alternate-login hook may create the login, and
 * then an optional business check may override the result and supply the error text.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// CheckHasLogin reads only IsLogin and ErrorInfo from this result.
    /// </summary>
    public class BusinessLoginInfo
    {
        public bool IsLogin;
        public string ErrorInfo;
        public string ResponseRedirect;
    }

    internal static class LoginPageInfo
    {
        public static void Register(string loginPageUrl, string sessionVarName)
        {
            if (String.IsNullOrEmpty(loginPageUrl))
                throw new ArgumentNullException("loginPageUrl");
            if (String.IsNullOrEmpty(sessionVarName))
                throw new ArgumentNullException("sessionVarName");
            _loginPageUrl = loginPageUrl;
            _sessionVarName = sessionVarName;
        }

        public static void Register(string loginPageUrl, string sessionVarName, IAlternateLogin alternateLogin)
        {
            Register(loginPageUrl, sessionVarName);
            _alternateLogin = alternateLogin;
        }

        /// <summary>
        /// Each overload calls the shorter one first, so validation happens before any hook is
        /// stored, and passing null replaces an earlier hook.
        /// </summary>
        public static void Register(string loginPageUrl, string sessionVarName, IAlternateLogin alternateLogin,IBusinessLogin businessLogin)
        {
            Register(loginPageUrl, sessionVarName, alternateLogin);
            _businessLogin = businessLogin;
        }

        internal static bool CheckHasLogin(HttpContext context, bool needLogin,out string responseError)
        {
            HttpSessionState session = context.Session;

            if (needLogin)
            {
                if (session == null)
                {
                    throw new InvalidOperationException("找不到 Session");
                }
                if (!IsRegistered)
                {
                    throw new InvalidOperationException("使用[NeedLogin]要求通过Global.asax.cs调用Page.RegisterLoginPage");
                }

                bool hasLogin = GetHasLogin(session);
                // If the session lacks the key, the alternate hook gets one chance to log the user
                // in, and then the session is read again.
                if (!hasLogin && _alternateLogin != null)
                {
                    _alternateLogin.CheckAlternateLogin(context);
                    hasLogin = GetHasLogin(session);
                }

                string _responseError = null;
                // The business check runs only when the user is already logged in. A null result
                // keeps the session answer; otherwise its IsLogin replaces the result and its
                // ErrorInfo becomes the out error.
                if (hasLogin && _businessLogin != null)
                {
                    var loginInfo = _businessLogin.GetLoginInfo(context);
                    if (loginInfo != null)
                    {
                        _responseError = loginInfo.ErrorInfo;
                        hasLogin = loginInfo.IsLogin;
                    }
                }

                responseError = _responseError;
                return hasLogin;
            }
            else
            {
                //在没有使用Script登陆的情况下.能获取Session的话,检测一下替代登录
                if (session != null)
                {
                    // Without a login requirement the request always passes. A registered hook
                    // still runs for sessions that lack the key, at most once per request.
                    if (_alternateLogin != null && IsRegistered && !GetHasLogin(session) && !GetHasCheckAlternateLogin(context))
                    {
                        _alternateLogin.CheckAlternateLogin(context);
                    }
                }
                responseError = null;
                return true;
            }
        }

        /// <summary>
        /// The first call in a request sets the flag and returns false, and later calls return
        /// true.
        /// </summary>
        private static bool GetHasCheckAlternateLogin(HttpContext context)
        {
            if (context.Items.Contains("__HasCheckAlternateLogin"))
            {
                return true;
            }
            context.Items["__HasCheckAlternateLogin"] = true;
            return false;
        }

        /// <summary>
        /// Returns false while no session key has been set.
        /// </summary>
        internal static bool InternalGetHasLogin(HttpSessionState session)
        {
            return _sessionVarName != null && GetHasLogin(session);
        }

        private static bool GetHasLogin(HttpSessionState session)
        {
            return session != null && session[_sessionVarName] != null;
        }

        private static bool IsRegistered
        {
            get
            {
                return _loginPageUrl != null && _sessionVarName != null;
            }
        }

        public static string LoginPageUrl
        {
            get { return LoginPageInfo._loginPageUrl; }
        }

        internal static string SessionVarName
        {
            get { return LoginPageInfo._sessionVarName; }
            set { _sessionVarName = value; }
        }

        private static string _loginPageUrl;
        private static string _sessionVarName;
        private static IAlternateLogin _alternateLogin;
        private static IBusinessLogin _businessLogin;
    }
}
