/*
 * Keeps the name of the session variable that holds the user's skin, and reads the skin name from
 * a session.
 */
using System;
using System.Web.SessionState;

namespace Galbenia.Web.Script
{
    internal static class UserSkinInfo
    {
        private static string _sessionVarName;
        public static void Register(string sessionVarName)
        {
            // Register rejects null or empty names. The SessionVarName setter does not.
            if (string.IsNullOrEmpty(sessionVarName)) throw new ArgumentNullException("sessionVarName");
            _sessionVarName = sessionVarName;
        }

        public static string GetSkinName(HttpSessionState session)
        {
            // Returns an empty string when there is no session or the variable is not set.
            // Otherwise it returns the value's ToString().
            if (session != null && session[_sessionVarName] != null)
                return session[_sessionVarName].ToString();
            else
                return "";
        }

        public static string SessionVarName
        {
            get { return _sessionVarName; }
            set
            {
                _sessionVarName = value;
            }
        }
    }
}
