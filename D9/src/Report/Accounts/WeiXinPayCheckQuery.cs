/*
 * Lists WeChat Pay reconciliation records for a bill date range and can trigger a statement
 * download. DataSource calls UP_OT_WeiXinPayCheckQuery twice through a GridSpPagerSource. The
 * first call uses @Type 0 with page number and size to get the rows. The second uses @Type 1
 * without paging to get a single totals row. Both calls share the same date and bill-type filters.
 */
using System;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Model;
using D9.BLL;
using D9.Interface.Model;

namespace D9.Report.Accounts
{
    [NeedLogin]
    public class WeiXinPayCheckQuery : ReportParent
    {
        public override void InitializeContext()
        {
        }

        protected override int GetMenuId()
        {
            return 3550;
        }


        /// <summary>
        /// 下载对账单
        /// </summary>
        [WebMethod]
        public void DownLoadWeiXinBill(DateTime BillDate)
        {
            // The date is reduced to yyyyMMdd, so its time part is dropped before DownState
            // receives it.
            new D9.SysSet.DownStatement().DownState(BillDate.ToString("yyyyMMdd"));
        }



        /// <summary>
        /// 计算分页查询
        /// </summary>
        /// <param name="conString">数据库连接串</param>
        /// <returns>分页查询数据</returns>
        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, delegate(IHashObject param, DbHelper task)
            {
                IResultData resultData = StructureMap.ObjectFactory.GetInstance<IResultData>();

                // The command timeout is raised to 1000 for the row query only; the totals query
                // keeps the default.
                task.CommandTimeout = 1000;
                task.AddParameter("@pageNo", param.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", param.GetValue<int>("PageSize", 15));
                // The begin date defaults to the first day of the current month; for example, on
                // day 9, AddDays(-8) lands on day 1.
                task.AddParameter("@BillStartDate", param.GetValue<DateTime>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1)));
                // The end date is stretched to the last second of its day: a midnight value plus
                // one day minus one second becomes 23:59:59 on the same day.
                task.AddParameter("@BillEndDate", param.GetValue<DateTime>("BillEndDate", DateTime.Now.Date).AddDays(1).AddSeconds(-1));
                task.AddParameter("@BillType", param.GetValue("BillType", 0));
                task.AddParameter("@Type", 0);
                resultData.Data = task.ExecuteProcedure("UP_OT_WeiXinPayCheckQuery");

                return resultData;

            }, delegate(IHashObject param, DbHelper task)
            {
                IResultData resultData = StructureMap.ObjectFactory.GetInstance<IResultData>();

                HashObject sum = new HashObject();
                task.AddParameter("@BillStartDate", param.GetValue<DateTime>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1)));
                task.AddParameter("@BillEndDate", param.GetValue<DateTime>("BillEndDate", DateTime.Now.Date).AddDays(1).AddSeconds(-1));
                task.AddParameter("@BillType", param.GetValue("BillType", 0));
                // @Type 1 asks for totals, and the same date and bill-type values keep them in
                // line with the rows.
                task.AddParameter("@Type", 1);

                var tbl = task.ExecuteProcedure("UP_OT_WeiXinPayCheckQuery");
                // Totals are copied as returned, zero values included. At least one row must
                // exist, or Rows[0] throws.
                sum.Add("Total", tbl.Rows[0]["Total"]);
                sum.Add("Privilege", tbl.Rows[0]["Privilege"]);
                sum.Add("Poundage", tbl.Rows[0]["Poundage"]);
                sum.Add("RetTotal", tbl.Rows[0]["RetTotal"]);
                sum.Add("RetPrivilege", tbl.Rows[0]["RetPrivilege"]);

                return sum;

            });
        }

        /// <summary>
        /// 初始化查询
        /// </summary>
        /// <param name="task">Task实例</param>
        public override void InitializeQuery(Task task)
        {

        }


        /// <summary>
        /// 获取方案参数
        /// </summary>
        /// <returns>方案参数</returns>
        public override IHashObject GetSysPlan()
        {
            // The defaults run from the first of the current month to the current moment, with
            // BillType 0.
            HashObject queryParam = new HashObject()
            {
                { "BillStartDate",new DateTime(DateTime.Now.Year,DateTime.Now.Month,1)},
                { "BillEndDate",DateTime.Now},
                {"BillType",0}
            };

            return queryParam;
        }
    }
}
