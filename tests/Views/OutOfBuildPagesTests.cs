/*
 * Checks four pages that are opened as screens through the shared sweep, queried through their
 * grid pager, or saved through their web method on a freshly signed-in site. The three report
 * tests share Query, which opens the page to read its pager id, drains the commands that loading
 * the page sent, posts the query fields with QueryF2 appended, and returns the single recorded
 * command for the named procedure. Every assertion reads a recorded command as text: the procedure
 * or SQL, a bar, then name=value pairs in the order they were sent.
 */
using System;
using System.Linq;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    /// <summary>
    /// The four report and bill pages that came into the build from values their code gives: each
    /// opens for the signed-in user, and its query or save reaches its procedure with the page's values.
    /// </summary>
    public class OutOfBuildPagesTests
    {
        /// <summary>
        /// The tests index this array, so the first three entries must stay the purchase decision,
        /// customer analysis and virtual stock reports, in that order.
        /// </summary>
        private static readonly string[] Pages =
        {
            "/Report/Buy/BuyPurchaseDecision.gspx", "/Report/Sale/CustomerAnalysis.gspx", "/Report/Stock/VirtualStock.gspx", "/Bill/Stock/StockCheckBill.gspx"
        };


        /// <summary>Opens the report and sends a query of the grid's pager with the fields given (and QueryF2), as 查询 does.</summary>
        private static string Query(string page, string queryParams, string procedure)
        {
            SignedInSite site = SignedInSite.SignedIn();
            Answer opened = site.Get(page);
            string pager = SignedInSite.PagerId(opened);
            // Drains whatever the page load sent, so the Assert.Single below sees only the
            // commands caused by the pager request.
            site.TakeCommands();

            // First item 0 with page size 15 asks for page 1; queryParams is spliced between the
            // braces before QueryF2, so callers pass comma-separated JSON members without braces
            // of their own.
            Answer answer = site.PagerData(pager, "{" + queryParams + ",\"QueryF2\":1}", 0, 15);

            Assert.True(answer.Status == 200, answer.Body);
            // An ordinal prefix of the procedure name plus " |" picks the command; Assert.Single
            // fails if the procedure ran zero times or more than once.
            return Assert.Single(site.TakeCommands(), c => c.StartsWith(procedure + " |", StringComparison.Ordinal));
        }

        [Fact]
        public void EachPageOpens()
        {
            Assert.Empty(Screens.NotRendering(Pages));
        }

        [Fact]
        public void ThePurchaseDecisionQueriesWithThePeriodTheWarehouseAndThePlannedDays()
        {
            // The field is spelled StratTime as the page names it; the assertion below shows the
            // start day sent at 00:00:00 and the end day stretched to 23:59:59, so the whole last
            // day falls inside the period.
            string query = Query(Pages[0], "\"StratTime\":\"2024-05-01\",\"EndTime\":\"2024-05-31\",\"WhsID\":\"3\",\"GoodsName\":\"螺丝\",\"PlannedDay\":7",
                "UP_PD_BuyPurchaseDecision");

            Assert.Contains("StratTime=05/01/2024 00:00:00, EndTime=05/31/2024 23:59:59", query);
            Assert.Contains("WhsID=3", query);
            Assert.Contains("GoodsName=螺丝", query);
            Assert.Contains("PlannedDay=7", query);
            // OperatorID is not among the fields sent, yet it closes the procedure's parameter
            // list.
            Assert.EndsWith("OperatorID=1", query);
        }

        [Fact]
        public void TheCustomerAnalysisQueriesWithTheCurrentAndTheHistoricalPeriodAndTheCustomer()
        {
            string query = Query(Pages[1], "\"StratTime\":\"2024-05-01\",\"EndTime\":\"2024-05-31\",\"HisStratTime\":\"2023-05-01\",\"HisEndTime\":\"2023-05-31\",\"BTypeID\":\"12\",\"IdleDay\":30",
                "UP_PD_QueryCustomerAnalysis");

            // The historical period gets the same treatment as the current one, start at 00:00:00
            // and end at 23:59:59, and the customer id follows them.
            Assert.Contains("StratTime=05/01/2024 00:00:00, EndTime=05/31/2024 23:59:59, HisStratTime=05/01/2023 00:00:00, HisEndTime=05/31/2023 23:59:59, BTypeID=12", query);
            Assert.Contains("IdleDay=30", query);
        }

        [Fact]
        public void TheVirtualStockQueriesGroupedAsTheStockSummaryUnlessTheQuerySaysOtherwise()
        {
            string query = Query(Pages[2], "\"WhsID\":\"3\",\"GoodsNo\":\"G5\",\"ShowStop\":true", "UP_PD_StockVirtual");

            Assert.Contains("WhsID=3, GoodsNo=G5", query);
            Assert.Contains("ShowStop=True", query);
            // No grouping fields were sent, so these four grouping values and their order are what
            // the page fills in by itself.
            Assert.Contains("SumParam1=0, SumLevel1=0, SumParam2=1, SumLevel2=6, OperatorID=1", query);
        }

        [Fact]
        public void TheStockCheckBillSavesItsHeaderAndItsLinesWithTheirBookAndCountedQuantities()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // The web method is called without opening the page, with one line whose book quantity
            // is 2 and counted quantity is 3.
            Answer answer = site.Call("/D9/D9.Bill.Stock.StockCheckBill.ajax/SaveBill",
                "{\"bill\":{\"BillNo\":0,\"BillType\":307,\"BillCode\":\"PD-0001\",\"BillDate\":\"2024-05-06\",\"IsDraft\":1,\"WhsID\":3,\"ElyID\":4,\"Summary\":\"月末盘点\","
                + "\"Details\":[{\"GoodsID\":5,\"GoodsName\":\"螺丝\",\"WhsID\":3,\"StockQty\":2,\"CheckQty\":3,\"Serials\":[]}]}}");

            Assert.Contains("\"msg\":\"单据【PD-0001】保存成功\"},\"IsSuccess\":true", answer.Body);
            string[] commands = site.TakeCommands();
            string header = Assert.Single(commands, c => c.StartsWith("UP_PD_SaveStockCheckBill |", StringComparison.Ordinal));
            Assert.Contains("BillCode=PD-0001, BillType=307, BillDate=05/06/2024 00:00:00", header);
            Assert.Contains("Summary=月末盘点", header);
            // BillQty and Total come out 0 even though the line has quantities, and WhsID is the
            // header's last parameter.
            Assert.EndsWith("WhsID=3, BillQty=0, Total=0", header);
            string line = Assert.Single(commands, c => c.StartsWith("UP_PD_SaveStockCheckDetail |", StringComparison.Ordinal));
            Assert.Contains("GoodsID=5", line);
            Assert.Contains("WhsID=3, WhsPtID=0, WhsPtName=, StockQty=2, CheckQty=3", line);
            // Each line carries the header's bill type and a row number counted from 1.
            Assert.EndsWith("BillTypeID=307, RowNo=1", line);
        }

        [Fact]
        public void RefreshingTheStockCheckReadsEachLinesBookStockInItsWarehouse()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.Bill.Stock.StockCheckBill.ajax/FreshStock",
                "{\"goodsInfo\":[{\"GoodsID\":5,\"WhsID\":3,\"WhsPtID\":0,\"Ppt1ID\":2,\"Ppt2ID\":0,\"IsSelectBatch\":true,\"BatchNumber\":\"B1\",\"CheckQty\":3}]}");

            Assert.Contains("\"IsSuccess\":true,\"Data\":[{\"GoodsID\":5,\"WhsID\":3,", answer.Body);
            // No answer is set up for the stock read, and the returned line keeps CheckQty 3 as
            // sent while StockQty comes back 0.
            Assert.Contains("\"CheckQty\":3,\"StockQty\":0}]", answer.Body);
            // The refresh sends exactly one command: a read of the stock detail table keyed by the
            // line's ids, with IsSelectBatch true sent as 1.
            string read = Assert.Single(site.TakeCommands());
            Assert.Contains("FROM dbo.PD_GoodsStock_Detail", read);
            Assert.EndsWith("| GoodsID=5, WhsID=3, WhsPtID=0, Ppt1ID=2, Ppt2ID=0, IsSelectBatch=1, BatchNumber=B1", read);
        }
    }
}
