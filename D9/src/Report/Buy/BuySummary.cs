/*
 * Backs a buy-summary report page that requires login: it publishes permission limits, a
 * history-data setting and a formula to the page, supplies a default query plan, and feeds a paged
 * grid from one stored procedure. DataSource gives the pager two callbacks that send the same
 * filter set to UP_PD_QueryBuySummaryList. One sends @SumOrNot 0 for the page of rows and the
 * other sends @SumOrNot 1 for the totals row. Missing request values fall back to defaults inside
 * each callback, so both callbacks must send exactly the same parameters or the totals will
 * describe a different set than the rows.
 */
using System;

namespace D9.Report.Buy
{
    [Galbenia.Web.Script.NeedLogin]
    public class BuySummary : ReportParent
    {
        /// <summary>
        /// Runs when the page context is built. It stores two operator limits, looked up by numeric
        /// id, and the AllowQueryHisData setting (read with false as its default) in Context, then
        /// sends formula 1004 to the client.
        /// </summary>
        public override void InitializeContext()
        {
            Context["ViewLimit"] = D9.BLL.Login.OperatorLimit.GetLimit(1220410);
            Context["CostLimit"] = D9.BLL.Login.OperatorLimit.GetLimit(1131610);
            Context["AllowQueryHisData"] = D9.BLL.SysSet.ConfigData.GeteValue(D9.Model.ConfigKey.AllowQueryHisData, false);
            var formula = GetFormula(1004);
            AddClientContext("formula", formula, true);
        }
        /// <summary>
        /// Builds the default plan. The date range runs from the start of the current month to
        /// whatever Utils.GetEndDate returns for today, and both in and out buy bills are included.
        /// Among the match flags only GoodsNoMatch is on. The DataSource callbacks use their own
        /// defaults for missing keys, and some differ from this plan (GoodsNoMatch 0 vs 1,
        /// CollectType1 0 vs 1, Layer1 0 vs 6, OrderType1 0 vs 3), so changing one does not change
        /// the other.
        /// </summary>
        public override Galbenia.Web.Script.IHashObject GetSysPlan()
        {
            Galbenia.Web.Script.HashObject plan = new Galbenia.Web.Script.HashObject();
            plan["BillDateType"] = (int)BillDateType.BillDate;
            // Built from today's year and month with day 1 and no time part; run on the 17th, this
            // gives the 1st of that month at 00:00.
            plan["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            plan["BillEndDate"] = Utils.GetEndDate(DateTime.Now.Date);
            plan["BuyBillIn"] = 1;
            plan["BuyBillOut"] = 1;
            plan["GoodsNoMatch"] = 1;
            plan["GoodsNameMatch"] = 0;

            plan["SummaryMatch"] = 0;
            plan["DescriptionMatch"] = 0;
            plan["RemarkMatch"] = 0;
            plan["GiftState"] = 9;
            plan["CollectType1"] = 1;
            plan["Layer1"] = 6;
            plan["OrderType1"] = 3;
            plan["OrderSeq1"] = (int)OrderSeq.Asc;
            plan["ModelMatch"] = 0;
            plan["GoodsAbbNameMatch"] = 0;
            plan["BrandMatch"] = 0;
            plan["SpecMatch"] = 0;
            plan["BarCodeMatch"] = 0;
            return plan;
        }
        public override Galbenia.Web.Script.IPagerDataSource DataSource(string conString)
        {
            // GridSpPagerSource receives the current pageParams and two callbacks. Each callback
            // gets the request values as re and a task that collects parameters and runs the
            // procedure. The first returns the page rows wrapped in IResultData, and the second
            // returns a hash of column totals.
            return new D9.BLL.GridSpPagerSource(pageParams,
                new D9.BLL.QueryFun<Interface.Model.IResultData>(
                    (re, task) =>
                    {
                        // A new IResultData is resolved from the StructureMap container on every
                        // call of this callback.
                        var r = StructureMap.ObjectFactory.GetInstance<Interface.Model.IResultData>();
                        //当为执行存储过程的时候，可以修改次数，这个是用于处理比较多数据的时候出现超时的情况。默认设置是为600
                        task.CommandTimeout = 600;

                        // PageNo and PageSize default to 1 and 15 when the request omits them.
                        task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                        task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));

                        task.AddParameter("@BillDateType", re.GetValue<int>("BillDateType", (int)BillDateType.BillDate));
                        task.AddParameter("@BillStartDate", re.GetValue<DateTime>("BillStartDate", DateTime.Now.Date));
                        // Only the BillDate type passes the end date as given. Any other type
                        // sends it one second later, so an end of 23:59:59 becomes midnight of the
                        // next day. The condition reads BillDateType again with the same default
                        // as above, so a missing value counts as BillDate.
                        if (re.GetValue<int>("BillDateType", (int)BillDateType.BillDate) == (int)BillDateType.BillDate)
                            task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date));
                        else
                            task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date).AddSeconds(1));

