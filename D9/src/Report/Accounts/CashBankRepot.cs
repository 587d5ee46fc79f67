/*
 * Shows a cash and bank report for a date range. CashBankReport sets a detail-permission flag and
 * hands paging to CashBankRepotPagerSource. That source calls UP_MF_CashBankReport without paging
 * parameters and keeps the returned table in a field. DoSum then reads the stored table for the
 * row count and, when the ReportSum setting is nonzero, totals five columns over rows whose SonNum
 * is "0". DoSum relies on DoQuery having run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Model;

namespace D9.Report.Accounts
{
    [NeedLogin]
    public class CashBankReport : ReportParent
    {
        public override void InitializeContext()
        {
            IHashObject dataSource = new HashObject();
            // Detail is shown for user ID 1, or when the operator holds limit 1620610.
            Context["ShowDetail"] = BLL.SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1620610);
            Context["DataSource"] = dataSource;
        }


        public override IHashObject GetSysPlan()
        {
            HashObject sysPlan = new HashObject()
            {
                {"BillStartDate",System.DateTime.Now.Date},
                {"BillEndDate",System.DateTime.Now.Date}
            };
            return sysPlan;
        }

        protected override int GetMenuId()
        {
            return 3539;
        }
 
        /// <summary>
        /// 计算分页查询
        /// </summary>
        /// <param name="conString">数据库连接串</param>
        /// <returns>分页查询数据</returns>
        public override IPagerDataSource DataSource(string conString)
        {
            // The conString argument is not used; the pager source takes its connection string
            // from the session.
            return new CashBankRepotPagerSource(pageParams);
        }

        /// <summary>
        /// 初始化查询
        /// </summary>
        /// <param name="task">Task实例</param>
        public override void InitializeQuery(Galbenia.Task.Task task)
        {
        } 
    }


    [Serializable]
    public class CashBankRepotPagerSource : SpPagerDataSource
    {
        /// <summary>
        /// DoQuery fills this table and DoSum reads it. Because it is marked NonSerialized, it is
        /// null after the source is deserialized, until DoQuery runs again.
        /// </summary>
        [NonSerialized]
        DataTable table;
        public CashBankRepotPagerSource(IHashObject _params)
            : base(D9.BLL.SessionManager.ConnectionString)
        {
            this.queryParams = _params;
        }

        /// <summary>
        /// first and count are not sent to the procedure; the full result set it returns is stored
        /// and returned.
        /// </summary>
        protected override DataTable DoQuery(DbHelper dbHelper, Int32 first, Int32 count)
        {
            // A missing BillEndDate defaults to tomorrow, while GetSysPlan supplies today as the
            // end date.
            dbHelper
                .AddParameter("@BeginDate", queryParams.GetValue<string>("BillStartDate", DateTime.Now.Date.ToString()))
                .AddParameter("@EndDate", queryParams.GetValue<string>("BillEndDate", DateTime.Now.Date.AddDays(1).ToString()))
                .AddParameter("@UserID",SessionManager.UserID);

            table = dbHelper.ExecuteProcedure("UP_MF_CashBankReport");
            return table;
        }

        protected override IHashObject DoSum(DbHelper dbHelper, out Int32 itemCount)
        {
            itemCount = 0;
            Decimal Totle = 0;
            Decimal BQTotle = 0;
            Decimal ReTotle = 0;
            Decimal AddTotle = 0;
            Decimal cqtotal = 0;
            // itemCount stays 0 when there is no table or it has no rows.
            if (table != null && table.Rows.Count > 0)
            {
                itemCount = table.Rows.Count;
            }
            IHashObject sumResults = new HashObject();

            // A ReportSum value of 0 returns an empty result, with itemCount already set.
            if (ConfigData.GeteValue<Int32>(ConfigKey.ReportSum, 0) == 0)
            {
                return sumResults;
            }

            foreach (DataRow dr in table.Rows)
            {
                // Only rows whose SonNum is "0" are added. For example, rows with SonNum "0", "2",
                // "0" add only the first and the third.
                if (dr["SonNum"].ToString() == "0")
                {
                    Totle += Convert.ToDecimal(dr["Total"]);
                    BQTotle += Convert.ToDecimal(dr["BQTotal"]);
                    ReTotle += Convert.ToDecimal(dr["reTotal"]);
                    AddTotle += Convert.ToDecimal(dr["addTotal"]);
                    cqtotal+= Convert.ToDecimal(dr["cqtotal"]);
                }
            }
            sumResults["Total"] = Totle;
            sumResults["BQTotal"] = BQTotle;
            // The source column is "reTotal", but the output key is "ReTotal".
            sumResults["ReTotal"] = ReTotle;
            sumResults["AddTotal"] = AddTotle;
            sumResults["cqtotal"] = cqtotal;
            return sumResults;
        }
        /// <summary>
        /// Copies every entry from GetSumData into the summary items under the same key.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            foreach (KeyValuePair<String, Object> item in GetSumData())
                items.Add(item.Key, item.Value);
        }
    }
}
