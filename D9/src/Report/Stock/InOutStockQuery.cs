/*
 * Serves a paged stock in/out report by passing request filter values to stored procedures.
 * DataSource gives GridSpPagerSource two callbacks: the first sends page number, page size,
 * filters, grouping and sort settings to UP_PD_QueryInOutStock and returns its table, and the
 * second sends the same filters without paging to UP_PD_QueryInOutStockSum and copies five totals
 * from its first row. GetSysPlan supplies default filter values starting at the first of the
 * current month, while InitializeContext and BindLimit store permission values in Context. Both
 * queries also carry the logged-in user's id.
 */
using System;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.Interface.Model;
using StructureMap;
using D9.Common;
namespace D9.Report.Stock
{
    [NeedLogin]
    public class InOutStockQuery : ReportParent
    {
        public override void InitializeContext()
        {
            IniForm();
        }

        /// <summary>
        /// Called from InitializeContext; it only fills Context, so it can run before any query is
        /// built.
        /// </summary>
        private void IniForm()
        {
            // Stores the operator's permission value for this numeric limit id under the CostLimit
            // key; nothing in this class reads it back.
            Context["CostLimit"] = OperatorLimit.GetLimit(1131610);
        }

        protected override void BindLimit()
        {
            // The base bindings run first, so DetailLimit is added on top of them, and a base
            // entry under the same key would be overwritten here.
            base.BindLimit();
            Context["DetailLimit"] = OperatorLimit.GetLimit(1420310);
        }

