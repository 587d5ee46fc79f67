/*
 * Serves a paged per-goods stock movement summary through stored procedures. DataSource gives
 * GridSpPagerSource two callbacks: the first sends paging, filters, one grouping level and one
 * sort key to UP_PD_QueryJXCSum and returns its table, and the second sends the same filters
 * without paging to UP_PD_JXCSum and copies one row of totals into a HashObject. The ShowTotal
 * flag goes to both procedures and also decides whether amount totals are copied next to the
 * quantity totals. GetSysPlan gives defaults from the first of the current month, and IniForm
 * fills Context with a permission value and the list of sort options.
 */
using System;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.Interface.Model;
using StructureMap;

namespace D9.Report.Stock
{
    [NeedLogin]
    public class JXCSumQuery : ReportParent
    {
        public override void InitializeContext()
        {
            IniForm();
        }

        private void IniForm()
        {
            // Stores the operator's permission value for this numeric limit id under CostLimit;
            // this class does not read it back.
            Context["CostLimit"] = OperatorLimit.GetLimit(1131610);
            // A comma-separated list of key=label pairs for the sort columns offered. GoodsNo, the
            // default OrderType1, is one of the keys, so a new sort option needs a pair here that
            // the procedure also accepts.
            Context["OrderTypeStr"] = "GoodsNo=商品编号,GoodsName=商品名称,BeforeQty=此前数量,InStockQty=入库数量合计,OutStockQty=出库数量合计,EndStockQty=截止数量";
        }

