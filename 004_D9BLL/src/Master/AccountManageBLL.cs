using System.Data;
using Galbenia.Web.Script;
using D9.DAL.Master;
using D9.Interface;
using D9.Interface.Model;
using D9.Model;

namespace D9.BLL.Master
{
    public class AccountManageBLL : BaseBLLParent
    {
        private AccountManageDAL adminLoginDAL;

        public AccountManageBLL()
        {
            this.adminLoginDAL = new AccountManageDAL();
        }

        public DataTable GetAccountInfo(string serverKey, string connString, IHashObject Params)
        {
            using (var task = new Galbenia.Task.Task(connString))
            {
                return AccountManageDAL.GetAccountInfo(task, serverKey, Params, MasterSessionManager.GetMasterID);
            }
        }

        public DataTable GetHisAccountInfo(string serverKey, string connString, IHashObject Params)
        {
            using (var task = new Galbenia.Task.Task(connString))
            {
                return AccountManageDAL.GetHisAccountInfo(task, Params, MasterSessionManager.GetMasterName, MasterSessionManager.GetMasterID);
            }
        }

        public IResultData StopAccount(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.StopAccount(db, model);
            }
        }

        public IResultData StartAccount(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.StartAccount(db, model);
            }
        }

        public IResultData DeleteAccount(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.DeleteAccount(db, model);
            }
        }

        public IResultData DeleteHistoryAccount(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.DeleteHistoryAccount(db, model);
            }
        }

        public IResultData setVerificationCode(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.setVerificationCode(db, model);
            }
        }



        /// <summary>
        /// 修改加密锁的有效日期
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData doModifyCloudExDate(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.doModifyCloudExDate(db, model);
            }
        }

        /// <summary>
        /// 修改经销商信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="isasaveall"></param>
        /// <returns></returns>
        public IResultData doModifyDealerInfo(D9.Model.D9AccountModel model, int isasaveall)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.doModifyDealerInfo(db, model,isasaveall);
            }
        }

        /// <summary>
        /// 停用（Deleted 为1）或启用账套
        /// </summary>
        public IResultData Start_StopAccount(D9.Model.D9AccountModel model)
        {
            return model.Deleted == 1 ? StopAccount(model) : StartAccount(model);
        }

        /// <summary>
        /// 切换账套是否允许同一操作员同时登录
        /// </summary>
        public IResultData doOperatConcurrent(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.ToggleAccountFlag(db, model, "AllowConcurrent", "同时登录");
            }
        }

        /// <summary>
        /// 切换账套是否检查在线用户
        /// </summary>
        public IResultData doOperatOnlineUserCheck(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.ToggleAccountFlag(db, model, "OnlineUserCheck", "在线用户检查");
            }
        }

        /// <summary>
        /// 修改到期提醒天数
        /// </summary>
        /// <param name="isMultiServer">配置 IsMultiServer（账套列表在主库，不因服务器而不同）</param>
        public IResultData doModifyExWarnDate(D9.Model.D9AccountModel model, int isMultiServer)
        {
            using (var db = CreateDB())
            {
                return AccountManageDAL.doModifyExWarnDate(db, model);
            }
        }

        /// <summary>
        /// 清除账套系统管理员的密码（账套库在 model.ServerID 的服务器上）
        /// </summary>
        /// <param name="isMultiServer">配置 IsMultiServer，0为单服务器</param>
        public IResultData doClareAdminPWD(D9.Model.D9AccountModel model, int isMultiServer)
        {
            using (var db = CreateDB(ServerConnection.Get(model.ServerID, isMultiServer, string.Empty)))
            {
                return AccountManageDAL.doClareAdminPWD(db, model);
            }
        }
    }
}
