/*
 * Authenticates the master console's system administrator and changes that administrator's
 * password. AdminLogin hashes the password with StringHelper.MD5Encoding and rejects a stopped
 * user before checking the password. It then records the login and fills two sessions:
 * MasterSessionManager for the console, and SessionManager as a login to d9master.
 * UpdateMasterUser checks the old hash the same way, writes the new one and refreshes the
 * session's password flag.
 */
using Galbenia.Web.Script;
using D9.Interface;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
using D9.DAL;
using D9.Model.D9Master;
using D9.Common;
using D9.DAL.Master;
using D9.BLL;

namespace D9.BLL.Master
{
    public class AdminLoginBLL : BaseBLLParent
    {
        private AdminLoginDAL adminLoginDAL;

        public AdminLoginBLL()
        {
            this.adminLoginDAL = new AdminLoginDAL();
        }

        /// <summary>
        /// 系统管理员登陆
        /// </summary>
        /// <param name="admin">登录信息</param>
        /// <returns></returns>
        public IResultData AdminLogin(AdminLoginModel admin)
        {
            // The result object comes from StructureMap's ObjectFactory rather than being
            // constructed here.
            IResultData result = ObjectFactory.GetInstance<IResultData>();

            string md5Pwd = StringHelper.MD5Encoding(admin.PassWord);
            using (var db = CreateDB())
            {
                // A stopped administrator is rejected with its own message before the password is
                // checked.
                if (adminLoginDAL.CheckUserState(db, admin.UserName))
                {
                    result.ErrorCode = -1;
                    result.Msg = "系统管理员已停用";
                    return result;
                }

                // A null DAL result is replaced by a new model, so the ID check below covers both
                // "no match" and a non-positive ID.
                var adminmodel = adminLoginDAL.AdminLogin(db, admin.UserName, md5Pwd) ?? new AdminLoginModel();
                if (adminmodel.ID <= 0)
                {
                    result.ErrorCode = -1;
                    result.Msg = "系统管理员用户名密码错误";
                    return result;
                }

                // The login is recorded only after the password has matched.
                adminLoginDAL.UpdateMasterLoginCount(db, admin.UserName, admin.ServerKey);

                // Copies these request values onto the stored model. SetLoginUser must run before
                // SetMasterChangePwd, because the latter reads the user back from the session and
                // does nothing unless a user with ID above 0 is stored.
                adminmodel.AppID = admin.AppID;
                adminmodel.ServerKey = admin.ServerKey;
                adminmodel.isRegistry = admin.isRegistry;
                MasterSessionManager.SetLoginUser(adminmodel);
                MasterSessionManager.SetMasterChangePwd(md5Pwd);
                MasterSessionManager.SetIsRegistry(adminmodel.isRegistry);

                // Also signs the administrator into the general SessionManager, pointing it at
                // d9master with this connection's string and the admin ID as user.
                LoginUser loginUser = new LoginUser();
                loginUser.ZTName = "";
                loginUser.DBName = "d9master";
                loginUser.UserId = adminmodel.ID;
                loginUser.ConnectionString = db.ConnectionString;
                loginUser.DogNumber = "";
                // The writedoglog setting falls back to "1" when its subvalue is absent.
                SessionManager.WriteDogLog = GetZTInfo.GetSysInfo("D9Master", "writedoglog").GetValue<string>("subvalue", "1");
                SessionManager.SetLoginUser(loginUser);
                result.ErrorCode = 0;
            }

            return result;
        }

        /// <summary>
        /// 修改系统管理员密码
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="pwd"></param>
        /// <param name="newPwd"></param>
        /// <param name="serverKey"></param>
        /// <returns></returns>
        public IResultData UpdateMasterUser(string userName, string pwd, string newPwd, string serverKey)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();

            using (var db = CreateDB())
            {
                // The old password must match first, and the boolean from the DAL update is a
                // second check. Both failures return the same message.
                var model = adminLoginDAL.AdminLogin(db, userName, StringHelper.MD5Encoding(pwd)) ?? new AdminLoginModel();
                if (model.ID <= 0)
                {
                    result.ErrorCode = -1;
                    result.Msg = "输入的系统管理员原密码不匹配";
                    return result;
                }
                if (!adminLoginDAL.UpdateMasterUser(db, userName, StringHelper.MD5Encoding(newPwd), serverKey))
                {
                    result.ErrorCode = -1;
                    result.Msg = "输入的系统管理员原密码不匹配";
                    return result;
                }
                result.ErrorCode = 0;
                // Recomputes the session flag from the new hash so that GetMasterChangePwd
                // reflects the changed password.
                MasterSessionManager.SetMasterChangePwd(StringHelper.MD5Encoding(newPwd));
                return result;
            }
        }


        /// <summary>
        /// 根据URL获取ServerInfo
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public ServersRegist GetServerInfoByURL(string url)
        {
            using (var db = CreateDB())
            {
                return adminLoginDAL.GetServerInfoByURL(db, url);
            }
        }


        public AdminLoginModel GetAdmin()
        {
            using (var db = CreateDB())
            {
                return adminLoginDAL.GetAdmin(db);
            }
        }
    }
}
