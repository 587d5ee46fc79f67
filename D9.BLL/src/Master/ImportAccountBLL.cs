/*
 * Imports existing databases as accounts (账套) of the D9 data center and syncs their configuration.
 * Callers list databases and servers, then check that a database is not already an account
 * (ExistsZTInfo) and that its version matches (CheckVersionNo). They then read its account info
 * and call ImportAccount, which records the session administrator's ID. Overloads that take
 * serverid run the same DAL calls on a registered server through CreateServerDB, where 0 or less
 * means the default connection. UpdateOtherConfig and SynAccountInfo instead use a connection
 * string the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using D9.DAL.Master;
using D9.DAL;
using D9.Interface.Model;
using D9.Common;
using D9.Model;
using D9.Model.SysSet;
using D9.BLL;
using Galbenia.Web.Script;
using System.Data;

namespace D9.BLL.Master
{
    public class ImportAccountBLL : BaseBLLParent
    {
        private ImportAccountDAL importaccountDAL;

        public ImportAccountBLL()
        {
            this.importaccountDAL = new ImportAccountDAL();
        }

        /// <summary>
        /// 更新版本号
        /// </summary>
        /// <param name="smodel"></param>
        /// <returns></returns>
        public IResultData UpdateOtherConfig(D9.DAL.Master.SignModel smodel, string connstring)
        {
            // Opens on connstring rather than the default connection, so the version update lands
            // in whichever database the caller points at.
            using (var db = CreateDB(connstring))
            {
                IResultData result = new ResultData();
                return ImportAccountDAL.UpdateOtherConfig(db, smodel);
            }
        }

        public IResultData SynAccountInfo(D9.Model.Api.CustomerRegisterModel cmodel, string connstring)
        {
            using (var db = CreateDB(connstring))
            {
                IResultData result = new ResultData();
                return ImportAccountDAL.SynAccountInfo(db, cmodel);
            }
        }


        /// <summary>
        /// 获取所有的数据库名称
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataBase()
        {
            using (var db = CreateDB())
            {
                return ImportAccountDAL.GetDataBase(db);
            }
        }

        /// <summary>
        /// 获取服务器列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetServiceInfo()
        {
            using (var db = CreateDB())
            {
                return ImportAccountDAL.GetServiceInfo(db);
            }
        }

        /// <summary>
        /// 判断数据库是否已经是D9数据中心的账套
        /// </summary>
        /// <returns></returns>
        public bool ExistsZTInfo(string dbname)
        {
            using (var db = CreateDB())
            {
                return ImportAccountDAL.ExistsZTInfo(db, dbname);
            }
        }

        /// <summary>
        /// 验证版本是否与D9数据中心的一致
        /// </summary>
        /// <returns></returns>
        public bool CheckVersionNo(string dbname)
        {
            using (var db = CreateDB())
            {
                List<OtherConfigModel> list = new List<OtherConfigModel>();
                // Only the OtherConfig row with ConfigID "200" is considered, and SingleOrDefault
                // throws if the DAL returns more than one such row. The check passes only when
                // that row exists and its non-null value exactly equals D9Version.InternalVersion.
                OtherConfigModel model = ImportAccountDAL.CheckVersionNo(db, dbname).Where(c => c.ConfigID == "200").SingleOrDefault();
                if (model != null && model.ConfigValue != null && model.ConfigValue.Equals(D9Version.InternalVersion))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 导入账套
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public IResultData ImportAccount(D9AccountModel model)
        {
            using (var db = CreateDB())
            {
                IResultData resultdata = new ResultData();
                // The importing administrator's ID is read from MasterSessionManager at call time.
                return ImportAccountDAL.ImportAccount(db, model, MasterSessionManager.GetMasterID);
            }
        }



        /// <summary>
        /// 获取账套信息
        /// </summary>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public IHashObject GetZtInfo(string dbname)
        {
            using (var db = CreateDB())
            {
                return ImportAccountDAL.GetZtInfo(db, dbname);
            }
        }

        /// <summary>
        /// 获取服务器上所有的数据库名称（serverid 为0时为本服务器）
        /// </summary>
        /// <param name="serverid">服务器ID</param>
        public DataTable GetDataBase(int serverid)
        {
            using (var db = CreateServerDB(serverid))
            {
                return ImportAccountDAL.GetDataBase(db);
            }
        }

        /// <summary>
        /// 判断服务器上的数据库是否已经是D9数据中心的账套
        /// </summary>
        public bool ExistsZTInfo(string dbname, int serverid)
        {
            using (var db = CreateServerDB(serverid))
            {
                return ImportAccountDAL.ExistsZTInfo(db, dbname);
            }
        }

        /// <summary>
        /// 验证服务器上账套的版本是否与D9数据中心的一致
        /// </summary>
        public bool CheckVersionNo(string dbname, int serverid)
        {
            using (var db = CreateServerDB(serverid))
            {
                OtherConfigModel model = ImportAccountDAL.CheckVersionNo(db, dbname).Where(c => c.ConfigID == "200").SingleOrDefault();
                // Follows the same rule as the single-server version: a missing row, a null value
                // or any other version gives false.
                return model != null && model.ConfigValue != null && model.ConfigValue.Equals(D9Version.InternalVersion);
            }
        }

        /// <summary>
        /// 获取服务器上账套的账套信息
        /// </summary>
        public IHashObject GetZtInfo(string dbname, int serverid)
        {
            using (var db = CreateServerDB(serverid))
            {
                return ImportAccountDAL.GetZtInfo(db, dbname);
            }
        }

        /// <summary>
        /// 服务器（ServerInfo.ID，0为本服务器）的连接：本服务器时为主库
        /// </summary>
        private IDbConnection CreateServerDB(int serverid)
        {
            // A positive serverid always goes through ServerConnection.Get with a fixed 1 as the
            // multi-server setting, so these overloads never read the IsMultiServer configuration.
            return serverid <= 0 ? CreateDB() : CreateDB(ServerConnection.Get(serverid, 1, string.Empty));
        }
    }
}
