/*
 * Supplies the paged account-set grid from the master database. The constructor stores the page
 * parameters. DoQuery loads the accounts for the current server key through
 * AccountManageBLL.GetAccountInfo, then narrows the rows in memory by whichever flags queryParams
 * carries. The flags are applied one after another, so several set to 1 combine as an AND. Each
 * flag uses DataTable.Select and copies the matched rows into a new table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Model.D9Master;
using D9.BLL.Master;
using System.Web.UI;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using Galbenia.Web.UI;
using System.Management;
using D9.Model;
using D9.BLL;
using D9.Common;
using System.Net.Sockets;
using System.Web;
using System.Web.SessionState;
using System.Web.Services;
using D9.Interface.Model;



namespace D9.Master
{
    /// <summary>
    /// 账套信息
    /// </summary>
    [System.Serializable]
    public class DataInfoAll : DbPagerDataSource
    {
        /// <summary>
        /// The page parameters become queryParams, which DoQuery reads for its filter flags; a null
        /// value skips every filter.
        /// </summary>
        public DataInfoAll(IHashObject pageparams):base(LoadDataAccess.D9MasterConnectionString)
        {
            this.queryParams = pageparams;
        }
        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
        }
        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            string _ServerKey = MasterSessionManager.GetMasterServerKey;
            List<string> list = new List<string>();
            list.Add("AId"); list.Add("UserCode"); list.Add("FullName");  list.Add("DbName");   list.Add("DogNumber");
            list.Add("RegistionCode");  list.Add("ExpiringDate"); list.Add("UserNumber"); list.Add("State");
            list.Add("lastLoginTime"); list.Add("lastLoginUser"); list.Add("RegisterName");  list.Add("diffdate");
            list.Add("DealerCode");  list.Add("DealerName");  list.Add("PhoneNum"); list.Add("remark");
            list.Add("CloudExpiringDate");list.Add("ServerName");list.Add("AllowConcurrent");list.Add("OnlineUserCheck");
            DataTable dt = new DataTable();
            for (int i = 0; i < list.Count; i++)
            {
                DataColumn dc = new DataColumn();
                {
                    dc.ColumnName = list[i];
                    dc.DataType = typeof(string);//定义类型
                };
                dt.Columns.Add(dc);
            }
            dt.Columns.Add(new DataColumn("showVerificationCode", typeof(int)));
            D9.Model.D9AccountModel model = new D9.Model.D9AccountModel();
            // The returned table replaces dt, so the result's columns are whatever GetAccountInfo
            // produces.
            dt = new D9.BLL.Master.AccountManageBLL().GetAccountInfo(_ServerKey, this.ConnectionString, queryParams);

            if (queryParams != null && queryParams.GetValue<int>("formaluser", 0) == 1)
            {
                // Formal accounts are rows with a non-empty DogNumber; the tryuser flag below
                // keeps the rows whose DogNumber is empty.
                DataRow[] d = dt.Select("DogNumber<>''");
                // CopyToDataTable throws on zero rows, so an empty match falls back to Clone,
                // which keeps the columns and holds no rows.
                if (d.Length > 0) dt = d.CopyToDataTable();
                else dt = dt.Clone();
            }
            if (queryParams != null && queryParams.GetValue<int>("tryuser", 0) == 1)
            {
                DataRow[] d = dt.Select("DogNumber=''");
                if (d.Length > 0) dt = d.CopyToDataTable();
                else dt = dt.Clone();
            }
            if (queryParams != null && queryParams.GetValue<int>("expireuser7", 0) == 1)
            {
                // The window runs from today to seven days ahead, both ends inclusive, with the
                // bounds written as yyyy-MM-dd strings in the filter expression.
                string sdate = DateTime.Now.ToString("yyyy-MM-dd");
                string edate = DateTime.Now.AddDays(7).ToString("yyyy-MM-dd");
                DataRow[] d = dt.Select("ExpiringDate >= '" + sdate + "' and ExpiringDate <=  '" + edate + "' ");
                if (d.Length > 0) dt = d.CopyToDataTable();
                else dt = dt.Clone();
            }
            if (queryParams != null && queryParams.GetValue<int>("expireuser15", 0) == 1)
            {
                string sdate = DateTime.Now.ToString("yyyy-MM-dd");
                string edate = DateTime.Now.AddDays(15).ToString("yyyy-MM-dd");
                DataRow[] d = dt.Select("ExpiringDate >= '" + sdate + "' and ExpiringDate <=  '" + edate + "' ");
                if (d.Length > 0) dt = d.CopyToDataTable();
                else dt = dt.Clone();
            }
            if (queryParams != null && queryParams.GetValue<int>("notloginuser7", 0) == 1)
            {
                // Keeps accounts whose last login is on or before the day seven days back, plus
                // those with no login recorded.
                string edate = DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd");
                DataRow[] d = dt.Select("lastLoginTime <=  '" + edate + "' or  lastLoginTime is null");
                if (d.Length > 0) dt = d.CopyToDataTable();
                else dt = dt.Clone();
            }
            if (queryParams != null && queryParams.GetValue<int>("stopuser", 0) == 1)
            {
                // Unlike the other filters, no matching row here yields a new DataTable without
                // any columns rather than an empty clone.
                DataRow[] d = dt.Select("State='停用'");
                if (d.Length > 0) dt = d.CopyToDataTable();
                else dt = new DataTable();
            }

            return dt;
        }
    }
}
