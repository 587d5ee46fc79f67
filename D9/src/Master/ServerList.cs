/*
 * Lists configured servers and stops accounts. Initialize hands the grid a ServerInfoDataSource,
 * which reads every ServerInfo row from the master database. Before returning, it decrypts the SQL
 * Server name, user and password columns. doStopAccount marks the model as stopped and passes it
 * to AccountManageBLL.Start_StopAccount.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL.Login;
using D9.BLL.Master;
using D9.Interface.Model;
using D9.Model;
using D9.Model.D9Master;
using System.Web.UI.WebControls;
using System.Data;
using D9.Common;

namespace D9.Master
{
    /// <summary>
    /// 服务器列表
    /// </summary>
    public class ServerList : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["serverlist"] = new ServerInfoDataSource();
        }

        /// <summary>
        /// 停用
        /// </summary>
        [System.Web.Services.WebMethod]
        public IResultData doStopAccount(D9AccountModel model)
        {
            ResultData result = new ResultData();    
            
            // Deleted = 1 is the stop value Start_StopAccount receives; the rest of the model is
            // passed on as sent.
            model.Deleted = 1;   //停用
            return new AccountManageBLL().Start_StopAccount(model);
        }
    }

  
    [System.Serializable]
    public class ServerInfoDataSource : DbPagerDataSource
    {
        public ServerInfoDataSource():base(LoadDataAccess.D9MasterConnectionString)
        {

        }

        public override void SetQueryParams(IHashObject queryParams)
        {

            base.SetQueryParams(queryParams);
        }
        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            string _ServerKey = MasterSessionManager.GetMasterServerKey;
         
            DataTable dt = new DataTable();
            string sql = @"SELECT ID,ServerName,ServerPath,SqlServerName,SqlUserName,SqlPassword,ServerD9Path,Remark,IsMasterServer,UUID,SoftwareVersion,DatabaseType,ProjectID,InstanceID,AccessKeyId,SecretAccessKey,RDSAreaID FROM dbo.ServerInfo";
            // Keeps column names as written in the SELECT, so the loop below can address
            // SqlServerName, SqlUserName and SqlPassword by those names.
            dbHelper.FieldNameToLower = false;
            dt = dbHelper.ExecuteSQL(sql);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                // Each row is decrypted in place with StringSecurity.DecryptDES, so the grid
                // receives the decrypted values.
                row["SqlServerName"] = StringSecurity.DecryptDES(row["SqlServerName"].ToString(), "YOUR_KEY");
                row["SqlUserName"] = StringSecurity.DecryptDES(row["SqlUserName"].ToString(), "YOUR_KEY");
                row["SqlPassword"] = StringSecurity.DecryptDES(row["SqlPassword"].ToString(), "YOUR_KEY");
            }

            return dt;
         }
    }


}
