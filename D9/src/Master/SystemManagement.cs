/*
 * Backs the system management dashboard for a signed-in master user. Initialize reads seven
 * account-set counts, gives the salesman grid a SalesManDataSource and sets the master flag. The
 * client then calls GetLineChartDatasource for chart data and the start, stop and delete web
 * methods for salesmen. Each call goes through the shared SystemManagementBLL with the master
 * connection string, scoped by the session's master ID and name where the BLL takes them.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using System.Web.UI.WebControls;
using System;
using D9.Model.D9Master;
using D9.BLL.Login;
using D9.BLL.Master;
using D9.BLL;
using System.Configuration;
using D9.Common;
using D9.Interface.Model;

namespace D9.Master
{
    /// <summary>
    /// 系统管理界面
    /// </summary>
    [MasterNeedLoginAttribute]
    public class SystemManagement : BaseMasterPage<Galbenia.Web.Script.HashObject>
    {
        public override void Initialize()
        {
            base.Initialize();
            DataTable dt = bll.getUserCount(LoadDataAccess.D9MasterConnectionString, MasterSessionManager.GetMasterID, MasterSessionManager.GetMasterName);
            // Each count is taken from the first row whose countname matches, so getUserCount must
            // return a row for each of the seven names or the indexing throws.
            this.Context["formalusercount"] = dt.Select("countname='formalusercount'")[0]["usercount"];
            this.Context["currentusercount"] = dt.Select("countname='currentusercount'")[0]["usercount"]; 
            this.Context["tryusercount"] = dt.Select("countname='tryusercount'")[0]["usercount"]; 
            this.Context["expireusercount7"] = dt.Select("countname='expireusercount7'")[0]["usercount"];
            this.Context["expireusercount15"] = dt.Select("countname='expireusercount15'")[0]["usercount"];
            this.Context["notloginusercount7"] = dt.Select("countname='notloginusercount7'")[0]["usercount"];
            this.Context["stopusercount"] = dt.Select("countname='stopusercount'")[0]["usercount"];
         
            this.Context["datasource"] = new SalesManDataSource(pageParams);
           
            // Any positive IsMultiServer value counts here.
            this.Context["IsMaster"] = (MasterSessionManager.IsMaster && Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString()) > 0);
        }
       

        /// <summary>
        /// 获取折线图数据源
        /// </summary>
        /// <param name="datetype">时间类型</param>
        /// <param name="isquerybyusers">true：按账套展示  false：总体情况</param>
        [WebMethod]
        public IHashObject GetLineChartDatasource(string datetype,int isquerybyusers)
        {
            IHashObject o = new HashObject();
            DateTime now = DateTime.Now;
            string sdate = "";
            string edate = "";
            // datetype picks the start and end days. "0" runs from seven days ago to tomorrow. "1"
            // runs from the first of this month to the first of next month, with AddMonths rolling
            // December into January of the next year. "2" runs from the first of January this year
            // to that of next year. Any other value leaves both bounds empty.
            switch (datetype)
            {
                case "0": //近7天 
                    sdate = DateTime.Now.AddDays(-7).ToShortDateString();
                    edate = now.AddDays(1).ToShortDateString();
                    break;
                case "1": //本月
                    sdate = (new DateTime(now.Year, now.Month, 1)).ToShortDateString();
                    edate = (new DateTime(now.Year, now.Month, 1)).AddMonths(1).ToShortDateString();
                    break;
                case "2": //本年
                    // The format keeps the year and writes 01-01 literally, giving the first of
                    // January of the current year.
                    sdate = DateTime.Parse(DateTime.Now.ToString("yyyy-01-01")).ToShortDateString();
                    edate = DateTime.Parse(DateTime.Now.ToString("yyyy-01-01")).AddYears(1).ToShortDateString();
                    break;
            }

            // The bounds are passed as ToShortDateString text, so their format follows the
            // server's current culture.
            return bll.getDataAnalysisInfo(LoadDataAccess.D9MasterConnectionString, sdate, edate, MasterSessionManager.GetMasterID,MasterSessionManager.GetMasterName, isquerybyusers);
        }

        [WebMethod]
        public IResultData doStopSaleman(int id)
        {
            return bll.doStopSaleman(LoadDataAccess.D9MasterConnectionString, id);
        }
        [WebMethod]
        public IResultData doStartSaleman(int id)
        {
            return bll.doStartSaleman(LoadDataAccess.D9MasterConnectionString, id);
        }
        [WebMethod]
        public IResultData doDeleteSaleman(int id)
        {
            return bll.doDeleteSaleman(LoadDataAccess.D9MasterConnectionString, id);
        }

        SystemManagementBLL bll = new SystemManagementBLL();
    }
    [System.Serializable]
    public class SalesManDataSource : DbPagerDataSource
    {
        /// <summary>
        /// queryParams must not be null, because DoQuery reads searchtext and showstop from it
        /// directly.
        /// </summary>
        public SalesManDataSource(IHashObject pageparams)
            : base(LoadDataAccess.D9MasterConnectionString)
        {
            this.queryParams = pageparams;
        }
        public override void SetQueryParams(IHashObject queryParams)
        {

            base.SetQueryParams(queryParams);
        }
        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            DataTable dt = new DataTable();
            int pid = MasterSessionManager.GetMasterID;
            string pname = MasterSessionManager.GetMasterName;
            // For an ordinary user, that user's userpath is looked up and every user whose path
            // starts with it is returned, the user included. The INNER JOIN drops users with no
            // parent row.
            string sql = @"DECLARE @parpath VARCHAR(100)
SELECT @parpath = userpath FROM dbo.MasterUser WHERE id=@parid 
SELECT m.ID,m.UserCode,m.UserName,m.Position,m.Email,m.Tel,m.DealerID,m.ParID,case m.DealerID when 0 then 'master' else  d.DealerCode end as dealercode,pm.UserName parusername,pm.id as paruserid,m.remark,m.CreateDate,case m.userstate when 1 then '启用' else '停用' end as userstate FROM dbo.MasterUser m
LEFT JOIN dbo.DealerInfo d ON d.DealerID = m.DealerID
INNER JOIN dbo.MasterUser pm ON pm.id=m.ParID
WHERE m.userpath like @parpath+'%'";
            // The user named master, in any letter case, sees every user. LEFT JOINs keep
            // parentless users, labelled master with parent ID 0, and WHERE 1=1 lets the search
            // clause be appended with "and".
            if (pname.ToLower() == "master")
            {
                sql = @"SELECT m.ID,m.UserCode,m.UserName,m.Position,m.Email,m.Tel,m.DealerID,m.ParID,CASE WHEN d.DealerCode IS NULL THEN 'master' ELSE d.DealerCode END AS  dealercode,CASE WHEN pm.UserName IS NULL THEN  'master' ELSE pm.UserName END AS  parusername,CASE WHEN pm.UserName IS NULL THEN  0 ELSE pm.id END AS  paruserid,m.remark,m.CreateDate,case m.userstate when 1 then '启用' else '停用' end as userstate FROM dbo.MasterUser m
                        LEFT JOIN dbo.DealerInfo d ON d.DealerID = m.DealerID
                        LEFT JOIN dbo.MasterUser pm ON pm.id=m.ParID where 1=1";

            }

            // Added for both statements, though only the default one refers to it.
            dbHelper.AddParameter("@parid", pid);
            string searchtext= queryParams.GetValue<string>("searchtext", "");
            if (!string.IsNullOrEmpty(searchtext))
            {
                // The search text is passed as a parameter and matched anywhere in the user code,
                // name or phone.
                sql += " and (m.UserCode like '%'+@selectvalue+'%' or m.UserName like '%'+@selectvalue+'%' or m.Tel like '%'+@selectvalue+'%')";
                dbHelper.AddParameter("@selectvalue", searchtext);
            }
            

            dt = dbHelper.ExecuteSQL(sql);

            // Unless showstop is set, only enabled users remain (userstate 启用, stored as 1). If no
            // row is enabled, the result is an empty clone with the same columns.
            if (queryParams.GetValue<int>("showstop", 0) == 0 && dt.Rows.Count > 0)
            {
                DataRow[] rows = dt.Select("userstate='启用'");
                dt = rows.Length > 0 ? rows.CopyToDataTable() : dt.Clone();
            }
            return dt;
        }
    }
}
