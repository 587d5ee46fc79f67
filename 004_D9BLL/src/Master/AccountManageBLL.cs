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
    }
}
