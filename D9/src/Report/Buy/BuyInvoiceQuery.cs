/*
 * Builds the purchase invoice query report. InitializeContext fills page state and stores a detail
 * grid source. DataSource pages invoice rows through UP_PD_QueryBuyInvoice and totals them through
 * UP_PD_QueryBISum, and ChildDataSource does the same for one bill through
 * UP_PD_QueryBuyInvoiceDetail and UP_PD_QueryBIDSum. Every callback reads its filters from the
 * request hash with fallbacks, and GetSysPlan seeds matching defaults for dates, bill type and
 * invoice state. The ClickFlag key is shared: it sets the page's initial flags and is also the
 * condition handed to the main grid source.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Model;
using D9.Interface.Model;
using D9.BLL.SysSet;
using StructureMap;
using Galbenia.Task;
using D9.Common;



namespace D9.Report.Buy
{
    /// <summary>
    /// 购物发票查询
    /// </summary>
    public class BuyInvoiceQuery : ReportParent
    {
        public override void InitializeContext()
        {
            // ClickFlag is only tested for presence, never for its value. The same presence test
            // is the condition callback in DataSource, so the page flags and the main grid follow
            // one rule.
            bool clearQuery =pageParams.ContainsKey("ClickFlag");
            // ClickFlag is exposed as 1 or 0 and IsShowQuery as its opposite, so the query panel
            // is flagged for display exactly when the request has no ClickFlag.
            Context["ClickFlag"] = clearQuery ? 1 : 0;
            Context["IsShowQuery"] = !clearQuery;
            // Half of the client height less 110; with a height of 1000 this is (1000 - 110) / 2 =
            // 445.
            Context["ClientHeight"] = (Context.GetClientHeight(1000)-110)/2;
            // Property captions come from configuration and fall back to the literal defaults when
            // unset; PropertyM is read with no fallback.
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);
            // The detail grid source object itself goes into Context, built with the session
            // connection string.
            Context["ChildGridData"] = this.ChildDataSource(SessionManager.ConnectionString);//同个菜单拖出多个报表需要指定编号        
        }

        protected override void BindLimit()
        {
            // Base limits are bound first, then the extra BuyInvoiceMLimit flag is added from
            // permission 1621710.
            base.BindLimit();
            Context["BuyInvoiceMLimit"] = D9.BLL.Login.OperatorLimit.GetLimit(1621710);
        }

        protected override int GetMenuId()
        {
            return 3546;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // Three callbacks go to the pager source: a condition, the page query and the summary
            // query. The condition is true only when the request carries ClickFlag.
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                return re.ContainsKey("ClickFlag");
            },
            (re, task) =>
            {
                // The result wrapper is resolved from the StructureMap container rather than
                // constructed directly.
                var result = ObjectFactory.GetInstance<IResultData>();
                // Paging falls back to page 1 of 15 rows when the request omits it.
                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                // Dates go to the procedure as yyyy-MM-dd strings. The fallbacks use the same
                // Utils calls as GetSysPlan, so an unset range matches the system plan.
                task.AddParameter("@BillStartDate", re.GetValue<string>("BillStartDate", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")));//单据日期始
                task.AddParameter("@BillEndDate", re.GetValue<string>("BillEndDate", Utils.GetCruDate().ToString("yyyy-MM-dd")));//单据日期终

                task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));//往来单位比选
                task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                task.AddParameter("@BillCode", re.GetValue<string>("BillCode", ""));//单据编号精准
                // BillType and InvoiceState fall back to 9, the same value GetSysPlan seeds.
                task.AddParameter("@BillType", re.GetValue<int>("BillType", 9));//单据类型
                task.AddParameter("@InvoiceState", re.GetValue<int>("InvoiceState", 9));//发票状态
                // Each integer Match flag pairs with the text filter after it and falls back to 0.
                // GetSysPlan seeds GoodsNoMatch as 1, so this 0 applies only when the key is
                // absent from the request.
                task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", ""));//商品编号
                task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", ""));//商品名称
                task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));//摘要
                task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@Description", re.GetValue<string>("Description", ""));//备注
                // The price and amount bounds have no fallback and are read as nullable decimals,
                // so an open bound reaches the procedure as a nullable value.
                task.AddParameter("@PriceStart", re.GetValue<decimal?>("PriceStart"));//单价开始
                task.AddParameter("@PriceEnd", re.GetValue<decimal?>("PriceEnd"));//单价截止
                task.AddParameter("@TotalStart", re.GetValue<decimal?>("TotalStart"));//金额开始
                task.AddParameter("@TotalEnd", re.GetValue<decimal?>("TotalEnd"));//金额截止
                task.AddParameter("@IsShowRed", re.GetValue<int>("IsShowRed", 0));
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                // The operator id is taken from the session, not from the request parameters.
                task.AddParameter("@OperatorID", SessionManager.UserID);//当前操作人ID
                
                DataTable dt= task.ExecuteProcedure("UP_PD_QueryBuyInvoice");
                
                result.Data =dt;
                return result;
            }, (re, task) =>
            {
                // Summary callback. It repeats every filter of the page query but no paging, so
                // the totals cover all matching rows. A filter added to one callback must be added
                // to the other, or totals and rows will describe different sets.
                HashObject obj = new HashObject();
                task.AddParameter("@BillStartDate", re.GetValue<string>("BillStartDate", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")));//单据日期始
                task.AddParameter("@BillEndDate", re.GetValue<string>("BillEndDate", Utils.GetCruDate().ToString("yyyy-MM-dd")));//单据日期终
                task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));//往来单位比选
                task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                task.AddParameter("@BillCode", re.GetValue<string>("BillCode", ""));//单据编号精准
                task.AddParameter("@BillType", re.GetValue<int>("BillType", 9));//单据类型
                task.AddParameter("@InvoiceState", re.GetValue<int>("InvoiceState", 9));//发票状态
                task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", ""));//商品编号
                task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", ""));//商品名称
                task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));//摘要
                task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@Description", re.GetValue<string>("Description", ""));//备注
                task.AddParameter("@PriceStart", re.GetValue<decimal?>("PriceStart"));//单价开始
                task.AddParameter("@PriceEnd", re.GetValue<decimal?>("PriceEnd"));//单价截止
                task.AddParameter("@TotalStart", re.GetValue<decimal?>("TotalStart"));//金额开始
                task.AddParameter("@TotalEnd", re.GetValue<decimal?>("TotalEnd"));//金额截止
                task.AddParameter("@IsShowRed", re.GetValue<int>("IsShowRed", 0));
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);//当前操作人ID

                DataTable dtsum = task.ExecuteProcedure("UP_PD_QueryBISum");
                // Only the first row of the sum result is read. Each total is sent as null when it
                // equals 0, otherwise as the raw cell value.
                obj.Add("Total", Convert.ToDecimal(dtsum.Rows[0]["Total"]) == 0 ? null : dtsum.Rows[0]["Total"]);
                obj.Add("InvoiceTotal", Convert.ToDecimal(dtsum.Rows[0]["InvoiceTotal"]) == 0 ? null : dtsum.Rows[0]["InvoiceTotal"]);//已开票总额
                obj.Add("NoInvoiceTotal", Convert.ToDecimal(dtsum.Rows[0]["NoInvoiceTotal"]) == 0 ? null : dtsum.Rows[0]["NoInvoiceTotal"]);//未开票总额

                return obj;
            });
        }

        /// <summary>
        /// Detail grid for a single bill, keyed by BillNo and BillTypeID and paged like the main
        /// grid.
        /// </summary>
        public IPagerDataSource ChildDataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                var result = ObjectFactory.GetInstance<IResultData>();
                // A BillNo of 0, whether passed explicitly or absent, returns an empty DataTable
                // without calling the procedure.
                if (re.GetValue<int>("BillNo", 0) == 0)//没有保存全部查询时不查询明细
                {
                    result.Data = new System.Data.DataTable();
                    return result;
                }
                task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@BillNo", re.GetValue<int>("BillNo", 0));
                // BillTypeID falls back to 101 when absent.
                task.AddParameter("@BillTypeID", re.GetValue<int>("BillTypeID", 101));
               
                result.Data = task.ExecuteProcedure("UP_PD_QueryBuyInvoiceDetail");
                return result;
            }, (re, task) =>
            {
                // The summary callback has no BillNo guard, so it runs UP_PD_QueryBIDSum even when
                // BillNo is 0. Like the main summary, it turns zero totals into null.
                HashObject obj = new HashObject();
                task.AddParameter("@BillNo", re.GetValue<int>("BillNo", 0));
                task.AddParameter("@BillTypeID", re.GetValue<int>("BillTypeID", 101));
                DataTable dtsum = task.ExecuteProcedure("UP_PD_QueryBIDSum");
                obj.Add("InvoiceTotal", Convert.ToDecimal(dtsum.Rows[0]["InvoiceTotal"]) == 0 ? null : dtsum.Rows[0]["InvoiceTotal"]);//已开票总额
                obj.Add("NoInvoiceTotal", Convert.ToDecimal(dtsum.Rows[0]["NoInvoiceTotal"]) == 0 ? null : dtsum.Rows[0]["NoInvoiceTotal"]);//未开票总额
                return obj;
            });
        }

        public override void InitializeQuery(Galbenia.Task.Task task)
        {
           
        }

        public override IHashObject GetSysPlan()
        {
            // Default filter plan: current month up to today, bill type and invoice state 9,
            // GoodsNoMatch 1 and the other match flags 0. The query callbacks use the same date
            // and type fallbacks.
            HashObject obj = new HashObject();
            obj["BillStartDate"] = Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd");//单据日期始
            obj["BillEndDate"] = Utils.GetCruDate().ToString("yyyy-MM-dd");//单据日期终
            obj["BillType"] = 9;//单据类型
            obj["InvoiceState"] = 9;//发票状态
            obj["GoodsNoMatch"] = 1;
            obj["GoodsNameMatch"] = 0;
            obj["SummaryMatch"] = 0;
            obj["DescriptionMatch"] = 0;
            return obj;
        }
        
    }
}
