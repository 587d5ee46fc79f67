/*
 * Account (账套) creation, editing and upgrade for the master console. Every method opens the
 * default CreateDB connection and delegates to one static CreateAccountDAL method. DataExists
 * checks a database name, ExistAccount checks an account name and code, and GetSerialNumber yields
 * a number; these let callers validate and number an account before CreateAccount runs.
 */
using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.DAL.Master;
using D9.Model;
using D9.Interface;

namespace D9.BLL.Master
{
    public class CreateAccountBLL : BaseBLLParent
    {
        private CreateAccountDAL createaccountDAL;

        public CreateAccountBLL()
        {
            this.createaccountDAL = new CreateAccountDAL();
        }

        public bool DataExists(string dbname)
        {
            bool exists = false;
            using (var db = CreateDB())
            {
                exists = CreateAccountDAL.DataExists(db, dbname);
            }
            return exists;
        }

        public bool ExistAccount(string ztname, string ztcode)
        {
            bool exists = false;
            using (var db = CreateDB())
            {
                exists = CreateAccountDAL.ExistAccount(db, ztname, ztcode);
            }
            return exists;
        }

        /// <summary>
        /// 获取下一个流水号
        /// </summary>
        /// <param name="serialName">流水号名称</param>
        /// <returns></returns>
        public int GetSerialNumber(string serialName)
        {
            using (var db = CreateDB())
            {
                return CreateAccountDAL.GetSerialNumber(db, serialName);
            }
        }

        /// <summary>
        /// 创建账套
        /// </summary>
        /// <param name="cmodel"></param>
        /// <returns></returns>
        public IResultData CreateAccount(D9.Model.D9AccountModel cmodel, string DBPath, string bakPath)
        {
            using (var db = CreateDB())
            {
                IResultData model = new ResultData();
                // DBPath and bakPath pass through untouched. The creator's ID is read from
                // MasterSessionManager at call time.
                return CreateAccountDAL.CreateAccount(db, cmodel, DBPath, bakPath, MasterSessionManager.GetMasterID);
            }
        }

        /// <summary>
        /// 修改客户信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData EditAccount(D9.Model.D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                IResultData result = new ResultData();
                return CreateAccountDAL.EditAccount(db, model);
            }
        }

        /// <summary>
        /// 账套升级到目标服务器和版本
        /// </summary>
        /// <param name="isMultiServer">配置 IsMultiServer，0为单服务器</param>
        public IResultData AccountUpgrade(int serverID, int upgradeServerID, string upgradeVersion, string dbName, int isMultiServer)
        {
            using (var db = CreateDB())
            {
                // Runs on the default connection. The DAL receives both server IDs, the target
                // version, the database name and the isMultiServer configuration value.
                return CreateAccountDAL.AccountUpgrade(db, serverID, upgradeServerID, upgradeVersion, dbName, isMultiServer);
            }
        }
    }
}
