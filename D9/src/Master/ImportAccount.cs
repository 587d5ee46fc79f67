/*
 * Backs the page that brings an existing database in as an account set. Initialize puts the
 * databases of server ID 0 and the server list into the context. The client uses ExistsZTInfo,
 * CheckVersionNo, GetZtInfo and GetDataBase to inspect a chosen database before calling
 * doImportAccount. Each web method creates its own ImportAccountBLL and passes the database name
 * and server ID straight through; serverid defaults to 0 when the client omits it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.UI.WebControls;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Model.D9Master;
using D9.BLL.Master;
using System.Net.Sockets;
using D9.SQLMapper;
using D9.BLL.Login;
using D9.BLL;
using D9.Model;
using D9.Common;
using Galbenia.Web;
using System.Data.ProviderBase;
using D9.Interface.Model;
namespace D9.Master
{
    /// <summary>
    /// 引入账套
    /// </summary>
    public class ImportAccount : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            ImportAccountBLL bll = new ImportAccountBLL();
            this.Context["dataList"] = bll.GetDataBase(0);
            this.Context["serverList"] = bll.GetServiceInfo();
            // True only for a master session with IsMultiServer set to 1, as on the creation page.
            this.Context["ismaster"] = (MasterSessionManager.IsMaster && Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString()) == 1);
        }

        /// <summary>
        /// 账套信息是否存在：ztaccountinf
        /// </summary>
        /// <param name="dbname">数据库名称</param>
        /// <param name="serverid">服务器ID</param>
        /// <returns>true：存在 false：不存在</returns>
        [WebMethod]
        public bool ExistsZTInfo(string dbname,int serverid = 0)
        {
            ImportAccountBLL bll = new ImportAccountBLL();
            return bll.ExistsZTInfo(dbname, serverid);

        }

        /// <summary>
        /// 校验账套版本号
        /// </summary>
        /// <param name="dbname">数据库名称</param>
        /// <param name="serverid">服务器ID</param>
        [WebMethod]
        public bool CheckVersionNo(string dbname, int serverid = 0)
        {
            ImportAccountBLL bll = new ImportAccountBLL();
            return bll.CheckVersionNo(dbname, serverid);

        }

        /// <summary>
        /// 导入账套
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultData doImportAccount(D9AccountModel model)
        {
            // Unlike account creation, only the master flag decides here; a master may pick any
            // server even when IsMultiServer is 0.
            if (!MasterSessionManager.IsMaster)
            {
                //不是master时,设置serverid
                model.ServerID = MasterSessionManager.GetMasterUser.ServerID;
            }
            IResultData result = new ResultData();
            result = new ImportAccountBLL().ImportAccount(model);

            // On failure the message is left as the BLL produced it, without the account name.
            if (result.ErrorCode >= 0)
            {
                result.Msg = "账套 " + model.FullName + " 引入成功！";
            }
            else
            {
                result.Msg = result.Msg;
            }
            return result;  
        }

        /// <summary>
        /// 获取账套信息
        /// </summary>
        /// <param name="dbname">数据库名称</param>
        /// <param name="serverid">服务器ID</param>
        /// <returns>账套信息</returns>
        [WebMethod]
        public IHashObject GetZtInfo(string dbname,int serverid=0)
        {
            ImportAccountBLL bll = new ImportAccountBLL();
            // Returns null without calling GetZtInfo when no account record exists for the
            // database on that server.
            if (!ExistsZTInfo(dbname, serverid))
            {
                return null;
            }
            return bll.GetZtInfo(dbname, serverid);
        }

        /// <summary>
        /// 获取服务器上的数据库
        /// </summary>
        /// <param name="serverid">服务器ID</param>
        /// <returns>数据库列表</returns>
        [WebMethod]
        public DataTable GetDataBase(int serverid)
        {
            ImportAccountBLL bll = new ImportAccountBLL();
            return bll.GetDataBase(serverid);
        }
    }
}
