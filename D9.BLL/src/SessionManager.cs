using System;
using System.Web;
using D9.Common;
using D9.Model;
using Galbenia.Web.Script;

namespace D9.BLL
{
    /// <summary>
    /// 会话管理
    /// The logged-in user of the account site, held in the ASP.NET session under LoginUserKey,
    /// with its connection string under ConnStringKey (read by the log module) and its account
    /// database (the profile) under ProfileKey.
    /// </summary>
    public class SessionManager
    {
        /// <summary>
        /// 皮肤的会话键
        /// </summary>
        public const string UserSkinKey = "UserSkin";

        /// <summary>
        /// 账套库（profile）的会话键
        /// </summary>
        public const string ProfileKey = "Profile";

        private const string WriteDogLogKey = "WriteDogLog";

        private static string loginUserKey = "LoginUser";
        private static string connStringKey = "ConnectionString";

        /// <summary>
        /// 登录用户的会话键
        /// </summary>
        public static string LoginUserKey
        {
            get { return loginUserKey; }
        }

        /// <summary>
        /// 连接字符串的会话键; a blank value keeps the current key.
        /// </summary>
        public static string ConnStringKey
        {
            get { return connStringKey; }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    connStringKey = value;
                }
            }
        }

        /// <summary>
        /// Takes the session key of the login user from the setting that names it; a blank
        /// setting keeps the current key. Returns the key in force.
        /// </summary>
        public static string GetLoginKey(string sessionVarName)
        {
            if (!string.IsNullOrWhiteSpace(sessionVarName))
            {
                loginUserKey = sessionVarName;
            }
            return loginUserKey;
        }

        /// <summary>
        /// 当前登录用户; null when nobody is logged in in this session.
        /// </summary>
        public static LoginUser GetLoginUser()
        {
            return GetSession<LoginUser>(LoginUserKey);
        }

        /// <summary>
        /// 登录：the user, its connection string and its account database go into the session.
        /// </summary>
        public static void SetLoginUser(LoginUser user)
        {
            SetSessionValue(HttpContext.Current, user);
        }

        /// <summary>
        /// Writes the user, its connection string and its account database into the session of
        /// context; nothing happens without a user or a session.
        /// </summary>
        public static void SetSessionValue(HttpContext context, LoginUser user)
        {
            if (user == null || context == null || context.Session == null)
            {
                return;
            }
            context.Session[LoginUserKey] = user;
            context.Session[ConnStringKey] = user.ConnectionString;
            context.Session[ProfileKey] = user.DBName;
        }

        /// <summary>
        /// Replaces the user object of a logged-in session (e.g. with its limits reloaded); the
        /// connection and the account database stay.
        /// </summary>
        public static void ChangeLoginUser(LoginUser user)
        {
            HttpContext context = HttpContext.Current;
            if (user == null || context == null || context.Session == null || GetLoginUser() == null)
            {
                return;
            }
            context.Session[LoginUserKey] = user;
        }

        /// <summary>
        /// The session value under key as a T, or default(T) when it is missing or of another type.
        /// </summary>
        public static T GetSession<T>(string key)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.Session == null)
            {
                return default(T);
            }
            object value = context.Session[key];
            return value is T ? (T)value : default(T);
        }

        /// <summary>
        /// 账套库名（profile）
        /// </summary>
        public static string GetProfile()
        {
            string profile = GetSession<string>(ProfileKey);
            return string.IsNullOrEmpty(profile) ? DBName : profile;
        }

        /// <summary>
        /// 当前账套的连接字符串
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                string connectionString = GetSession<string>(ConnStringKey);
                if (!string.IsNullOrEmpty(connectionString))
                {
                    return connectionString;
                }
                LoginUser user = GetLoginUser();
                return user == null ? null : user.ConnectionString;
            }
        }

        public static int UserID
        {
            get
            {
                LoginUser user = GetLoginUser();
                return user == null ? 0 : user.UserId;
            }
        }

        public static string UserName
        {
            get
            {
                LoginUser user = GetLoginUser();
                return user == null ? null : user.UserName;
            }
        }

        public static string DBName
        {
            get
            {
                LoginUser user = GetLoginUser();
                return user == null ? null : user.DBName;
            }
        }

        public static string ZTName
        {
            get
            {
                LoginUser user = GetLoginUser();
                return user == null ? null : user.ZTName;
            }
        }

        public static string ZTCode
        {
            get
            {
                LoginUser user = GetLoginUser();
                return user == null ? null : user.ZTCode;
            }
        }

        /// <summary>
        /// The built-in administrator, operator 1, sees every menu and limit.
        /// </summary>
        public static bool IsAdmin
        {
            get { return UserID == 1; }
        }

        /// <summary>
        /// 是否写加密狗日志 (the "writedoglog" value read at login)
        /// </summary>
        public static string WriteDogLog
        {
            get { return GetSession<string>(WriteDogLogKey); }
            set
            {
                HttpContext context = HttpContext.Current;
                if (context != null && context.Session != null)
                {
                    context.Session[WriteDogLogKey] = value;
                }
            }
        }

        /// <summary>
        /// 是否允许同一操作员同时登录 (D9AccountList.AllowConcurrent of the session's account)
        /// </summary>
        public static bool AllowConcurrent
        {
            get { return GetAccountFlag("AllowConcurrent"); }
        }

        /// <summary>
        /// 是否检查在线用户 (D9AccountList.OnlineUserCheck of the session's account)
        /// </summary>
        public static bool OnlineUserCheck
        {
            get { return GetAccountFlag("OnlineUserCheck"); }
        }

        /// <summary>
        /// A flag column of the account list row of the session's database; false without a
        /// logged-in account or a row.
        /// </summary>
        private static bool GetAccountFlag(string column)
        {
            string dbName = DBName;
            if (string.IsNullOrEmpty(dbName))
            {
                return false;
            }
            using (DbHelper db = new DbHelper(LoadDataAccess.D9MasterConnectionString))
            {
                db.AddParameter("@DbName", dbName);
                IHashObject row = db.SelectFirstRow("select top 1 isnull(" + column + ",0) as flag from D9Master.dbo.D9AccountList where DbName=@DbName");
                if (row == null || row.Count == 0)
                {
                    return false;
                }
                return Convert.ToBoolean(row["flag"]);
            }
        }
    }
}
