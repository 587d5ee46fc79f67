/*
 * Holds the replaceable online-user tracker, which starts as an in-memory one counting sessions.
 * That default maps each session id to its last activity time. Login adds or refreshes an entry
 * and raises the peak count, UpdateActiveTime refreshes only known sessions, ClearTimeOut drops
 * idle ones, and Init resets everything; each access locks the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Web.SessionState;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// 在线用户：默认记在本进程内（按 Session），产品可以换成自己的 IOnlineUserManager。
    /// </summary>
    public static class OnlineUserManager
    {
        /// <summary>
        /// The in-memory default exists from type initialization, so the property is never null.
        /// </summary>
        private static IOnlineUserManager customOnlineUserManager = new MemoryOnlineUserManager();

        public static IOnlineUserManager CustomOnlineUserManager
        {
            get { return customOnlineUserManager; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                customOnlineUserManager = value;
            }
        }

        /// <summary>
        /// 本进程内的在线用户表：登录时加入，注销或超时后移除；MaxOnlineUser 为出现过的最多人数。
        /// 只按 Session 计数，不保存用户与地址。
        /// </summary>
        private sealed class MemoryOnlineUserManager : IOnlineUserManager
        {
            /// <summary>
            /// Session id to the time of its last request.
            /// </summary>
            private readonly Dictionary<string, DateTime> users = new Dictionary<string, DateTime>();
            /// <summary>
            /// The peak only grows; Logout and ClearTimeOut leave it alone, and only Init sets it
            /// back to 0.
            /// </summary>
            private int maxOnlineUser;

            public int OnlineUser
            {
                get { lock (users) return users.Count; }
            }

            public int MaxOnlineUser
            {
                get { lock (users) return maxOnlineUser; }
            }

            public void Init()
            {
                lock (users)
                {
                    users.Clear();
                    maxOnlineUser = 0;
                }
            }

            public void Login(HttpSessionState session, ulong profileId, ulong userId, string ipAddress)
            {
                lock (users)
                {
                    // The indexer overwrites, so a second login from the same session does not
                    // raise the count. The profile, user and address arguments are not stored.
                    users[session.SessionID] = DateTime.Now;
                    maxOnlineUser = Math.Max(maxOnlineUser, users.Count);
                }
            }

            public void Logout(HttpSessionState session)
            {
                lock (users)
                    users.Remove(session.SessionID);
            }

            public void UpdateActiveTime(string sessionId)
            {
                lock (users)
                {
                    // An unknown session is ignored, so activity alone never adds a user.
                    if (users.ContainsKey(sessionId))
                        users[sessionId] = DateTime.Now;
                }
            }

            /// <summary>
            /// Removes users idle for more than time seconds.
            /// </summary>
            public void ClearTimeOut(int time)
            {
                // With time=1200 at 10:00:00 the limit is 09:40:00, so a session last active at
                // 09:39:59 is removed. A negative time moves the limit into the future.
                DateTime limit = DateTime.Now.AddSeconds(-time);
                lock (users)
                {
                    // Keys are collected first because removing from a Dictionary while
                    // enumerating it throws InvalidOperationException.
                    List<string> expired = new List<string>();
                    foreach (KeyValuePair<string, DateTime> pair in users)
                    {
                        if (pair.Value < limit)
                            expired.Add(pair.Key);
                    }
                    foreach (string sessionId in expired)
                        users.Remove(sessionId);
                }
            }
        }
    }
}
