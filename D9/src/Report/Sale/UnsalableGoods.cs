/*
 * Backs a slow-moving goods query with two callbacks into the same UP_PD_UnsalableGoodsQuery
 * procedure. The first fetches one page of rows with Type 1 and a sort clause. The second sends
 * the same filters with Type 2 and an empty sort to get totals. Both default the date range to the
 * first of the current month through today, and GetSysPlan supplies the filter values the page
 * starts with.
 */
using System;
using System.Web;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Interface.Model;
using StructureMap;
using D9.Model;
using System.Data;

namespace D9.Report.Sale
{
    [NeedLogin]
    public class UnsalableGoods : ReportParent
    {
        public override void InitializeContext()
        {
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (re, task) =>
            {
                // Index 0 is empty. OrderType picks the sort column, so values outside 0 to 4
                // throw IndexOutOfRangeException.
                string[] OrderFile = { "", "GoodsNo", "GoodsName", "SaleQty", "StockQty", };
                //其中发生的类型[Type]可以是1(列表)和2统计
                var orderFieldStr = OrderFile[re.GetValue("OrderType", 2)] + (re.GetValue("OrderSeq", 2) == (int)OrderSeq.Asc ? "" : " DESC");
                var result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@PageNo", re.GetValue("PageNo", 1));
                // Page size falls back to 500 rows here, not the 15 used by the price pages.
                task.AddParameter("@PageSize", re.GetValue("PageSize", 500));
                // AddDays(-Day + 1) steps back to day 1 of the month; on day 17 it subtracts 16.
                // Both dates go to the procedure as yyyy-MM-dd text.
                task.AddParameter("@BeginDate", re.GetValue("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString("yyyy-MM-dd")));
                task.AddParameter("@EndDate", re.GetValue("BillEndDate", DateTime.Now.Date.ToString("yyyy-MM-dd")));
                task.AddParameter("@WhsID", re.GetValue("WhsID", string.Empty));
                // Unlike the other match modes, user code matching defaults to 1.
                task.AddParameter("@UserCodeMatch", re.GetValue("UserCodeMatch", 1));
                task.AddParameter("@FullNameMatch", re.GetValue("FullNameMatch", 0));
                task.AddParameter("@UserCode", re.GetValue("UserCode", string.Empty));
                task.AddParameter("@FullName", re.GetValue("FullName", string.Empty));
                task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", re.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", re.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));
                task.AddParameter("@GoodsTypeID", re.GetValue("GoodsTypeID", 0));
                task.AddParameter("@SaleRate", re.GetValue("SaleRate", 0.00M));
                // The operator id is taken from the session.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@OrderField", orderFieldStr);
                task.AddParameter("@Type", 1);
                result.Data = task.ExecuteProcedure("UP_PD_UnsalableGoodsQuery");

                return result;
            }, (re, task) =>
            {
                var result = new HashObject();
                task.AddParameter("@PageNo", re.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue("PageSize", 500));
                task.AddParameter("@BeginDate", re.GetValue("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString("yyyy-MM-dd")));
                task.AddParameter("@EndDate", re.GetValue("BillEndDate", DateTime.Now.Date.ToString("yyyy-MM-dd")));
                task.AddParameter("@WhsID", re.GetValue("WhsID", string.Empty));
                task.AddParameter("@UserCodeMatch", re.GetValue("UserCodeMatch", 1));
                task.AddParameter("@FullNameMatch", re.GetValue("FullNameMatch", 0));
                task.AddParameter("@UserCode", re.GetValue("UserCode", string.Empty));
                task.AddParameter("@FullName", re.GetValue("FullName", string.Empty));
                task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", re.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", re.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));
                task.AddParameter("@GoodsTypeID", re.GetValue("GoodsTypeID", 0));
                task.AddParameter("@SaleRate", re.GetValue("SaleRate", 0.00M));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                // Totals need no ordering, so the sort clause is empty.
                task.AddParameter("@OrderField", "");
                task.AddParameter("@Type", 2);
                var re1 = task.ExecuteProcedure("UP_PD_UnsalableGoodsQuery");
                // Only the first row is read, so Type 2 must return at least one row; an empty
                // table makes Rows[0] throw.
                result["SaleQty"] = re1.Rows[0]["SaleQty"];
                result["StockQty"] = re1.Rows[0]["StockQty"];

                return result;
            });
        }

        public override void InitializeQuery(Task task)
        {
        }
        protected override int GetMenuId()
        {
            return 1011;
        }
        public override IHashObject GetSysPlan()
        {
            // Start and end default to the first of this month and today, matching the fallbacks
            // in DataSource. OrderType 1 (GoodsNo) differs from the fallback 2 that DataSource
            // uses when the key is absent.
            return new HashObject
            {
                {"BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1)},
                {"BillEndDate", DateTime.Now.Date},
                {"UserCodeMatch",1},
                {"FullNameMatch",0},
                {"ModelMatch",0},
                {"GoodsAbbNameMatch",0},
                {"BrandMatch",0},
                {"SpecMatch",0},
                {"BarCodeMatch",0},

                {"OrderType",1},
                {"OrderSeq",1}
            };
        }
    }
}