        protected override int GetMenuId()
        {
            // Fixed menu id handed to ReportParent; InOutStockQuery returns 2012.
            return 2013;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (param, task) =>
                 {
                     IResultData result = ObjectFactory.GetInstance<IResultData>();
                     // Both callbacks set CommandTimeout to 10000, higher than the 1500 used by
                     // the in/out report.
                     task.CommandTimeout = 10000;
                     task.AddParameter("@pageNo", param.GetValue("PageNo", 1));
                     task.AddParameter("@pageSize", param.GetValue("PageSize", 15));
                     // With no BillStartDate, the fallback is the first of the current month: on
                     // the 31st, AddDays(-31 + 1) moves back 30 days to the 1st. It is sent as a
                     // culture-formatted string.
                     task.AddParameter("@BeginDate", param.GetValue("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                     task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date.ToString()));
                     // Unlike the in/out report, no BillTypeID, BTypeID, InWhsID or OutWhsID
                     // parameters are sent, and the single WhsID filter is the only warehouse
                     // filter.
                     task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                     task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                     task.AddParameter("@CreatorID", param.GetValue("CreatorID", ""));
                     task.AddParameter("@WhsID", param.GetValue("WhsID", ""));
                     // The request key GoodsID maps to @PtypeID, as in the in/out report.
                     task.AddParameter("@PtypeID", param.GetValue("GoodsID", ""));
                     // Each text filter travels with a ...Match integer that defaults to 0.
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
                     // There is only one grouping level and one sort key; the defaults use type 1
                     // at layer 6, sorted by GoodsNo.
                     task.AddParameter("@CollectType1", param.GetValue("CollectType1", 1));
                     task.AddParameter("@Layer1", param.GetValue("Layer1", 6));
                     task.AddParameter("@OrderType1", param.GetValue("OrderType1", "GoodsNo"));
                     task.AddParameter("@OrderSeq1", param.GetValue("OrderSeq1", 1));
                     // The operator id comes from the session user rather than the request, and a
                     // null login user would throw here.
                     task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                     task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));
                     // ShowTotal defaults to 0 and is read again in the totals callback to choose
                     // which columns to copy.
                     task.AddParameter("@ShowTotal", param.GetValue("ShowTotal", 0));
                     DataTable dt = task.ExecuteProcedure("UP_PD_QueryJXCSum");
                     result.Data = dt;
                     return result;
                 },
                  (param, task) =>
                  {
                      DataTable dt = null;
                      var data = new HashObject();
                      task.CommandTimeout = 10000;
                      // These are the same filters as the page query, without paging, grouping or
                      // sort parameters, so the totals do not vary with the page shown.
                      task.AddParameter("@BeginDate", param.GetValue("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                      task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date.ToString()));
                      task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                      task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                      task.AddParameter("@CreatorID", param.GetValue("CreatorID", ""));
                      task.AddParameter("@WhsID", param.GetValue("WhsID", ""));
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

                      task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                      task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));
                      task.AddParameter("@ShowTotal", param.GetValue("ShowTotal", 0));
                      // Only the first row is read, so an empty table makes Rows[0] throw. The
                      // quantity columns below are copied unconditionally, so each must exist in
                      // the result or the DataRow indexer throws ArgumentException.
                      dt = task.ExecuteProcedure("UP_PD_JXCSum");
                      data["BuyQty"] = dt.Rows[0]["BuyQty"];
                      data["BuyBackQty"] = dt.Rows[0]["BuyBackQty"];
                      data["SaleQty"] = dt.Rows[0]["SaleQty"];
                      data["SaleBackQty"] = dt.Rows[0]["SaleBackQty"];
                      data["AllotTInQty"] = dt.Rows[0]["AllotTInQty"];
                      data["AllotBInQty"] = dt.Rows[0]["AllotBInQty"];
                      data["AllotTOutQty"] = dt.Rows[0]["AllotTOutQty"];
                      data["AllotBOutQty"] = dt.Rows[0]["AllotBOutQty"];
                      data["AdjuestPriceInQty"] = dt.Rows[0]["AdjuestPriceInQty"];
                      data["AdjuestPriceOutQty"] = dt.Rows[0]["AdjuestPriceOutQty"];
                      data["OtherInQty"] = dt.Rows[0]["OtherInQty"];
                      data["OtherOutQty"] = dt.Rows[0]["OtherOutQty"];
                      data["ExchangeOutQty"] = dt.Rows[0]["ExchangeOutQty"];
                      data["PlusStockQty"] = dt.Rows[0]["PlusStockQty"];
                      data["MinusStockQty"] = dt.Rows[0]["MinusStockQty"];
                      data["AssemblyInQty"] = dt.Rows[0]["AssemblyInQty"];
                      data["AssemblyOutQty"] = dt.Rows[0]["AssemblyOutQty"];
                      data["InStockQty"] = dt.Rows[0]["InStockQty"];
                      data["OutStockQty"] = dt.Rows[0]["OutStockQty"];
                      data["BeforeQty"] = dt.Rows[0]["BeforeQty"];
                      data["EndStockQty"] = dt.Rows[0]["EndStockQty"];
                      // Amount columns are copied only when ShowTotal is exactly 1. With 0 or any
                      // other value, the HashObject holds just the 21 quantity entries and the
                      // table need not contain any amount columns.
                      if (param.GetValue("ShowTotal", 0) == 1)
                      {
                          data["BuyTotal"] = dt.Rows[0]["BuyTotal"];
                          data["BuyBackTotal"] = dt.Rows[0]["BuyBackTotal"];
                          data["SaleTotal"] = dt.Rows[0]["SaleTotal"];
                          data["SaleBackTotal"] = dt.Rows[0]["SaleBackTotal"];
                          data["AllotTInTotal"] = dt.Rows[0]["AllotTInTotal"];
                          data["AllotBInTotal"] = dt.Rows[0]["AllotBInTotal"];
                          data["AllotTOutTotal"] = dt.Rows[0]["AllotTOutTotal"];
                          data["AllotBOutTotal"] = dt.Rows[0]["AllotBOutTotal"];
                          data["AdjuestPriceInTotal"] = dt.Rows[0]["AdjuestPriceInTotal"];
                          data["AdjuestPriceOutTotal"] = dt.Rows[0]["AdjuestPriceOutTotal"];
                          data["OtherInTotal"] = dt.Rows[0]["OtherInTotal"];
                          data["OtherOutTotal"] = dt.Rows[0]["OtherOutTotal"];
                          data["ExchangeOutTotal"] = dt.Rows[0]["ExchangeOutTotal"];
                          data["PlusStockTotal"] = dt.Rows[0]["PlusStockTotal"];
                          data["MinusStockTotal"] = dt.Rows[0]["MinusStockTotal"];
                          data["AssemblyInTotal"] = dt.Rows[0]["AssemblyInTotal"];
                          data["AssemblyOutTotal"] = dt.Rows[0]["AssemblyOutTotal"];
                          data["InStockTotal"] = dt.Rows[0]["InStockTotal"];
                          data["OutStockTotal"] = dt.Rows[0]["OutStockTotal"];
                          data["BeforeTotal"] = dt.Rows[0]["BeforeTotal"];
                          data["EndStockTotal"] = dt.Rows[0]["EndStockTotal"];
                      }
                      // Values keep their database types, so a DBNull total reaches the caller
                      // unchanged.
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
            obj["BillTypeID"] = "";
            // The default plan runs from the first of this month to DateTime.Now, time of day
            // included, while DataSource's own fallback end is today at midnight.
            obj["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            obj["BillEndDate"] = DateTime.Now;
            // Grouping and sort defaults repeat the DataSource fallbacks: type 1 at layer 6,
            // sorted by GoodsNo.
            obj["CollectType1"] = 1;
            obj["Layer1"] = 6;
            obj["OrderType1"] = "GoodsNo";
            // The sort direction is stored as the int value of OrderSeq.Asc, matching the int that
            // DataSource reads for OrderSeq1.
            obj["OrderSeq1"] = (int)OrderSeq.Asc;
            // All Match flags start at 0, the same value DataSource falls back to.
            obj["ModelMatch"] = 0;
            obj["AbbNameMatch"] = 0;
            obj["BrandMatch"] = 0;
            obj["SpecMatch"] = 0;
            obj["BarCodeMatch"] = 0;
            return obj;
        }
    }
}
