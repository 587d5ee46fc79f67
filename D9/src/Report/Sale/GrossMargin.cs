/*
 * Serves a gross margin estimate report over sales bills within a date range. DataSource gives
 * GridSpPagerSource two delegates that add the same parameter list. The first runs
 * UP_PD_QueryGrossMargin for the page of rows, and the second runs UP_PD_QueryGrossMarginSum and
 * turns its first row into a totals hash. Initialize sets the CostText flag, runs the base
 * initialization and then publishes AllowQueryHisData from the system configuration. The IsHistory
 * query parameter is passed through to both procedures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.BLL;
using Galbenia.Web.Ajax;
using System.Web.UI;

namespace D9.Report.Sale
{
    /// <summary>
    /// 毛利估算
    /// 存储过程:
    /// [D9].[dbo].[UP_PD_QueryGrossMargin] 
    /// [D9].[dbo].[UP_PD_QueryGrossMarginSum]
    /// </summary>
    public class GrossMargin : ReportParent
    {
        /// <summary>
        /// 数据源
        /// </summary>
        /// <param name="conString"></param>
        /// <returns></returns>
        public override IPagerDataSource DataSource(string conString)
        {
            // The two delegates must add the same parameters in step, or the totals will describe
            // different bills from the grid.
            return new BLL.GridSpPagerSource(pageParams, (queryParam, task) =>
            {
                var re = StructureMap.ObjectFactory.GetInstance<Interface.Model.IResultData>();
                // Paging defaults to page 1 with 15 rows.
                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                // SaleBillOut and SaleBillIn default to 1, and IsRed further down defaults to 2,
                // when the page does not send them.
                task.AddParameter("@SaleBillOut", queryParam.GetValue<int>("SaleBillOut", 1));
                task.AddParameter("@SaleBillIn", queryParam.GetValue<int>("SaleBillIn", 1));
                task.AddParameter("@DateType", queryParam.GetValue<int>("DateType", 1));
                task.AddParameter("@IsProfit", queryParam.GetValue<int>("IsProfit", 0));
                // Dates are read directly as DateTime, with no time appended. Both default to
                // today's date at midnight, so an unfiltered query sends the same value as start
                // and end.
                task.AddParameter("@BillStartDate", queryParam.GetValue<DateTime>("BillStartDate", DateTime.Now.Date));
                task.AddParameter("@BillEndDate", queryParam.GetValue<DateTime>("BillEndDate", DateTime.Now.Date));
                task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", ""));
                task.AddParameter("@DeptID", queryParam.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", queryParam.GetValue<string>("ElyID", ""));
                task.AddParameter("@ElyID2", queryParam.GetValue<string>("ElyID2", ""));
                task.AddParameter("@WhsID", queryParam.GetValue<string>("WhsID", ""));
                task.AddParameter("@Summary", queryParam.GetValue<string>("Summary", ""));
                task.AddParameter("@SummaryMatch", queryParam.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Description", queryParam.GetValue<string>("Description", ""));
                task.AddParameter("@DescriptionMatch", queryParam.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@IsRed", queryParam.GetValue<int>("IsRed", 2));
                task.AddParameter("@OrderType", queryParam.GetValue<int>("OrderType", 1));
                task.AddParameter("@CustomHead", queryParam.GetValue<int>("CustomHead", 0));
                task.AddParameter("@CustomLike", queryParam.GetValue<string>("CustomLike", ""));
                task.AddParameter("@CustomLikeMatch", queryParam.GetValue<int>("CustomLikeMatch", 0));
                task.AddParameter("@Order", queryParam.GetValue<int>("Order", 2));
                // The operator id comes from the session, not from the posted parameters.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                // IsHistory defaults to 0 and is passed unchanged to the procedure; Initialize
                // separately exposes AllowQueryHisData in Context.
                task.AddParameter("@IsHistory", queryParam.GetValue<int>("IsHistory", 0));
                // The returned table becomes the grid rows through re.Data.
                DataTable dt = task.ExecuteProcedure("UP_PD_QueryGrossMargin");
                re.Data = dt;
                return re;
            }, (queryParam, task) =>
            {
                // The totals hash stays empty if the sum procedure returns no rows.
                IHashObject re = new HashObject();
                // Uses the same parameter list and defaults as the row delegate above.
                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                task.AddParameter("@SaleBillOut", queryParam.GetValue<int>("SaleBillOut", 1));
                task.AddParameter("@SaleBillIn", queryParam.GetValue<int>("SaleBillIn", 1));
                task.AddParameter("@DateType", queryParam.GetValue<int>("DateType", 1));
                task.AddParameter("@IsProfit", queryParam.GetValue<int>("IsProfit", 0));
                task.AddParameter("@BillStartDate", queryParam.GetValue<DateTime>("BillStartDate", DateTime.Now.Date));
                task.AddParameter("@BillEndDate", queryParam.GetValue<DateTime>("BillEndDate", DateTime.Now.Date));
                task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", ""));
                task.AddParameter("@DeptID", queryParam.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", queryParam.GetValue<string>("ElyID", ""));
                task.AddParameter("@ElyID2", queryParam.GetValue<string>("ElyID2", ""));
                task.AddParameter("@WhsID", queryParam.GetValue<string>("WhsID", ""));
                task.AddParameter("@Summary", queryParam.GetValue<string>("Summary", ""));
                task.AddParameter("@SummaryMatch", queryParam.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Description", queryParam.GetValue<string>("Description", ""));
                task.AddParameter("@DescriptionMatch", queryParam.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@IsRed", queryParam.GetValue<int>("IsRed", 2));
                task.AddParameter("@OrderType", queryParam.GetValue<int>("OrderType", 1));
                task.AddParameter("@CustomHead", queryParam.GetValue<int>("CustomHead", 0));
                task.AddParameter("@CustomLike", queryParam.GetValue<string>("CustomLike", ""));
                task.AddParameter("@CustomLikeMatch", queryParam.GetValue<int>("CustomLikeMatch", 0));
                task.AddParameter("@Order", queryParam.GetValue<int>("Order", 2));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@IsHistory", queryParam.GetValue<int>("IsHistory", 0));
                DataTable dt = task.ExecuteProcedure("UP_PD_QueryGrossMarginSum");
                if (dt != null && dt.Rows.Count > 0)
                {
                     // Each total follows one pattern. An empty cell is replaced by 0 and written
                     // back to the row, then formatted with N2 and parsed back, which rounds it to
                     // two places: 12.345 becomes "12.35", then 12.35. BillQty goes through the
                     // same rounding as the amounts.
                     re["BillQty"] = decimal.Parse(string.Format("{0:N2}",dt.Rows[0]["BillQtySum"] = (string.IsNullOrEmpty(dt.Rows[0]["BillQtySum"].ToString()) ? 0 : dt.Rows[0]["BillQtySum"])));
                     // The columns end in Sum while the hash keys drop that suffix, so BTDTotalSum
                     // is stored as BTDTotal.
                     re["BTDTotal"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["BTDTotalSum"] = (string.IsNullOrEmpty(dt.Rows[0]["BTDTotalSum"].ToString()) ? 0 : dt.Rows[0]["BTDTotalSum"])));
                     re["DiscTotal"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["DiscTotalSum"] = (string.IsNullOrEmpty(dt.Rows[0]["DiscTotalSum"].ToString()) ? 0 : dt.Rows[0]["DiscTotalSum"])));
                     re["Total"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["TotalSum"] = (string.IsNullOrEmpty(dt.Rows[0]["TotalSum"].ToString()) ? 0 : dt.Rows[0]["TotalSum"])));
                     re["Privilege"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["PrivilegeSum"] = (string.IsNullOrEmpty(dt.Rows[0]["PrivilegeSum"].ToString()) ? 0 : dt.Rows[0]["PrivilegeSum"])));
                     re["GoodsCostTotal"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["GoodsCostTotalSum"] = (string.IsNullOrEmpty(dt.Rows[0]["GoodsCostTotalSum"].ToString()) ? 0 : dt.Rows[0]["GoodsCostTotalSum"])));
                     re["GrossProfit"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["GrossProfitSum"] = (string.IsNullOrEmpty(dt.Rows[0]["GrossProfitSum"].ToString()) ? 0 : dt.Rows[0]["GrossProfitSum"])));
                     re["GrossProfitMargin"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["GrossProfitMarginSum"] = (string.IsNullOrEmpty(dt.Rows[0]["GrossProfitMarginSum"].ToString()) ? 0 : dt.Rows[0]["GrossProfitMarginSum"])));
                }
                return re;
            });
        }

        /// <summary>
        /// 绑定页面
        /// </summary>
        private void BindContext()
        {
            // Cost columns are enabled for user id 1 or for an operator holding limit 1131610.
            bool _hasCost = D9.BLL.SessionManager.GetLoginUser().UserId == 1 || D9.BLL.Login.OperatorLimit.GetLimit(1131610);
            Context["CostText"] = _hasCost;
        }

        /// <summary>
        /// 获取系统方案
        /// </summary>
        /// <returns></returns>
        public override IHashObject GetSysPlan()
        {
            // No system plan is given: an empty hash is returned.
            return new HashObject();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            BindContext();
            base.Initialize();
            // Set after base.Initialize, with false passed as the default to the configuration
            // lookup.
            Context["AllowQueryHisData"] = BLL.SysSet.ConfigData.GeteValue<bool>(Model.ConfigKey.AllowQueryHisData, false, null);
        }

        /// <summary>
        /// Left empty, so this report adds nothing to the context beyond what BindContext and
        /// Initialize set.
        /// </summary>
        public override void InitializeContext()
        {
        }

        /// <summary>
        /// Left empty, so no extra query setup is done.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }

        protected override int GetMenuId()
        {
            //毛利估算
            return 1012;
        }

        protected override List<int> GetConfigModuleID()
        {
            // Reports a single config module id, 20031.
            return new List<int> { 20031 };
        }

    }
}
