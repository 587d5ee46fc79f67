/*
 * Builds a paged buy-and-return report from the stored procedure UP_PD_BuyBackList. DataSource
 * hands GridSpPagerSource two callbacks that read the same filters from the request object re. The
 * first callback runs the procedure with @SumOrNot 0 and returns the page rows wrapped in an
 * IResultData. The second runs it with @SumOrNot 1 and turns the first result row into a hash of
 * totals. GetSysPlan supplies the default filter values a new query starts with, and
 * InitializeContext publishes a limit lookup under "ViewLimit".
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.Interface.Model;
using D9.SQLMapper;
using StructureMap;
using System;
using System.Data;
using System.Data.Common;
namespace D9.Report.Buy
{
    /// <summary>
    /// Fills the ReportParent hooks for this report: context, data source, query setup, default
    /// plan and menu id.
    /// </summary>
    public class BuyBackReport : ReportParent
    {
        public override void InitializeContext()
        {
            // Stores whatever OperatorLimit.GetLimit returns for this fixed code, so later report
            // code can read it from Context by the key "ViewLimit".
            this.Context["ViewLimit"] = OperatorLimit.GetLimit(1220410);
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // Each callback receives the request values as re and a task that collects named
            // parameters before ExecuteProcedure runs. Every GetValue call falls back to its
            // second argument when the request lacks the key.
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                IResultData res = ObjectFactory.GetInstance<IResultData>();
                // Paging falls back to page 1 with 15 rows per page.
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                // @DateType is always sent as 0. The request's own DateType is used only to adjust
                // the end date below.
                task.AddParameter("@DateType", 0);
                // With no BillStartDate in the request, the start date comes from
                // Utils.getRepDate('B'); the end date below uses 'E' the same way.
                task.AddParameter("@BeginDate", re.GetValue<DateTime>("BillStartDate", Utils.getRepDate('B')));
                // Utils.DoEndDate gets the chosen end date together with the request's DateType
                // (default 0), and its result becomes @EndDate.
                task.AddParameter("@EndDate", Utils.DoEndDate(re.GetValue<DateTime>("BillEndDate", Utils.getRepDate('E')), re.GetValue<int>("DateType", 0)));
                // The ID filters fall back to empty strings, which are passed to the procedure
                // unchanged.
                task.AddParameter("@BTypeID", re.GetValue<String>("BTypeID", ""));
                task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                task.AddParameter("@CreatorID", re.GetValue<string>("CreatorID", ""));
                task.AddParameter("@WhsID", re.GetValue<string>("WhsID", ""));
                task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", ""));
                // Each text filter is paired with a ...Match integer that is passed through as
                // given and falls back to 0. The procedure decides what each value means.
                task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", ""));
                task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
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
                task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));
                task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Description", re.GetValue<string>("Description", ""));
                task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@Remark", re.GetValue<string>("Remark", ""));
                task.AddParameter("@RemarkMatch", re.GetValue<int>("RemarkMatch", 0));
                task.AddParameter("@IsGift", re.GetValue<int>("IsGift", 0));
                // Grouping falls back to SumType 1 and SumLayer 6. Sorting falls back to GoodsNo
                // first and BackRate second, with both ascending flags at 1.
                task.AddParameter("@SumType", re.GetValue<int>("SumType", 1));
                task.AddParameter("@SumLayer", re.GetValue<int>("SumLayer", 6));
                task.AddParameter("@OrderFirst", re.GetValue<string>("OrderFirst", "GoodsNo"));
                task.AddParameter("@AscFirst", re.GetValue<int>("AscFirst", 1));
                task.AddParameter("@OrderAgain", re.GetValue<string>("OrderAgain", "BackRate"));
                task.AddParameter("@AscAgain", re.GetValue<int>("AscAgain", 1));
                // The operator comes from the logged-in session user, not from the request, so a
                // client cannot choose it.
                task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                task.AddParameter("@IsContainDiscountTotal", re.GetValue<int>("IsContainDiscountTotal", 0));
                // 0 selects the row listing; the totals callback sends 1 to the same procedure.
                task.AddParameter("@SumOrNot", 0);
                // IsSuccess is set before the call. If ExecuteProcedure throws, the exception
                // leaves the callback and res is never returned.
                res.IsSuccess = true;
                res.Data = task.ExecuteProcedure("UP_PD_BuyBackList");
                return res;
            }, (re, task) =>
            {
                // The totals callback repeats the row callback's parameter list. The totals
                // describe the same rows only while both lists send the same values, so a filter
                // added to one callback must also be added to the other.
                IHashObject hash = new HashObject();
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@DateType", 0);
                task.AddParameter("@BeginDate", re.GetValue<DateTime>("BillStartDate", Utils.getRepDate('B')));
                task.AddParameter("@EndDate", Utils.DoEndDate(re.GetValue<DateTime>("BillEndDate", Utils.getRepDate('E')), re.GetValue<int>("DateType", 0)));
                task.AddParameter("@BTypeID", re.GetValue<String>("BTypeID", ""));
                task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                task.AddParameter("@CreatorID", re.GetValue<string>("CreatorID", ""));
                task.AddParameter("@WhsID", re.GetValue<string>("WhsID", ""));
                task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", ""));
                task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", ""));
                task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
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
                task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));
                task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Description", re.GetValue<string>("Description", ""));
                task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@Remark", re.GetValue<string>("Remark", ""));
                task.AddParameter("@RemarkMatch", re.GetValue<int>("RemarkMatch", 0));
                task.AddParameter("@IsGift", re.GetValue<int>("IsGift", 0));
                task.AddParameter("@SumType", re.GetValue<int>("SumType", 1));
                task.AddParameter("@SumLayer", re.GetValue<int>("SumLayer", 6));
                task.AddParameter("@OrderFirst", re.GetValue<string>("OrderFirst", "GoodsNo"));
                task.AddParameter("@AscFirst", re.GetValue<int>("AscFirst", 1));
                task.AddParameter("@OrderAgain", re.GetValue<string>("OrderAgain", "BackRate"));
                task.AddParameter("@AscAgain", re.GetValue<int>("AscAgain", 1));
                task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                task.AddParameter("@IsContainDiscountTotal", re.GetValue<int>("IsContainDiscountTotal", 0));
                // 1 asks the procedure for the summary result that the lines below read.
                task.AddParameter("@SumOrNot", 1);
                // Only Rows[0] is read. If the table has no rows, this indexing throws, and a
                // DBNull cell makes Convert.ToDecimal throw InvalidCastException.
                DataTable resTable = task.ExecuteProcedure("UP_PD_BuyBackList");
                // A zero total is stored as null; any other value keeps the original cell object.
                // For example, a BuyQty of 0 becomes null, while 12.5 stays 12.5.
                hash.Add("BuyQty", Convert.ToDecimal(resTable.Rows[0]["BuyQty"]) == 0 ? null : resTable.Rows[0]["BuyQty"]);
                hash.Add("BuyTotal", Convert.ToDecimal(resTable.Rows[0]["BuyTotal"]) == 0 ? null : resTable.Rows[0]["BuyTotal"]);
                hash.Add("BackQty", Convert.ToDecimal(resTable.Rows[0]["BackQty"]) == 0 ? null : resTable.Rows[0]["BackQty"]);
                hash.Add("BackTotal", Convert.ToDecimal(resTable.Rows[0]["BackTotal"]) == 0 ? null : resTable.Rows[0]["BackTotal"]);
                hash.Add("InStockQty", Convert.ToDecimal(resTable.Rows[0]["InStockQty"]) == 0 ? null : resTable.Rows[0]["InStockQty"]);
                hash.Add("InStockTotal", Convert.ToDecimal(resTable.Rows[0]["InStockTotal"]) == 0 ? null : resTable.Rows[0]["InStockTotal"]);
                hash.Add("BuyTaxTotal", Convert.ToDecimal(resTable.Rows[0]["BuyTaxTotal"]) == 0 ? null : resTable.Rows[0]["BuyTaxTotal"]);
                hash.Add("BackTaxTotal", Convert.ToDecimal(resTable.Rows[0]["BackTaxTotal"]) == 0 ? null : resTable.Rows[0]["BackTaxTotal"]);
                // The four discount keys exist only when the request sends IsContainDiscountTotal
                // = 1, the same flag passed to the procedure above. Otherwise the hash holds just
                // the eight keys above.
                if (re.GetValue<int>("IsContainDiscountTotal", 0) == 1)
                {
                    hash.Add("BuyDiscountTotal", Convert.ToDecimal(resTable.Rows[0]["BuyDiscountTotal"]) == 0 ? null : resTable.Rows[0]["BuyDiscountTotal"]);
                    hash.Add("BuyTotalByDiscount", Convert.ToDecimal(resTable.Rows[0]["BuyTotalByDiscount"]) == 0 ? null : resTable.Rows[0]["BuyTotalByDiscount"]);
                    hash.Add("BackDiscountTotal", Convert.ToDecimal(resTable.Rows[0]["BackDiscountTotal"]) == 0 ? null : resTable.Rows[0]["BackDiscountTotal"]);
                    hash.Add("BackTotalByDiscount", Convert.ToDecimal(resTable.Rows[0]["BackTotalByDiscount"]) == 0 ? null : resTable.Rows[0]["BackTotalByDiscount"]);
                }
                return hash;
            });
        }

        /// <summary>
        /// Adds nothing to the task; all parameters are added inside the DataSource callbacks.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }

        /// <summary>
        /// Default plan whose dates, sort fields, grouping and most Match flags equal the
        /// callbacks' fallbacks. GoodsNoMatch is 1 here, while the callbacks fall back to 0 when
        /// the request lacks it.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            IHashObject model = new HashObject();
            model["BillStartDate"] = Utils.getRepDate('B');
            model["BillEndDate"] = Utils.getRepDate('E');
            model["DateType"] = 0;
            model["GoodsNoMatch"] = 1;
            model["GoodsNameMatch"] = 0;
            model["SumType"] = 1;
            model["SumLayer"] = 6;
            model["OrderFirst"] = "GoodsNo";
            model["OrderAgain"] = "BackRate";
            model["AscFirst"] = 1;
            model["AscAgain"] = 1;
            model["ModelMatch"] = 0;
            model["GoodsAbbNameMatch"] = 0;
            model["BrandMatch"] = 0;
            model["SpecMatch"] = 0;
            model["BarCodeMatch"] = 0;
            model["SummaryMatch"] = 0;
            model["DescriptionMatch"] = 0;
            model["RemarkMatch"] = 0;
            model["IsGift"] = 0;
            return model;
        }

        /// <summary>
        /// Reports the fixed value 1506 to the base class through this override.
        /// </summary>
        protected override int GetMenuId()
        {
            return 1506;
        }
    }
}
