/*
 * Calls report and price data-access classes against the TestRequests.StubDb connection. It checks
 * the stored procedures and parameters that SqlServerStub's CommandLog records. Each test empties
 * the log first, then picks commands by exact procedure name and inspects their parameters through
 * Has. The balance-sheet test instead signs in and supplies two result sets through StubAnswers.
 * It then reads a computed cell from the pager source's item list and clears the answers and
 * HttpContext.Current afterwards.
 */
using System.Collections;
using System.Linq;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.Report.Sale;
using D9.Interface.Model;
using D9.Report.Buy;
using SqlServerStub;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.Report
{
    public class ReportDataTests
    {
        // Named in tests/App.config with the SQL Server stand-in as its provider (it answers no rows).
        private const string StubConnection = TestRequests.StubDb;

        /// <summary>
        /// Matches a parameter by its name without '@' and by the string form of its value, so a
        /// bool true matches "True"; a null value never matches.
        /// </summary>
        private static bool Has(RecordedCommand command, string name, string value)
        {
            return command.Parameters.Any(p => p.Key.TrimStart('@') == name && p.Value != null && p.Value.ToString() == value);
        }

        private static HashObject Row(string key, object value)
        {
            HashObject row = new HashObject();
            row[key] = value;
            return row;
        }

        [Fact]
        public void GoodsPriceSave_SendsEachGridRowWithTheFormsGoods()
        {
            HashObject form = Row("GoodsID", 7);
            // Two grid rows should give two save calls, each with the form's GoodsID 7 next to its
            // own PriceID.
            form["gridData"] = new ArrayList { Row("PriceID", 1), Row("PriceID", 2) };
            CommandLog.Clear();

            IResultData result;
            using (Task task = new Task(StubConnection))
            {
                result = new PriceManager(task).SaveGoodsPrice(form);
            }

            Assert.True(result.IsSuccess);
            RecordedCommand[] saves = CommandLog.Commands.Where(c => c.CommandText == "UP_BD_SaveGoodsPrice").ToArray();
            Assert.Equal(2, saves.Length);
            Assert.True(Has(saves[0], "PriceID", "1") && Has(saves[0], "GoodsID", "7"));
            Assert.True(Has(saves[1], "PriceID", "2") && Has(saves[1], "GoodsID", "7"));
            Assert.DoesNotContain(saves[0].Parameters, p => p.Key.TrimStart('@') == "gridData");
        }

        [Fact]
        public void GoodsPriceUpdateAll_SendsTheFormulaButNotThePriceList()
        {
            HashObject data = Row("Fumula", "1,2,*,1.1,2");
            data["priceList"] = new ArrayList { Row("priceid", 1) };
            CommandLog.Clear();

            IResultData result = new ResultData();
            using (Task task = new Task(StubConnection))
            {
                new PriceManager(task).UpdateAll(data, ref result);
            }

            Assert.True(result.IsSuccess);
            RecordedCommand update = Assert.Single(CommandLog.Commands.Where(c => c.CommandText == "UP_BD_UpdateAllGoodsPrice"));
            Assert.True(Has(update, "Fumula", "1,2,*,1.1,2"));
            Assert.DoesNotContain(update.Parameters, p => p.Key.TrimStart('@') == "priceList");
        }

        [Fact]
        public void OrderDetailsOfSeveralBills_AllUseTheFirstBillsSerialSetting()
        {
            HashObject first = Row("BillNo", 11);
            // Only the first bill sets SerialNoMgt, yet the second bill's query must carry True as
            // well.
            first["SerialNoMgt"] = true;
            CommandLog.Clear();

            IHashObjectList rows = new SelectOrderDAL(StubConnection, string.Empty)
                .GetDetailDataList(new ArrayList { first, Row("BillNo", 12) });

            // The stub answers no rows, so the list is empty and only the recorded queries show
            // the behaviour.
            Assert.Empty(rows);
            RecordedCommand[] queries = CommandLog.Commands.Where(c => c.CommandText == "UP_PD_QueryOrderDetail").ToArray();
            Assert.Equal(2, queries.Length);
            Assert.True(Has(queries[0], "BillNo", "11") && Has(queries[0], "SerialNoMgt", "True"));
            Assert.True(Has(queries[1], "BillNo", "12") && Has(queries[1], "SerialNoMgt", "True"));
        }

        [Fact]
        public void BalanceSheet_WithTotalsHidden_OtherCapitalStillTakesTheImbalance()
        {
            var sheet = new System.Data.DataTable();
            foreach (string column in new[] { "FinanceName", "Path", "FinanceNameB", "PathB" })
                sheet.Columns.Add(column);
            sheet.Columns.Add("Total", typeof(decimal));
            sheet.Columns.Add("TotalB", typeof(decimal));
            // The first row holds the totals, 1000 and 950. The second gives TotalB 30 under path
            // 0000200001. The third gives TotalB 0 under path 0000200002, and that third row is
            // checked: 1000 - 950 = 50, less the change 50 - 30 = 20, leaves 30.
            sheet.Rows.Add("资产", "00001", "所有者权益类", "00002", 1000m, 950m);
            sheet.Rows.Add("", "", "未分配利润", "0000200001", System.DBNull.Value, 30m);
            sheet.Rows.Add("", "", "其他资本", "0000200002", System.DBNull.Value, 0m);
            var profit = new System.Data.DataTable();
            profit.Columns.Add("Profit", typeof(decimal));
            profit.Rows.Add(50m);
            D9.Tests.Web.PagesTests.SignIn();
            // Both tables answer the same command: the sheet is the first result set and the
            // profit of 50 is the second.
            StubAnswers.Add("UP_MF_BalanceSheetQuery", sheet, profit);
            DbHelper._ScriptDbItemList list;
            try
            {
                // GetItemList(0, 15) asks for the first 15 rows. The assertion reads rows[2], the
                // third row, and finds the TotalB field by comparing names in lower case.
                list = (DbHelper._ScriptDbItemList)new D9.Report.Accounts.BalanceSheetPagerSource(new HashObject()).GetItemList(0, 15);
            }
            finally
            {
                StubAnswers.Clear();
                System.Web.HttpContext.Current = null;
            }

            // 1000 - 950, with the retained profit's change from 30 to 50 backed out.
            Assert.Equal(30m, ((object[])list.rows[2])[System.Array.FindIndex(list.fields, f => f.ToLower() == "totalb")]);
        }
    }
}
