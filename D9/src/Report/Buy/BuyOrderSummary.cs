/*
 * Builds the purchase order execution summary report. It supplies default filter values and reads
 * the sort and filter settings from the request parameters. It runs UP_PD_BuyOrderSummary through
 * a paged grid source twice: once for rows (@SumOrNot 0) and once for totals (@SumOrNot 1). Both
 * result tables are adjusted the same way, so that negative outstanding amounts move into separate
 * overage columns, and the totals are sums over those adjusted rows. BindLimit adds a permission
 * flag to the shared Context limits after the base class has filled them.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Interface.Model;
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;

namespace D9.Report.Buy
{
    /// <summary>
    /// 采购订单执行汇总
    /// </summary>
    [NeedLogin]
    public class BuyOrderSummary : ReportParent
    {
        /// <summary>
        /// Puts the default filter set into Context["Info"]; GetSysPlan returns the same hash, so
        /// the initial form and the system plan start from identical values.
        /// </summary>
        public override void InitializeContext()
        {
            Context["Info"] = InitQueryParam();
        }
        public override IPagerDataSource DataSource(string conString)
        {
            QueryFun<IResultData> queryData = delegate(IHashObject param, DbHelper task)
            {
                IResultData result = StructureMap.ObjectFactory.GetInstance<IResultData>();
                // The sort column is checked by GetOrderColumn before it reaches the procedure
                // inside @OrderStr.
                string order = GetOrderColumn(param);
                // Descending is applied only when a column is present. For example, Order
                // "GoodsNo" with OrderSeq Desc yields "GoodsNo Desc", while an empty Order yields
                // just a single space.
                string seq = (param.GetValue("OrderSeq", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order)) ? "Desc" : string.Empty;
                string orderStr = string.Format("{0} {1}", order, seq);
                // Paging falls back to page 1 of 15 rows when the request omits these values.
                task.AddParameter("@PageNo", param.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue("PageSize", 15));
                task.AddParameter("@BillStartDate", param.GetValue<DateTime>("BillStartDate"));
                task.AddParameter("@BillEndDate", Utils.GetEndDate(param.GetValue<DateTime>("BillEndDate")));
                task.AddParameter("@BTypeID", param.GetValue("BTypeID", string.Empty));
                task.AddParameter("@DeptID", param.GetValue("DeptID", string.Empty));
                task.AddParameter("@ElyID", param.GetValue("ElyID", string.Empty));
                task.AddParameter("@WhsID", param.GetValue("WhsID", string.Empty));
                task.AddParameter("@GoodsNoMatch", param.GetValue("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", param.GetValue("GoodsNo", string.Empty));
                task.AddParameter("@GoodsNameMatch", param.GetValue("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", param.GetValue("GoodsName", string.Empty));

                task.AddParameter("@Model", param.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", param.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", param.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", param.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", param.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", param.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", param.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", param.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", param.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", param.GetValue("BarCodeMatch", 0));

                task.AddParameter("@SummaryMatch", param.GetValue("SummaryMatch", 0));
                task.AddParameter("@Summary", param.GetValue("Summary", string.Empty));
                task.AddParameter("@DescMatch", param.GetValue("DescMatch", 0));
                task.AddParameter("@Description", param.GetValue("Description", string.Empty));
                task.AddParameter("@RemarkMatch", param.GetValue("RemarkMatch", 0));
                task.AddParameter("@Remark", param.GetValue("Remark", string.Empty));
                task.AddParameter("@GiftStt", param.GetValue("GiftStt", 1));
                task.AddParameter("@SumParam", param.GetValue("SumParam", 0));
                task.AddParameter("@SumLevel", param.GetValue("SumLevel", 0));
                task.AddParameter("@OrderStr", orderStr);
                // The operator comes from the session, not from the request parameters.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@IsHistory", param.GetValue("IsHistory", false));
                // 0 asks the procedure for the row set; queryCt passes 1 for the totals set.
                task.AddParameter("@SumOrNot", 0);
                DataTable dt = task.ExecuteProcedure("UP_PD_BuyOrderSummary");
                Type tp = typeof(decimal);
                // The overage columns are added after execution, and rows without an overage leave
                // them null.
                dt.Columns.Add(new DataColumn("OverQty", tp));
                dt.Columns.Add(new DataColumn("OverTotal", tp));
                foreach (DataRow dr in dt.Rows)
                {
                    // Convert.ToDecimal throws on DBNull, so the procedure must return a value in
                    // both outstanding columns for every row.
                    decimal NotComQty = Convert.ToDecimal(dr["NotComQty"]);
                    decimal NotComTotal = Convert.ToDecimal(dr["NotComTotal"]);
                    // A negative outstanding quantity is clamped to 0 and its size is moved to
                    // OverQty; for example, NotComQty -5 becomes NotComQty 0 and OverQty 5.
                    if (NotComQty < 0)
                    {
                        dr["NotComQty"] = 0;
                        dr["OverQty"] = -NotComQty;
                    }
                    // Amounts are split the same way, independently of the quantity check.
                    if (NotComTotal < 0)
                    {
                        dr["NotComTotal"] = 0;
                        dr["OverTotal"] = -NotComTotal;
                    }
                }

                result.Data = dt;
                return result;
            };
            QueryFun<IHashObject> queryCt = delegate(IHashObject param, DbHelper task)
            {
                HashObject result = new HashObject();
                string order = GetOrderColumn(param);
                string seq = (param.GetValue("OrderSeq", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order)) ? "Desc" : string.Empty;
                string orderStr = string.Format("{0} {1}", order, seq);
                task.AddParameter("@PageNo", param.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", param.GetValue("PageSize", 15));
                task.AddParameter("@BillStartDate", param.GetValue<DateTime>("BillStartDate"));
                task.AddParameter("@BillEndDate", Utils.GetEndDate(param.GetValue<DateTime>("BillEndDate")));
                task.AddParameter("@BTypeID", param.GetValue("BTypeID", string.Empty));
                task.AddParameter("@DeptID", param.GetValue("DeptID", string.Empty));
                task.AddParameter("@ElyID", param.GetValue("ElyID", string.Empty));
                task.AddParameter("@WhsID", param.GetValue("WhsID", string.Empty));
                task.AddParameter("@GoodsNoMatch", param.GetValue("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", param.GetValue("GoodsNo", string.Empty));
                task.AddParameter("@GoodsNameMatch", param.GetValue("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", param.GetValue("GoodsName", string.Empty));

                task.AddParameter("@Model", param.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", param.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", param.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", param.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", param.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", param.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", param.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", param.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", param.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", param.GetValue("BarCodeMatch", 0));

                task.AddParameter("@SummaryMatch", param.GetValue("SummaryMatch", 0));
                task.AddParameter("@Summary", param.GetValue("Summary", string.Empty));
                task.AddParameter("@DescMatch", param.GetValue("DescMatch", 0));
                task.AddParameter("@Description", param.GetValue("Description", string.Empty));
                task.AddParameter("@RemarkMatch", param.GetValue("RemarkMatch", 0));
                task.AddParameter("@Remark", param.GetValue("Remark", string.Empty));
                task.AddParameter("@GiftStt", param.GetValue("GiftStt", 1));
                task.AddParameter("@SumParam", param.GetValue("SumParam", 0));
                task.AddParameter("@SumLevel", param.GetValue("SumLevel", 0));
                task.AddParameter("@OrderStr", orderStr);
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@IsHistory", param.GetValue("IsHistory", false));
                // 1 selects the totals variant of the procedure.
                task.AddParameter("@SumOrNot", 1);
                DataTable dt = task.ExecuteProcedure("UP_PD_BuyOrderSummary");
                Type tp = typeof(decimal);
                dt.Columns.Add(new DataColumn("OverQty", tp));
                dt.Columns.Add(new DataColumn("OverTotal", tp));
                // The same clamping must run before summing, so the NotComQty and NotComTotal
                // totals leave out negative rows and their size lands in the Over totals instead.
                foreach (DataRow dr in dt.Rows)
                {
                    decimal NotComQty = Convert.ToDecimal(dr["NotComQty"]);
                    decimal NotComTotal = Convert.ToDecimal(dr["NotComTotal"]);
                    if (NotComQty < 0)
                    {
                        dr["NotComQty"] = 0;
                        dr["OverQty"] = -NotComQty;
                    }
                    if (NotComTotal < 0)
                    {
                        dr["NotComTotal"] = 0;
                        dr["OverTotal"] = -NotComTotal;
                    }
                }
                // Compute sums over every returned row with an empty filter and skips null cells;
                // a column with no values at all yields DBNull, which is what OverQty and
                // OverTotal give when no row is over.
                result.Add("Qty", dt.Compute("Sum(Qty)", ""));
                result.Add("Total", dt.Compute("Sum(Total)", ""));
                result.Add("StopQty", dt.Compute("Sum(StopQty)", ""));
                result.Add("StopTotal", dt.Compute("Sum(StopTotal)", ""));
                result.Add("ComQty", dt.Compute("Sum(ComQty)", ""));
                result.Add("ComTotal", dt.Compute("Sum(ComTotal)", ""));
                result.Add("NotComQty", dt.Compute("Sum(NotComQty)", ""));
                result.Add("NotComTotal", dt.Compute("Sum(NotComTotal)", ""));
                result.Add("OverQty", dt.Compute("Sum(OverQty)", ""));
                result.Add("OverTotal", dt.Compute("Sum(OverTotal)", ""));
                return result;
            };
            return new GridSpPagerSource(pageParams, queryData, queryCt);
        }
        protected override void BindLimit()
        {
            // The base call must run first, because the code below casts Context["Limits"] and
            // writes into it, and that hash must not be null at that point.
            base.BindLimit();
            var limits = (IHashObject)Context["Limits"];
            // User id 1 gets the flag unconditionally; every other user is checked against limit
            // 1220210.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                Context["BuyDQ"] = true;
            }
            else
            {
                //采购订单执行汇总报表客户链接
                int limitBuyDQ = 1220210;
                Context["BuyDQ"] = D9.BLL.Login.OperatorLimit.GetLimit(limitBuyDQ);
            }
            // The flag is kept both as Context["BuyDQ"] and inside the limits hash, which is then
            // written back to Context.
            limits["BuyDQ"] = Context["BuyDQ"];
            Context["Limits"] = limits;
        }
        protected override int GetMenuId()
        {
            return 1511;
        }
        public override void InitializeQuery(Task task)
        {
        }
        /// <summary>
        /// 默认参数
        /// </summary>
        /// <returns></returns>
        private IHashObject InitQueryParam()
        {
            // Starts from the shared report defaults and overrides the keys below.
            IHashObject result = utils.ReportFilterDataBind();//获取报表默认参数
            result["GiftStt"] = 1;
            // These defaults differ from the fallbacks in DataSource, such as SumParam 1 here and
            // 0 there; those fallbacks apply only when a key is missing from the request.
            result["SumParam"] = 1;
            result["SumLevel"] = (int)SumLevel.GoodsNo;
            // By default rows are grouped by goods number and sorted by it ascending.
            result["Order"] = "GoodsNo";
            result["OrderSeq"] = (int)OrderSeq.Asc;
            //等于
            result["GoodsNoMatch"] = 1;
            result["GoodsNameMatch"] = 0;
            result["SummaryMatch"] = 0;
            result["DescMatch"] = 0;
            result["RemarkMatch"] = 0;
            result["ModelMatch"] = 0;
            result["GoodsAbbNameMatch"] = 0;
            result["BrandMatch"] = 0;
            result["SpecMatch"] = 0;
            result["BarCodeMatch"] = 0;
            return result;
        }

        public override IHashObject GetSysPlan()
        {
            return InitQueryParam();
        }

        private static string GetOrderColumn(IHashObject param)
        {
            string order = param.GetValue("Order", string.Empty);
            if (string.IsNullOrWhiteSpace(order))
            {
                return order;
            }
            order = order.Trim();
            return Regex.IsMatch(order, @"^[\w.]+$") ? order : string.Empty;
        }
    }
}
