/*
 * Keeps an activation model in the ASP.NET session under one fixed key. SetData stores it, GetData
 * reads it back, IsExpired judges its expiry date and Clear removes it. Without an HTTP context
 * each member does nothing or reports missing or expired. The two reads swallow exceptions and
 * answer null or expired.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using D9.Model;
using D9.DogHelper;

namespace D9.BLL
{
    public class D9AccountActiveManager
    {
        private const string Key = "D9AccountActive";

        internal static void SetData(D9AccountActiveModel activeModel)
        {
            // A model without a Guid is never stored, so any earlier session value stays.
            if (null == activeModel || string.IsNullOrWhiteSpace(activeModel.Guid)) return;

            if (null == HttpContext.Current) return;
            HttpContext.Current.Session[Key] = activeModel;
        }

        internal static D9AccountActiveModel GetData()
        {
            try
            {
                if (null == HttpContext.Current) return null;
                #region 权限验证
                object session = HttpContext.Current.Session[Key];
                if (null == session) return null;
                if (!(session is D9AccountActiveModel)) return null;
                return session as D9AccountActiveModel;
                #endregion
            }
            catch { return null; }
        }

        /// <summary>
        /// 本次会话中是否过期
        /// </summary>
        internal static bool IsExpired
        {
            get
            {
                try
                {
                    if (null == HttpContext.Current) return true;
                    HttpSessionState session = HttpContext.Current.Session;
                    if (session == null) return true;

                    #region 权限验证
                    if (session[Key] == null) return true;//无数据
                    D9AccountActiveModel st = session[Key] as D9AccountActiveModel;
                    if (null == st || string.IsNullOrWhiteSpace(st.Guid)) return true;//无数据
                    // TimeSpan.Days truncates toward zero, so an entry counts as expired only
                    // after a full day has passed. An ExpirTime one hour ago gives Days 0, which
                    // is not expired. One 25 hours ago gives -1, which is expired.
                    return (st.ExpirTime - DateTime.Now).Days < 0;//是否在有效日期内
                    #endregion
                }
                catch { return true; }//检测异常，当作过期
            }
        }


        /// <summary>
        /// 清除会话中的激活信息
        /// </summary>
        internal static void Clear()
        {
            if (null == HttpContext.Current) return;

            HttpContext.Current.Session[Key] = null;
            HttpContext.Current.Session.Remove(Key);
        }
    }
}