                        task.AddParameter("@BuyBillIn", re.GetValue<int>("BuyBillIn", 1));
                        task.AddParameter("@BuyBillOut", re.GetValue<int>("BuyBillOut", 1));
                        // ID filters that are not given are sent as empty strings, not DBNull.
                        task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));
                        task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                        task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                        task.AddParameter("@CreatorID", re.GetValue<string>("CreatorID", ""));
                        task.AddParameter("@WhsID", re.GetValue<string>("WhsID", ""));
                        task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", ""));

                        // Each text filter travels with its own Match flag, which defaults to 0.
                        // The two are sent independently, so the text is passed even when its flag
                        // is 0.
                        task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", 0));
                        task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", ""));
                        task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
                        task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", ""));

                        task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                        task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                        task.AddParameter("@GoodsAbbName", re.GetValue<string>("GoodsAbbName", string.Empty));
                        task.AddParameter("@GoodsAbbNameMatch", re.GetValue<int>("GoodsAbbNameMatch", 0));
                        task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                        task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                        task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                        task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                        task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                        task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));

                        task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                        task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));
                        task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                        task.AddParameter("@Description", re.GetValue<string>("Description", ""));
                        task.AddParameter("@RemarkMatch", re.GetValue<int>("RemarkMatch", 0));
                        task.AddParameter("@Remark", re.GetValue<string>("Remark", ""));

                        // GiftState defaults to 9 and BillState to 0, the same defaults the totals
                        // callback uses.
                        task.AddParameter("@GiftState", re.GetValue<int>("GiftState", 9));
                        task.AddParameter("@BillState", re.GetValue<int>("BillState", 0));

                        // Two grouping levels (CollectType/Layer) and two sort keys
                        // (OrderType/OrderSeq) go to the procedure. The second level and sort key
                        // default to 0 and are not set by GetSysPlan.
                        task.AddParameter("@CollectType1", re.GetValue<int>("CollectType1", 0));
                        task.AddParameter("@Layer1", re.GetValue<int>("Layer1", 0));

                        task.AddParameter("@CollectType2", re.GetValue<int>("CollectType2", 0));
                        task.AddParameter("@Layer2", re.GetValue<int>("Layer2", 0));

                        task.AddParameter("@OrderType1", re.GetValue<int>("OrderType1", 0));
                        task.AddParameter("@OrderSeq1", re.GetValue<int>("OrderSeq1", 1));
                        task.AddParameter("@OrderType2", re.GetValue<int>("OrderType2", 0));
                        task.AddParameter("@OrderSeq2", re.GetValue<int>("OrderSeq2", 1));

                        task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                        // The operator id is taken from the server-side session rather than from
                        // re.
                        task.AddParameter("@OperatorID", D9.BLL.SessionManager.UserID);
                        
                        task.AddParameter("@IsContainDiscountTotal", re.GetValue<int>("IsContainDiscountTotal", 0));
                        // 0 requests the detail page. The totals callback sends 1 to the same
                        // procedure with otherwise identical parameters.
                        task.AddParameter("@SumOrNot", 0);

                        // Set before the call; if ExecuteProcedure throws, the exception leaves
                        // the callback and r is never returned.
                        r.IsSuccess = true;
                        var d = task.ExecuteProcedure("UP_PD_QueryBuySummaryList");
                        // When the result has a Unit column, the table is replaced by whatever
                        // Utils.ConvfactorData returns. The checks below and the grid then use
                        // that converted table.
                        if (d.Columns.Contains("Unit"))
                        {
                            d = Utils.ConvfactorData(d);
                        }
                        // A result of exactly one row whose BSQty is DBNull is treated as no data
                        // and replaced by a new empty table with no columns, so the grid shows
                        // nothing instead of a blank line. This check runs after the conversion
                        // above, so the converted table must still have a BSQty column, or IsNull
                        // throws.
                        if (d.Rows.Count == 1 && d.Rows[0].IsNull("BSQty"))
                        {
                            d = new System.Data.DataTable();
                        }
                        r.Data = d;
                        return r;
                    }
                    ),
                new D9.BLL.QueryFun<Galbenia.Web.Script.IHashObject>(
                    (re, task) =>
                    {
                        // Collects the totals that this callback returns to the pager.
                        var sumResult = new Galbenia.Web.Script.HashObject();
                        // Same 600-second timeout as the row query.
                        task.CommandTimeout = 600;

                        // Paging values are sent here too, because both modes take the same
                        // parameter list. Keep this block in step with the row callback.
                        task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                        task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));

                        task.AddParameter("@BillDateType", re.GetValue<int>("BillDateType", (int)BillDateType.BillDate));
                        task.AddParameter("@BillStartDate", re.GetValue<DateTime>("BillStartDate", DateTime.Now.Date));
                        if (re.GetValue<int>("BillDateType", (int)BillDateType.BillDate) == (int)BillDateType.BillDate)
                            task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date));
                        else
                            task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date).AddSeconds(1));

                        task.AddParameter("@BuyBillIn", re.GetValue<int>("BuyBillIn", 1));
                        task.AddParameter("@BuyBillOut", re.GetValue<int>("BuyBillOut", 1));
                        task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));
                        task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                        task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                        task.AddParameter("@CreatorID", re.GetValue<string>("CreatorID", ""));
                        task.AddParameter("@WhsID", re.GetValue<string>("WhsID", ""));
                        task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", ""));

                        task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", 0));
                        task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", ""));
                        task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
                        task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", ""));

                        task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                        task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                        task.AddParameter("@GoodsAbbName", re.GetValue<string>("GoodsAbbName", string.Empty));
                        task.AddParameter("@GoodsAbbNameMatch", re.GetValue<int>("GoodsAbbNameMatch", 0));
                        task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                        task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                        task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                        task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                        task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                        task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));

                        task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                        task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));
                        task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                        task.AddParameter("@Description", re.GetValue<string>("Description", ""));
                        task.AddParameter("@RemarkMatch", re.GetValue<int>("RemarkMatch", 0));
                        task.AddParameter("@Remark", re.GetValue<string>("Remark", ""));

                        task.AddParameter("@GiftState", re.GetValue<int>("GiftState", 9));
                        task.AddParameter("@BillState", re.GetValue<int>("BillState", 0));

                        task.AddParameter("@CollectType1", re.GetValue<int>("CollectType1", 0));
                        task.AddParameter("@Layer1", re.GetValue<int>("Layer1", 0));

                        task.AddParameter("@CollectType2", re.GetValue<int>("CollectType2", 0));
                        task.AddParameter("@Layer2", re.GetValue<int>("Layer2", 0));

                        task.AddParameter("@OrderType1", re.GetValue<int>("OrderType1", 0));
                        task.AddParameter("@OrderSeq1", re.GetValue<int>("OrderSeq1", 1));
                        task.AddParameter("@OrderType2", re.GetValue<int>("OrderType2", 0));
                        task.AddParameter("@OrderSeq2", re.GetValue<int>("OrderSeq2", 1));

                        task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                        task.AddParameter("@OperatorID", D9.BLL.SessionManager.UserID);

                        task.AddParameter("@IsContainDiscountTotal", re.GetValue<int>("IsContainDiscountTotal", 0));
                        // 1 switches the procedure to its totals result, which is read from row 0
                        // below.
                        task.AddParameter("@SumOrNot", 1);
                        var sumData = task.ExecuteProcedure("UP_PD_QueryBuySummaryList");
                        // Every column read here must exist in the first row of the procedure's
                        // result and hold a number or DBNull. With no row, the indexer throws. A
                        // DBNull or zero total becomes null. Any other value
                        // keeps the original cell object rather than the converted decimal.
                        sumResult.Add("BSQty", sumData.Rows[0].IsNull("BSQty") || Convert.ToDecimal(sumData.Rows[0]["BSQty"]) == 0 ? null : sumData.Rows[0]["BSQty"]);
                        sumResult.Add("DeputyUnitQty", sumData.Rows[0].IsNull("DeputyUnitQty") || Convert.ToDecimal(sumData.Rows[0]["DeputyUnitQty"]) == 0 ? null : sumData.Rows[0]["DeputyUnitQty"]);
                        sumResult.Add("BuyTotal", sumData.Rows[0].IsNull("BuyTotal") || Convert.ToDecimal(sumData.Rows[0]["BuyTotal"]) == 0 ? null : sumData.Rows[0]["BuyTotal"]);
                        sumResult.Add("GiftQty", sumData.Rows[0].IsNull("GiftQty") || Convert.ToDecimal(sumData.Rows[0]["GiftQty"]) == 0 ? null : sumData.Rows[0]["GiftQty"]);
                        sumResult.Add("Freight", sumData.Rows[0].IsNull("Freight") || Convert.ToDecimal(sumData.Rows[0]["Freight"]) == 0 ? null : sumData.Rows[0]["Freight"]);
                        sumResult.Add("InTotal", sumData.Rows[0].IsNull("InTotal") || Convert.ToDecimal(sumData.Rows[0]["InTotal"]) == 0 ? null : sumData.Rows[0]["InTotal"]);
                        // The discount columns are read only when IsContainDiscountTotal is 1, the
                        // same value sent as @IsContainDiscountTotal. The totals result therefore
                        // needs those columns only in that case, and any other value leaves both
                        // keys out of the hash.
                        if (re.GetValue<int>("IsContainDiscountTotal", 0) == 1)
                        {
                            // As with the totals above, DBNull or zero becomes null; for example,
                            // a DiscountTotal of 0.00 is added as null rather than 0.
                            sumResult.Add("DiscountTotal", sumData.Rows[0].IsNull("DiscountTotal") || Convert.ToDecimal(sumData.Rows[0]["DiscountTotal"]) == 0 ? null : sumData.Rows[0]["DiscountTotal"]);
                            sumResult.Add("BuyTotalByDiscount", sumData.Rows[0].IsNull("BuyTotalByDiscount") || Convert.ToDecimal(sumData.Rows[0]["BuyTotalByDiscount"]) == 0 ? null : sumData.Rows[0]["BuyTotalByDiscount"]);
                        }
                        return sumResult;
                    }
                )
            );
        }
        /// <summary>
        /// Adds nothing to the task; every parameter for this report is set in the DataSource
        /// callbacks.
        /// </summary>
        public override void InitializeQuery(Galbenia.Task.Task task)
        {
        }
        /// <summary>
        /// Returns the fixed menu id 1508 for this report.
        /// </summary>
        protected override int GetMenuId()
        {
            return 1508;
        }
        /// <summary>
        /// 取对应天的结束时间
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private DateTime GetEndDate(DateTime date)
        {
            // Keeps the input's year, month and day and replaces its time with 23:59:59.997. A
            // value at 08:30 on some day gives 23:59:59.997 on that same day.
            return new DateTime(date.Year, date.Month, date.Day, 23, 59,
                                59, 997);
        }
    }
}
