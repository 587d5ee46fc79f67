/*
 * Builds a paged sales-return report. InitializeContext stores a permission lookup in Context.
 * DataSource hands GridSpPagerSource two callbacks that read the same request values, each falling
 * back to a default when a value is missing. The first callback runs UP_PD_SaleBackList for the
 * page rows. The second runs UP_PD_SaleBackListSum and copies its first row into a footer of
 * totals. GetSysPlan supplies the starting query values, which mostly match the fallbacks used in
 * DataSource.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
using System;
using System.Data;

namespace D9.Report.Sale
{
    /// <summary>
    /// 销售退货
    /// </summary>
    public class SaleBackReport : ReportParent
    {
        /// <summary>
        /// Puts the result of OperatorLimit.GetLimit for code 1320410 into Context under
        /// "ViewLimit", so anything reading that key sees the operator's permission for this
        /// report.
        /// </summary>
        public override void InitializeContext()
        {
            Context["ViewLimit"] = OperatorLimit.GetLimit(1320410);
        }
        /// <summary>
        /// Returns a GridSpPagerSource built from pageParams and two lambdas. The first fills an
        /// IResultData with the page rows; the second returns an IHashObject of totals. Each lambda
        /// adds its own parameters to the task it is given before executing its procedure.
        /// </summary>
        public override Galbenia.Web.Script.IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                // The result object comes from the StructureMap container rather than being
                // constructed here, so its concrete type depends on the container's configuration.
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                // @DateType is always sent as 0. The request's DateType is used only on the next
                // lines, where Utils.DoEndDate adjusts the end date.
                task.AddParameter("@DateType", 0);
                // When BillStartDate is absent, the start defaults to Utils.getRepDate('B') and
                // the end defaults to getRepDate('E'). GetSysPlan uses the same calls, so a fresh
                // plan and a missing value give the same dates.
                task.AddParameter("@BeginDate", re.GetValue<DateTime>("BillStartDate", Utils.getRepDate(Convert.ToChar("B"))));
                task.AddParameter("@EndDate", Utils.DoEndDate(re.GetValue<DateTime>("BillEndDate", Utils.getRepDate(Convert.ToChar("E"))), re.GetValue<int>("DateType", 0)));
                // Missing ID filters are sent as empty strings, not null, so the procedure always
                // receives a value for every parameter.
                task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));
                task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                task.AddParameter("@CreatorID", re.GetValue<string>("CreatorID", ""));
                task.AddParameter("@WhsID", re.GetValue<string>("WhsID", ""));
                task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", ""));
                // Each text filter is paired with an int Match flag that defaults to 0 and is
                // passed through unchanged. The stored plan sets GoodsNoMatch to 1, but a request
                // without that key sends 0.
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
                // Grouping defaults: SumType 1 and SumLayer 6. These are the same values
                // GetSysPlan writes, and only the list procedure receives them.
                task.AddParameter("@SumType", re.GetValue<int>("SumType", 1));
                task.AddParameter("@SumLayer", re.GetValue<int>("SumLayer", 6));
                // Sort order: first by the column named in OrderFirst (default GoodsNo), then by
                // OrderAgain (default BackRate). Each sort has its own Asc flag, defaulting to 1.
                task.AddParameter("@OrderFirst", re.GetValue<string>("OrderFirst", "GoodsNo"));
                task.AddParameter("@AscFirst", re.GetValue<int>("AscFirst", 1));
                task.AddParameter("@OrderAgain", re.GetValue<string>("OrderAgain", "BackRate"));
                task.AddParameter("@AscAgain", re.GetValue<int>("AscAgain", 1));
                // The operator ID is taken from the logged-in session user, not from the request
                // values.
                task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));//是否含历史数据
                task.AddParameter("@IsContainDiscountTotal", re.GetValue<int>("IsContainDiscountTotal", 0));//含折后

                // IsSuccess is set to true without any check. If ExecuteProcedure throws, the
                // exception leaves the lambda and no result is returned.
                result.IsSuccess = true;
                result.Data = task.ExecuteProcedure("UP_PD_SaleBackList");
                return result;
            },
            (re, task) =>
            {
                // The footer callback repeats the list's filter parameters but omits SumType,
                // SumLayer and the ordering parameters. As a result, the totals are computed over
                // the same filtered rows regardless of grouping or sort.
                IHashObject footer = new HashObject();
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                task.AddParameter("@DateType", 0);
                task.AddParameter("@BeginDate", re.GetValue<DateTime>("BillStartDate", Utils.getRepDate(Convert.ToChar("B"))));
                task.AddParameter("@EndDate", Utils.DoEndDate(re.GetValue<DateTime>("BillEndDate", Utils.getRepDate(Convert.ToChar("E"))), re.GetValue<int>("DateType", 0)));
                task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));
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
                task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));//是否含历史数据
                task.AddParameter("@IsContainDiscountTotal", re.GetValue<int>("IsContainDiscountTotal", 0));//含折后

                // Only Rows[0] is read. If the sum procedure returns no rows, indexing Rows[0]
                // throws instead of producing an empty footer.
                DataTable table = task.ExecuteProcedure("UP_PD_SaleBackListSum");
                footer["SaleQty"] = table.Rows[0]["SaleQty"];
                footer["SaleTotal"] = table.Rows[0]["SaleTotal"];
                footer["SaleTaxTotal"] = table.Rows[0]["SaleTaxTotal"];
                footer["BackQty"] = table.Rows[0]["BackQty"];
                footer["BackTotal"] = table.Rows[0]["BackTotal"];
                footer["BackTaxTotal"] = table.Rows[0]["BackTaxTotal"];
                footer["OutStockQty"] = table.Rows[0]["OutStockQty"];
                footer["OutStockTotal"] = table.Rows[0]["OutStockTotal"];
                // The four discount columns are copied only when IsContainDiscountTotal is exactly
                // 1. For example, with 0 or a missing key the footer holds 8 keys; with 1 it holds
                // 12.
                if (re.GetValue<int>("IsContainDiscountTotal", 0) == 1)
                {
                    footer["SaleDiscountTotal"] = table.Rows[0]["SaleDiscountTotal"];
                    footer["SaleTotalByDiscount"] = table.Rows[0]["SaleTotalByDiscount"];
                    footer["BackDiscountTotal"] = table.Rows[0]["BackDiscountTotal"];
                    footer["BackTotalByDiscount"] = table.Rows[0]["BackTotalByDiscount"];
                }
                return footer;
            });
        }
        public override void InitializeQuery(Galbenia.Task.Task task)
        {
        }
        #region -- 系统报表配置 --
        /// <summary>
        /// Returns a fixed menu identifier for this report.
        /// </summary>
        protected override int GetMenuId()
        {
            return 1010;
        }
        /// <summary>
        /// Builds the default query plan. Its keys match names read by DataSource. Keys it leaves
        /// out, such as the ID filters, text filters, IsHistory and IsContainDiscountTotal, fall
        /// back to the GetValue defaults in DataSource.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            HashObject result = new HashObject();
            result["BillStartDate"] = Utils.getRepDate(Convert.ToChar("B"));
            result["BillEndDate"] = Utils.getRepDate(Convert.ToChar("E"));
            result["DateType"] = 0;
            result["GoodsNoMatch"] = 1;
            result["GoodsNameMatch"] = 0;
            result["ModelMatch"] = 0;
            result["GoodsAbbNameMatch"] = 0;
            result["BrandMatch"] = 0;
            result["SpecMatch"] = 0;
            result["BarCodeMatch"] = 0;
            result["SummaryMatch"] = 0;
            result["DescriptionMatch"] = 0;
            result["RemarkMatch"] = 0;
            result["IsGift"] = 0;
            result["SumType"] = 1;
            result["SumLayer"] = 6;
            result["OrderFirst"] = "GoodsNo";
            result["OrderAgain"] = "BackRate";
            result["AscFirst"] = 1;
            result["AscAgain"] = 1;
            return result;
        }
        #endregion
    }
}
