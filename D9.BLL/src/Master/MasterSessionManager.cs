/*
 * Keeps the master console's login state in the ASP.NET session. The administrator model is stored
 * under "master", a password flag under "ChangePwd" and a registration flag under "isRegistry".
 * Readers go through GetLoginUser, which returns a fresh AdminLoginModel when there is no HTTP
 * context or no stored user. Writers touch HttpContext.Current directly, and SetLoginUser has to
 * precede SetMasterChangePwd because the latter reads the stored user back. ClearMaster drops the
 * two login entries, while LoginOut also clears and abandons the whole session.
 */
using System;
using System.Collections.Generic;
using System.Web;

using D9.Model.D9Master;

namespace D9.BLL.Master
{
    public class MasterSessionManager
    {
        /// <summary>
        /// Serves both as the session key and as the user name compared in SetMasterChangePwd.
        /// </summary>
        public const string Key = "master";

        public const string IsChangePwd = "ChangePwd";

        internal static void SetLoginUser(AdminLoginModel adminLoginModel)
        {
            // Only a model with ID above 0 is stored, so a failed login leaves any earlier session
            // user in place.
            if (adminLoginModel.ID > 0)
            {
                HttpContext.Current.Session[Key] = adminLoginModel;
            }
        }

        static AdminLoginModel GetLoginUser()
        {
            AdminLoginModel defaultAdminLoginModel = new AdminLoginModel();
            if (HttpContext.Current == null) return defaultAdminLoginModel;
            if (HttpContext.Current.Session[Key] == null) return defaultAdminLoginModel;
            return HttpContext.Current.Session[Key] as AdminLoginModel;
        }

        /// <summary>
        /// Unlike the other members, this is an instance method. It returns true only when a stored
        /// model has an ID above 0.
        /// </summary>
        public bool CheckMasterLogin()
        {
            if (HttpContext.Current == null) return false;
            if (HttpContext.Current.Session[Key] == null) return false;
            return (HttpContext.Current.Session[Key] as AdminLoginModel).ID > 0;
        }

        /// <summary>
        /// 登录管理员所有信息
        /// </summary>
        public static AdminLoginModel GetMasterUser
        {
            get
            {
                return GetLoginUser();
            }
        }

        public static int GetMasterID
        {
            get {
                return GetLoginUser().ID;
            }
        }

        public static string GetMasterName
        {
            get
            {
                return GetLoginUser().UserName;
            }
        }

        public static string GetCompanyName
        {
            get
            {
                return GetLoginUser().CompanyName;
            }
        }

        public static string GetMasterServerKey
        {
            get
            {
                return GetLoginUser().ServerKey;
            }
        }

        public static string GetMasterAPPID
        {
            get
            {
                return GetLoginUser().AppID;
            }
        }

        /// <summary>
        /// 登录的是总部管理员（不属于经销商，DealerID 为 0；经销商的管理员只管理自己的数据）
        /// </summary>
        public static bool IsMaster
        {
            get
            {
                AdminLoginModel user = GetLoginUser();
                // For example, a user with ID 5 and DealerID 0 is a head-office master. The same
                // user with DealerID 3 is a dealer's administrator and gets false.
                return user != null && user.ID > 0 && user.DealerID == 0;
            }
        }

        public static int GetDealerID
        {
            get
            {
                return GetLoginUser().DealerID;
            }
        }

        /// <summary>
        /// 编码规则字段
        /// </summary>
        public static string GetUserCode
        {
            get
            {
                return GetLoginUser().UserCode;
            }
        }

        /// <summary>
        /// 设置是否修改过密码
        /// </summary>
        /// <param name="md5Pwd"></param>
        public static void SetMasterChangePwd(string md5Pwd)
        {
            var user = GetLoginUser();
            if (user == null) return;
            if (user.ID <= 0) return;
            // The stored flag is true only for the user named by Key together with a password hash
            // equal to this fixed MD5 digest. GetMasterChangePwd reports that flag.
            bool flag = user.UserName.Equals(Key) && md5Pwd.Equals("e10adc3949ba59abbe56e057f20f883e");
            HttpContext.Current.Session[IsChangePwd] = flag;
        }

        /// <summary>
        /// 是否注册了D9系统管理中心该服务器
        /// </summary>
        /// <param name="isregistry"></param>
        public static void SetIsRegistry(bool isregistry)
        {
            HttpContext.Current.Session["isRegistry"] = isregistry;
        }

        /// <summary>
        /// 判断是否是默认密码
        /// </summary>
        /// <returns></returns>
        public static bool GetMasterChangePwd()
        {
            if (HttpContext.Current == null) return false;
            if (HttpContext.Current.Session[IsChangePwd] == null) return false;
            return Convert.ToBoolean(HttpContext.Current.Session[IsChangePwd]);
        }


        public static bool GetIsRegistry()
        {
            if (HttpContext.Current == null) return false;
            if (HttpContext.Current.Session["isRegistry"] == null) return false;
            return Convert.ToBoolean(HttpContext.Current.Session["isRegistry"]);
        }


        public static void ClearMaster()
        {
            if (HttpContext.Current == null) return;
            // Both entries are nulled and then removed, while the isRegistry entry is left as it
            // is.
            HttpContext.Current.Session[Key] = null;
            HttpContext.Current.Session[IsChangePwd] = null;
            HttpContext.Current.Session.Remove(Key);
            HttpContext.Current.Session.Remove(IsChangePwd);
        }

        /// <summary>
        /// 退出系统
        /// </summary>
        public static void LoginOut()
        {
            ClearMaster();
            HttpContext.Current.Session.Clear();
            HttpContext.Current.Session.Abandon();
        }
    }
}
