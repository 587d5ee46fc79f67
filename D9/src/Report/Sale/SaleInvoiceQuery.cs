/*
 * Serves a sales-invoice report backed by stored procedures, with a master grid of bills and a
 * child grid of the lines of one bill. InitializeContext seeds the page context, including the
 * child grid source built by ChildDataSource, while DataSource supplies the master grid. Each grid
 * source pairs a row query that sends paging values with a totals query that repeats the same
 * filters without paging. Request keys missing from pageParams fall back to inline defaults; for
 * the dates, BillType and InvoiceState these equal the preset plan from GetSysPlan.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;
using System;
using System.Data;

namespace D9.Report.Sale
{
    /// <summary>
    /// Report page whose query runs through GridSpPagerSource delegates; no state is kept between
    /// calls beyond pageParams and Context.
    /// </summary>
    public class SaleInvoiceQuery : ReportParent
    {
        public override void InitializeContext()
        {
            // On first load ClickFlag is absent, so Context gets ClickFlag 0 and IsShowQuery true;
            // after a submitted search it is 1 and false. The same key gates the master query in
            // DataSource.
            bool ifClicked = pageParams.ContainsKey("ClickFlag");
            Context["ClickFlag"] = ifClicked ? 1 : 0;
            Context["IsShowQuery"] = !ifClicked;
            // Half of what remains after subtracting 110 from the reported client height; a height
            // of 1000 gives (1000 - 110) / 2 = 445.
            Context["ClientHeight"] = (Context.GetClientHeight(1000) - 110) / 2;
            // The second argument is the caption used when the config value is not set.
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);
            // The child grid source is built on every initialization and handed to the page
            // through the context.
            Context["ChildGridData"] = ChildDataSource(SessionManager.ConnectionString);
        }
        protected override void BindLimit()
        {
            // Base limits are bound first, then this report's own flag is added under
            // SaleInvoiceMLimit.
            base.BindLimit();
            Context["SaleInvoiceMLimit"] = OperatorLimit.GetLimit(1621410);
        }
        protected override int GetMenuId()
        {
            return 3543;
        }
        public override IPagerDataSource DataSource(string conString)
        {
            // The first delegate returns true only when the request holds ClickFlag; the second
            // returns one page of rows, the third the totals.
            return new GridSpPagerSource(this.pageParams,
            (re, task) => { return re.ContainsKey("ClickFlag"); },
            (re, task) =>
            {
                IResultData data = StructureMap.ObjectFactory.GetInstance<IResultData>();

                task.AddParameter("@PageNo", re.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue("PageSize", 15));
                // Dates travel as yyyy-MM-dd strings; without them the range runs from
                // Utils.GetCruMonthFirstDate to Utils.GetCruDate.
                task.AddParameter("@BillStartDate", re.GetValue("BillStartDate", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")));
                task.AddParameter("@BillEndDate", re.GetValue("BillEndDate", Utils.GetCruDate().ToString("yyyy-MM-dd")));
                task.AddParameter("@BTypeID", re.GetValue("BTypeID", ""));
                task.AddParameter("@DeptID", re.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue("ElyID", ""));
                task.AddParameter("@BillCode", re.GetValue("BillCode", ""));
                // The default 9 means every bill type and every invoice state, per the codes
                // listed in GetSysPlan.
                task.AddParameter("@BillType", re.GetValue("BillType", 9));
                task.AddParameter("@InvoiceState", re.GetValue("InvoiceState", 9));
                task.AddParameter("@GoodsNoMatch", re.GetValue("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", re.GetValue("GoodsNo", ""));
                task.AddParameter("@GoodsNameMatch", re.GetValue("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue("GoodsName", ""));
                task.AddParameter("@SummaryMatch", re.GetValue("SummaryMatch", 0));
                task.AddParameter("@Summary", re.GetValue("Summary", ""));
                task.AddParameter("@DescriptionMatch", re.GetValue("DescriptionMatch", 0));
                task.AddParameter("@Description", re.GetValue("Description", ""));
                // An unset price or total bound is passed as null rather than 0.
                task.AddParameter("@PriceStart", re.GetValue<decimal?>("PriceStart", null));
                task.AddParameter("@PriceEnd", re.GetValue<decimal?>("PriceEnd", null));
                task.AddParameter("@TotalStart", re.GetValue<decimal?>("TotalStart", null));
                task.AddParameter("@TotalEnd", re.GetValue<decimal?>("TotalEnd", null));
                task.AddParameter("@IsShowRed", re.GetValue("IsShowRed", 0));
                task.AddParameter("@IsHistory", re.GetValue("IsHistory", 0));
                // The operator id is read from the session, never from the request parameters.
                task.AddParameter("@OperatorID", SessionManager.UserID);

                data.Data = task.ExecuteProcedure("UP_PD_QuerySaleInvoice");
                return data;
            },
            (re, task) =>
            {
                HashObject hash = new HashObject();
                // Same filters as the row query minus PageNo and PageSize; a filter added to one
                // list must be added to the other, or the totals stop matching the rows.
                task.AddParameter("@BillStartDate", re.GetValue("BillStartDate", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")));
                task.AddParameter("@BillEndDate", re.GetValue("BillEndDate", Utils.GetCruDate().ToString("yyyy-MM-dd")));
                task.AddParameter("@BTypeID", re.GetValue("BTypeID", ""));
                task.AddParameter("@DeptID", re.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue("ElyID", ""));
                task.AddParameter("@BillCode", re.GetValue("BillCode", ""));
                task.AddParameter("@BillType", re.GetValue("BillType", 9));
                task.AddParameter("@InvoiceState", re.GetValue("InvoiceState", 9));
                task.AddParameter("@GoodsNoMatch", re.GetValue("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", re.GetValue("GoodsNo", ""));
                task.AddParameter("@GoodsNameMatch", re.GetValue("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue("GoodsName", ""));
                task.AddParameter("@SummaryMatch", re.GetValue("SummaryMatch", 0));
                task.AddParameter("@Summary", re.GetValue("Summary", ""));
                task.AddParameter("@DescriptionMatch", re.GetValue("DescriptionMatch", 0));
                task.AddParameter("@Description", re.GetValue("Description", ""));
                task.AddParameter("@PriceStart", re.GetValue<decimal?>("PriceStart", null));
                task.AddParameter("@PriceEnd", re.GetValue<decimal?>("PriceEnd", null));
                task.AddParameter("@TotalStart", re.GetValue<decimal?>("TotalStart", null));
                task.AddParameter("@TotalEnd", re.GetValue<decimal?>("TotalEnd", null));
                task.AddParameter("@IsShowRed", re.GetValue("IsShowRed", 0));
                task.AddParameter("@IsHistory", re.GetValue("IsHistory", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                var dt = task.ExecuteProcedure("UP_PD_QuerySISum");
                // Expects at least one row back. A zero sum is stored as null instead of 0:
                // InvoiceTotal 0 becomes null, while 125.50 is kept as returned.
                hash.Add("Total", Convert.ToDecimal(dt.Rows[0]["Total"]) == 0m ? null : dt.Rows[0]["Total"]);
                hash.Add("InvoiceTotal", Convert.ToDecimal(dt.Rows[0]["InvoiceTotal"]) == 0m ? null : dt.Rows[0]["InvoiceTotal"]);
                hash.Add("NoInvoiceTotal", Convert.ToDecimal(dt.Rows[0]["NoInvoiceTotal"]) == 0m ? null : dt.Rows[0]["NoInvoiceTotal"]);
                return hash;
            });
        }

        /// <summary>
        /// Detail grid for a single bill; it has no run-condition delegate and relies on BillNo
        /// instead.
        /// </summary>
        public IPagerDataSource ChildDataSource(string conString)
        {
            return new GridSpPagerSource(this.pageParams,
            (re, task) =>
            {
                IResultData data = StructureMap.ObjectFactory.GetInstance<IResultData>();
                // A missing BillNo, or 0, returns an empty DataTable without calling the
                // procedure.
                if (re.GetValue("BillNo", 0) == 0)
                {
                    data.Data = new DataTable();
                    return data;
                }
                task.AddParameter("@PageNo", re.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue("PageSize", 15));
                task.AddParameter("@BillNo", re.GetValue("BillNo", 0));
                task.AddParameter("@BillTypeID", re.GetValue("BillTypeID", 201));

                data.Data = task.ExecuteProcedure("UP_PD_QuerySaleInvoiceDetail");
                return data;
            },
            (re, task) =>
            {
                HashObject hash = new HashObject();
                // This totals query has no BillNo guard, so it also runs with BillNo 0 and still
                // needs a row back.
                task.AddParameter("@BillNo", re.GetValue("BillNo", 0));
                task.AddParameter("@BillTypeID", re.GetValue("BillTypeID", 201));
                var dt = task.ExecuteProcedure("UP_PD_QuerySIDSum");
                hash.Add("InvoiceTotal", Convert.ToDecimal(dt.Rows[0]["InvoiceTotal"]) == 0m ? null : dt.Rows[0]["InvoiceTotal"]);
                hash.Add("NoInvoiceTotal", Convert.ToDecimal(dt.Rows[0]["NoInvoiceTotal"]) == 0m ? null : dt.Rows[0]["NoInvoiceTotal"]);
                return hash;
            });
        }

        /// <summary>
        /// Nothing to prepare; every parameter is added inside the grid delegates.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }
        /// <summary>
        /// Preset filter values for the form; GoodsNoMatch is 1 here, while DataSource falls back
        /// to 0 when that key is missing.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            HashObject hash = new HashObject();
            hash["BillStartDate"] = Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd");
            hash["BillEndDate"] = Utils.GetCruDate().ToString("yyyy-MM-dd");
            hash["BillType"] = 9;//0: 销售单1: 销售退货2: 零售发票3: 零售退货4: 批发订单5: 批发订单退货6: 商场扣点7: 联销发票9: 全部
            hash["InvoiceState"] = 9;//0：未开票  1：部分开票2：已开票9：全部
            hash["GoodsNoMatch"] = 1;//0 左，1全，2右
            hash["GoodsNameMatch"] = 0;//0 左，1全，2右
            hash["SummaryMatch"] = 0;//0 左，1全，2右
            hash["DescriptionMatch"] = 0;//0 左，1全，2右
           
            return hash;
        }
    }
}
