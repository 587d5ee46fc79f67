/*
 * Answers permission questions for the logged-in session user. GetLimitData loads the user's role
 * and permission rows into the session user once per database and user ID, then reads them back
 * from the session. Loaded keys are remembered in a static, lock-guarded list, and
 * ClearOperatorUser empties that list so the next call reloads. User ID 1 never loads rows: the
 * single-ID check grants it, GetCfgLimit returns 0, and jurID queries mark every requested ID
 * true.
 */
using Galbenia.Web.Script;

using D9.DAL.Login;
using D9.Model;
using System.Collections.Generic;
using System.Linq;
using D9.ApiUtils.Utils;

namespace D9.BLL.Login
{
    public class OperatorLimit
    {
        /// <summary>
        /// GetLimit uses the enum member's name as the column it reads from each permission row.
        /// </summary>
        public enum LimitKey
        {
            MenuID,
            jurID,
            JurTypeID
        }

        /// <summary>
        /// Holds keys of the form DBName_UserId. The list is shared by all requests, so once a key
        /// is present that user's rows are not queried again, even from another session, until
        /// ClearOperatorUser runs.
        /// </summary>
        static IList<string> operatorGet;
        static object lockobj;
        static OperatorLimit()
        {
            lockobj = new object();
            ClearOperatorUser();
        }

        public static void ClearOperatorUser()
        {
            lock (lockobj)
            {
                operatorGet = new List<string>();
            }
        }

        /// <summary>
        /// Example with key MenuID and Limits {10}: a row with MenuID 10 and jurID 55 adds "55" =
        /// true, and rows for other menus are skipped. When Limits is empty, every row's jurID is
        /// added.
        /// </summary>
        public static IHashObject GetLimit(LimitKey key, params int[] Limits)
        {
            IHashObject limits = new HashObject();
            LoginUser user = SessionManager.GetLoginUser();
            IHashObjectList hols = GetLimitData(user);
            // For jurID queries, each requested ID starts as false (true for UserId 1), so absent
            // permissions appear explicitly; other key kinds return only the matching jurIDs.
            if (Limits != null && Limits.Length > 0 && key == LimitKey.jurID)
            {
                for (int i = 0; i < Limits.Length; i++)
                {
                    limits[Limits[i].ToString()] = user.UserId == 1;
                }
            }
            for (int i = 0; i < hols.Count; i++)
            {
                int hv = hols[i].GetValue<int>(System.Enum.GetName(typeof(LimitKey), key));
                int jurid = hols[i].GetValue<int>("jurID");
                if (Limits == null || Limits.Length == 0)
                {
                    limits[jurid.ToString()] = true;
                }
                else
                {
                    if (System.Array.IndexOf<int>(Limits, hv) >= 0)
                    {
                        limits[jurid.ToString()] = true;
                    }
                }
            }
            return limits;
        }

        /// <summary>
        /// Grants the permission when a row whose jurID equals limitID exists and that row is not
        /// empty.
        /// </summary>
        public static bool GetLimit(int limitID)
        {
            LoginUser loginUser = SessionManager.GetLoginUser();
            if (loginUser.UserId == 1)
            {
                return true;
            }
            IHashObjectList limit = GetLimitData(loginUser);

            IHashObject hol = limit.Find("jurID",limitID);
            if (hol == null)
            {
                return false;
            }
            return hol.Count > 0;
        }


        /// <summary>
        /// Returns 0 for user 1 without querying. Otherwise it returns the DAL's value for this
        /// user and menu.
        /// </summary>
        public static int GetCfgLimit(int MenuID)
        {
            LoginUser loginUser = SessionManager.GetLoginUser();

            if (loginUser.UserId == 1)
            {
                return 0;
            }
            using (Galbenia.Task.Task task = new Galbenia.Task.Task(loginUser.ConnectionString))
            {
                LoginDAL LoginDAL = new LoginDAL(task);
                return LoginDAL.GetSearchCfgLimit(loginUser.UserId, MenuID);
            }
        }

        private static IHashObjectList GetLimitData(LoginUser user)
        {
            // User 1 gets an empty list, so the keyed GetLimit returns only the requested jurIDs,
            // granted, for that user.
            if (user.UserId == 1) return new HashObjectList();
            OperatorLimit limit = new OperatorLimit();
            limit.LimitData(user);
            // The list is read from the session user rather than the argument, after LimitData has
            // stored the loaded user through ChangeLoginUser.
            IHashObjectList limits = SessionManager.GetLoginUser().Limit;
            if (limits == null)
            {
                limits = new HashObjectList();
            }
            return limits;
        }

        private void LimitData(LoginUser user)
        {
            // Any exception here is swallowed, so the caller falls back to whatever Limit the
            // session user already holds.
            try
            {
                if (user == null) return;
                if (string.IsNullOrWhiteSpace(user.DBName) || user.UserId <= 0)
                {
                    return;
                }
                // Example: database ACC and user 7 give the key "ACC_7".
                string key = string.Format("{0}_{1}", user.DBName, user.UserId);
                if (!operatorGet.Contains(key))
                {
                    lock (lockobj)
                    {
                        // The key is checked again inside the lock so two requests cannot add it
                        // twice. Both requests may still go on to load the rows.
                        if (!operatorGet.Contains(key))
                        {
                            operatorGet.Add(key);
                        }
                    }

                    try
                    {
                        ApiLogs.Debug("LimitData:" + user.UserId);
                        SessionManager.ChangeLoginUser(GetOperRoleLimit(user));
                    }
                    catch
                    { 
                        ApiLogs.Debug("LimitData:失败之后，需要将添加的键值移除" + user.UserId);
                        // Removing the key after a failed load lets a later call try again.
                        operatorGet.Remove(key);
                    }
                }

            }
            catch
            {
            }
        }

        private LoginUser GetOperRoleLimit(LoginUser user)
        {
            if (user.UserId <= 0) return user;

            using (Galbenia.Task.Task task = new Galbenia.Task.Task(user.ConnectionString))
            {
                ApiLogs.Debug("GetOperRoleLimit:" + user.HasExt);
                LoginDAL LoginDAL = new LoginDAL(task);
                user.Role = LoginDAL.GetOperRole(user.UserId);

                // Users with HasExt load their permissions through the extended query, and the
                // role is loaded in either case.
                if (user.HasExt)
                {
                    user.Limit = LoginDAL.GetOperLimitWithExt(user.UserId);
                }
                else
                {
                    user.Limit = LoginDAL.GetOperLimit(user.UserId);
                }
                ApiLogs.Debug("GetOperRoleLimit end:" + user.Limit.Count);
                return user;
            }
        }


    }
}