        protected override int GetMenuId()
        {
            // Fixed menu id handed to ReportParent; each report class returns its own value, and
            // JXCSumQuery returns 2013.
            return 2012;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // The first callback receives the page number and size and returns rows; the second
            // gets no paging values and returns a HashObject of totals.
            return new GridSpPagerSource(pageParams, (param, task) =>
                 {
                     IResultData result = ObjectFactory.GetInstance<IResultData>();
                     // Only this callback raises CommandTimeout, to 1500; the totals callback
                     // keeps whatever timeout the task already has.
                     task.CommandTimeout = 1500;
                     task.AddParameter("@pageNo", param.GetValue("PageNo", 1));
                     task.AddParameter("@pageSize", param.GetValue("PageSize", 15));
                     // With no BillStartDate in the request, the fallback is the first day of the
                     // current month: on the 15th, AddDays(-15 + 1) moves back 14 days to the 1st.
                     // ToString() makes it a culture-formatted string, while GetSysPlan stores
                     // DateTime values.
                     task.AddParameter("@BeginDate", param.GetValue("BillStartDate",DateTime.Now.Date.AddDays(-DateTime.Now.Day+1).ToString()));
                     // The fallback end is today at midnight, whereas GetSysPlan's BillEndDate is
                     // DateTime.Now including the time of day.
                     task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date.ToString()));
                     // The ID filters fall back to an empty string when the request omits them.
                     task.AddParameter("@BillTypeID", param.GetValue("BillTypeID", ""));
                     task.AddParameter("@BTypeID", param.GetValue("BTypeID", ""));
                     task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                     task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                     task.AddParameter("@CreatorID", param.GetValue("CreatorID", ""));
                     task.AddParameter("@WhsID", param.GetValue("WhsID", ""));
                     task.AddParameter("@InWhsID", param.GetValue("InWhsID", ""));
                     task.AddParameter("@OutWhsID", param.GetValue("OutWhsID", ""));
                     // The request key GoodsID feeds the procedure parameter @PtypeID, so renaming
                     // either side alone breaks the mapping.
                     task.AddParameter("@PtypeID", param.GetValue("GoodsID", ""));
                     // Each text filter is sent with a companion ...Match integer that defaults to
                     // 0; the procedure decides how each pair is applied.
                     task.AddParameter("@Model", param.GetValue("Model", string.Empty));
                     task.AddParameter("@ModelMatch", param.GetValue("ModelMatch", 0));
                     task.AddParameter("@AbbName", param.GetValue("AbbName", string.Empty));
                     task.AddParameter("@AbbNameMatch", param.GetValue("AbbNameMatch", 0));
                     task.AddParameter("@Brand", param.GetValue("Brand", string.Empty));
                     task.AddParameter("@BrandMatch", param.GetValue("BrandMatch", 0));
                     task.AddParameter("@Spec", param.GetValue("Spec", string.Empty));
                     task.AddParameter("@SpecMatch", param.GetValue("SpecMatch", 0));
                     task.AddParameter("@BarCode", param.GetValue("BarCode", string.Empty));
                     task.AddParameter("@BarCodeMatch", param.GetValue("BarCodeMatch", 0));
                     // Summary, Description and Remark each carry a ...Type integer that defaults
                     // to 0 in this callback.
                     task.AddParameter("@Summary", param.GetValue("Summary", ""));
                     task.AddParameter("@SummaryType", param.GetValue("SummaryType", 0));
                     task.AddParameter("@Description", param.GetValue("Description", ""));
                     task.AddParameter("@DescriptionType", param.GetValue("DescriptionType", 0));
                     task.AddParameter("@Remark", param.GetValue("Remark", ""));
                     task.AddParameter("@RemarkType", param.GetValue("RemarkType", 0));
                     // Two grouping levels (CollectType/Layer) and two sort keys
                     // (OrderType/OrderSeq) are passed as given; the defaults use type 1 at layer
                     // 6 and sort by BillName, then by GoodsNo.
                     task.AddParameter("@CollectType1", param.GetValue("CollectType1", 1));
                     task.AddParameter("@Layer1", param.GetValue("Layer1", 6));
                     task.AddParameter("@CollectType2", param.GetValue("CollectType2", 1));
                     task.AddParameter("@Layer2", param.GetValue("Layer2", 6));
                     task.AddParameter("@OrderType1", param.GetValue("OrderType1", "BillName"));
                     task.AddParameter("@OrderSeq1", param.GetValue("OrderSeq1", 1));
                     task.AddParameter("@OrderType2", param.GetValue("OrderType2", "GoodsNo"));
                     task.AddParameter("@OrderSeq2", param.GetValue("OrderSeq2", 1));
                     // The operator id comes from the login session, not from request parameters;
                     // a null login user would throw a NullReferenceException on UserId.
                     task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                     task.AddParameter("@IsHistory", param.GetValue("IsHistory",0));
                     // The whole returned table becomes the page data; choosing the page is left
                     // to the procedure, which receives @pageNo and @pageSize.
                     DataTable dt= task.ExecuteProcedure("UP_PD_QueryInOutStock");
                     result.Data = dt;
                     return result;
                 },
                (param, task) =>
                 {
                     IResultData result = ObjectFactory.GetInstance<IResultData>();

                     HashObject data = new HashObject();
                     // These are the same filters as in the page query, but nothing here depends
                     // on the page, grouping or sort settings.
                     task.AddParameter("@BeginDate", param.GetValue("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day+1).ToString()));
                     task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date.ToString()));
                     task.AddParameter("@BillTypeID", param.GetValue("BillTypeID", ""));
                     task.AddParameter("@BTypeID", param.GetValue("BTypeID", ""));
                     task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                     task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                     task.AddParameter("@CreatorID", param.GetValue("CreatorID", ""));
                     task.AddParameter("@WhsID", param.GetValue("WhsID", ""));
                     task.AddParameter("@InWhsID", param.GetValue("InWhsID", ""));
                     task.AddParameter("@OutWhsID", param.GetValue("OutWhsID", ""));
                     task.AddParameter("@PtypeID", param.GetValue("GoodsID", ""));
                     task.AddParameter("@Model", param.GetValue("Model", string.Empty));
                     task.AddParameter("@ModelMatch", param.GetValue("ModelMatch", 0));
                     task.AddParameter("@AbbName", param.GetValue("AbbName", string.Empty));
                     task.AddParameter("@AbbNameMatch", param.GetValue("AbbNameMatch", 0));
                     task.AddParameter("@Brand", param.GetValue("Brand", string.Empty));
                     task.AddParameter("@BrandMatch", param.GetValue("BrandMatch", 0));
                     task.AddParameter("@Spec", param.GetValue("Spec", string.Empty));
                     task.AddParameter("@SpecMatch", param.GetValue("SpecMatch", 0));
                     task.AddParameter("@BarCode", param.GetValue("BarCode", string.Empty));
                     task.AddParameter("@BarCodeMatch", param.GetValue("BarCodeMatch", 0));
                     task.AddParameter("@Summary", param.GetValue("Summary", ""));
                     task.AddParameter("@SummaryType", param.GetValue("SummaryType", 1));
                     task.AddParameter("@Description", param.GetValue("Description", ""));
                     task.AddParameter("@DescriptionType", param.GetValue("DescriptionType", 1));
                     task.AddParameter("@Remark", param.GetValue("Remark", ""));
                     task.AddParameter("@RemarkType", param.GetValue("RemarkType", 1));
                    
                    
                     // The operator id again comes from the session user.
                     task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                     task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));
                     // Only the first row is read, so an empty result table makes Rows[0] throw. A
                     // missing column makes the DataRow indexer throw ArgumentException, and
                     // values are copied as stored objects, so DBNull passes through.
                     DataTable dt = task.ExecuteProcedure("UP_PD_QueryInOutStockSum");
                     data.Add("InStockQty", dt.Rows[0]["InStockQty"]);
                     data.Add("OutStockQty", dt.Rows[0]["OutStockQty"]);
                     data.Add("DeputyUnitQty", dt.Rows[0]["DeputyUnitQty"]);
                     data.Add("InTotal", dt.Rows[0]["InTotal"]);
                     data.Add("OutTotal", dt.Rows[0]["OutTotal"]);
                         return data;
                 });
        }

        /// <summary>
        /// Nothing is prepared here, because every parameter is added inside the DataSource
        /// callbacks.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }

        public override IHashObject GetSysPlan()
        {
            HashObject obj = new HashObject();
            // The default plan covers the first of this month up to now; the start matches the
            // fallback that DataSource computes.
            obj["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            obj["BillEndDate"] = DateTime.Now;
            obj["DateType"] = 0;
            obj["SummaryType"] = 0;
            obj["DescriptionType"] = 0;
            obj["RemarkType"] = 0;
            obj["CollectType1"] = 1;
            obj["CollectType2"] = 1;
            // Layer1 is not set, so DataSource's fallback of 6 applies to it.
            obj["Layer2"] = 6;
            obj["OrderType1"] = "BillName";
            obj["OrderType2"] = "GoodsNo";
            // Sort directions are stored as the int value of OrderSeq.Asc, which is the type that
            // DataSource reads for OrderSeq1 and OrderSeq2.
            obj["OrderSeq1"] = (int)OrderSeq.Asc;
            obj["OrderSeq2"] = (int)OrderSeq.Asc;
            obj["ModelMatch"] = 0;
            obj["AbbNameMatch"] = 0;
            obj["BrandMatch"] = 0;
            obj["SpecMatch"] = 0;
            obj["BarCodeMatch"] = 0;
            return obj;
        }
    }
}
