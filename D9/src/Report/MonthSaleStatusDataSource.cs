/*
 * Unpaged data source that runs the monthly sales procedure for one goods item, partner and month
 * range, scoped to the logged-in operator. It also registers the columns that receive summary
 * totals.
 */
using System;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;

namespace D9.Report
{
    [Serializable()]
    public class MonthSaleStatusDataSource : DbPagerDataSource
    {
        public MonthSaleStatusDataSource(IHashObject pageParams)
            : base(D9.BLL.SessionManager.ConnectionString)
        {
            this.queryParams = pageParams;
        }

        protected override DataTable DoQuery(DbHelper dbHelper)
        {

            dbHelper.AddParameter("@GoodsID", queryParams.GetValue<int>("GoodsID",0));
            dbHelper.AddParameter("@BTypeID", queryParams.GetValue<string>("BTypeID",String.Empty));
            // Date defaults match the page's range: 1 January of this year through the first day
            // of the current month.
            dbHelper.AddParameter("@BeginMonth", queryParams.GetValue<System.DateTime>("BeginMonth",new DateTime(System.DateTime.Now.Year,1,1)));
            dbHelper.AddParameter("@EndMonth", queryParams.GetValue<System.DateTime>("EndMonth",System.DateTime.Today.AddDays(-System.DateTime.Today.Day + 1)));
            dbHelper.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
            return dbHelper.ExecuteProcedure("UP_PD_MonthSaleStatus");
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Only these two columns are registered as summary items.
            items.Add("Qty"); //数量
            items.Add("Total"); //价税合计
        }
    }
}
