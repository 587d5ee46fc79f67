/*
 * Checks the report screens: that every page in Report, Report/Accounts, Report/Draft and
 * Report/Buy renders with its opening params, and what their grid queries and web methods send to
 * the database. Query opens a page, finds a grid's pager, clears the commands recorded so far and
 * asks for grid data. Call signs the shared SignedInSite.Site in again and clears its commands
 * before calling a web method. Command then expects exactly one recorded command for a procedure.
 * Tests that need set rows call site.Answer before the request that reads them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    /// <summary>
    /// The report screens of Report (namespace D9.Report itself), Report/Accounts, Report/Draft and
    /// Report/Buy and their dialogs, opened by the signed-in user; their queries and web methods
    /// through the SQL Server stand-in.
    /// </summary>
    public class ReportViewsTests
    {
        // The dialogs and drill-down pages that their openers open with params.
        private static readonly Dictionary<string, string> OpenedWith = new Dictionary<string, string>
        {
            { "/Report/HistoryPrice.gspx", "{\"Tag\":1,\"BtypeID\":7,\"BtypeName\":\"华东商贸\",\"GoodsID\":3}" },
            { "/Report/MonthSaleStatus.gspx", "{\"GoodsID\":3,\"GoodsName\":\"打印纸\",\"Unit1\":\"箱\",\"BTypeID\":\"7\",\"BTypeName\":\"华东商贸\"}" },
            { "/Report/StockDistribution.gspx", "{\"GoodsID\":3,\"GoodsName\":\"打印纸\"}" },
            { "/Report/RedBackBill.gspx", "{\"BillNo\":5,\"BillTypeID\":201,\"BillCode\":\"XS-2026-005\"}" },
            { "/Report/PostBillModify.gspx", "{\"BillNo\":5,\"BillTypeID\":201,\"BillCode\":\"XS-2026-005\"}" },
            { "/Report/SelectDateRange.gspx", "{\"PageType\":1}" },
            { "/Report/Accounts/ARAPDetail.gspx", "{\"BTypeID\":7,\"BTypeName\":\"华东商贸\",\"StartDate\":\"2026-05-01\",\"EndDate\":\"2026-05-31\",\"RecDetail\":true}" },
            { "/Report/Accounts/DzDescription.gspx", "{\"Type\":0,\"BillCode\":\"XS-2026-005\",\"DzDescription\":\"\"}" },
            { "/Report/Accounts/SelectCXDetail.gspx", "{\"BillType\":508}" },
            { "/Report/Accounts/SelectDetailType.gspx", "{\"Type\":\"RS\"}" },
            { "/Report/Buy/SelectOrder.gspx", "{\"BillType\":101,\"isBuyOrder\":1,\"BTypeID\":7,\"WhsID\":\"2\",\"WhsName\":\"总仓\"}" }
        };

        /// <summary>
        /// The slash count keeps only pages directly in Report: /Report/X.gspx has two slashes, and
        /// /Report/Accounts/X.gspx has three and is added through its own folder.
        /// </summary>
        private static IEnumerable<string> ReportScreens()
        {
            return Screens.Of("Report").Where(url => url.Count(c => c == '/') == 2)
                .Concat(Screens.Of("Report/Accounts"))
                .Concat(Screens.Of("Report/Draft"))
                .Concat(Screens.Of("Report/Buy"));
        }

        // Opens the page and asks the data service for the first page of one of its grids with the
        // query params, as the grid's refresh does.
        private static Answer Query(string url, string gridId, string queryParams)
        {
            SignedInSite site = SignedInSite.SignedIn();
            Answer page = site.Get(url);
            // The pager id is looked up in the rendered page for the given grid id; an empty
            // result means the grid was not found.
            string pagerId = SignedInSite.PagerId(page, gridId);
            Assert.NotEqual(string.Empty, pagerId);
            // The page render's commands are cleared so that Command later sees only the commands
            // of the grid query.
            site.TakeCommands();
            return site.PagerData(pagerId, queryParams, 0, 10);
        }

        private static Answer Call(string path, string json)
        {
            // The site is signed in again before each call because it is shared between tests.
            SignedInSite.Site.SignIn();
            // Commands left by earlier requests are cleared so that the assertions see only this
            // call's commands.
            SignedInSite.Site.TakeCommands();
            return SignedInSite.Site.Call(path, json);
        }

        private static string Command(string name)
        {
            // Recorded commands have the form "name | params", and exactly one must start with the
            // procedure's name, so a missing or repeated call fails the test.
            return Assert.Single(SignedInSite.Site.TakeCommands(), c => c.StartsWith(name + " |"));
        }

        [Fact]
        public void EveryReportScreenRenders()
        {
            // OpenedWith supplies params for dialogs and drill-down pages that cannot render
            // without them.
            Assert.Empty(Screens.NotRendering(ReportScreens(), OpenedWith));
        }

        [Fact]
        public void ReportQuery_SendsTheFormsWholeSetToTheProcedure()
        {
            Answer answer = Query("/Report/Buy/BuySummary.gspx", "grid",
                "{\"QueryF2\":1,\"BillStartDate\":\"2026-05-01\",\"BillEndDate\":\"2026-05-31\",\"BTypeID\":\"7\",\"GiftState\":9,\"CollectType1\":1,\"Layer1\":6,\"GoodsName\":\"纸\",\"GoodsNameMatch\":\"1\"}");

            Assert.Equal(200, answer.Status);
            Assert.Contains("\"itemList\"", answer.Body);
            // The form's values must reach UP_PD_QueryBuySummaryList together.
            string command = Command("UP_PD_QueryBuySummaryList");
            // The date string 2026-05-01 arrives as a date and is recorded as 05/01/2026.
            Assert.Contains("BillStartDate=05/01/2026", command);
            Assert.Contains("BTypeID=7,", command);
            Assert.Contains("GoodsName=纸, ", command);
            Assert.Contains("GoodsNameMatch=1,", command);
            Assert.Contains("Layer1=6,", command);
            // SumOrNot is not in the form, yet it is still sent, as 0.
            Assert.Contains("SumOrNot=0", command);
        }

        [Fact]
        public void ColumnExpandingReport_QueriesTheSourceItKeepsInItsList()
        {
            Answer answer = Query("/Report/Accounts/MoneyDistributedQuery.gspx", "grid",
                "{\"QueryF2\":1,\"BillStartDate\":\"2026-05-01\",\"BillEndDate\":\"2026-05-31\",\"BTypeID\":\"7\",\"Summary\":true}");

            Assert.Equal(200, answer.Status);
            string command = Command("UP_MF_MoneyDistributedQuery");
            // Here the start date is recorded as the string that was sent, unlike in the buy
            // summary.
            Assert.Contains("BillStartDate=2026-05-01", command);
            // The parameter is named BtypeID even though the form sends BTypeID.
            Assert.Contains("BtypeID=7,", command);
            // The JSON true arrives as 1.
            Assert.Contains("Summary=1,", command);
        }

        [Fact]
        public void SubtotalsOfAReport_AddUpAMonthWhoseQuantityIsEmpty()
        {
            SignedInSite site = SignedInSite.SignedIn();
            Answer page = site.Get("/Report/MonthSaleStatus.gspx");
            string pagerId = SignedInSite.PagerId(page, "grid");
            // The two April rows include one whose Qty is null.
            site.Answer("UP_PD_MonthSaleStatus", "[{\"Month\":\"2026-04\",\"Qty\":3,\"Total\":30},"
                + "{\"Month\":\"2026-04\",\"Qty\":null,\"Total\":10},{\"Month\":\"2026-05\",\"Qty\":2,\"Total\":20}]");

            // The grid's subtotal by month over both of its columns.
            Answer answer = site.PagerData(pagerId, "{\"GoodsID\":3,\"BTypeID\":\"7\",\"__sbutotalModel\":1,"
                + "\"__subtotalFields\":[\"Qty\",\"Total\"],\"__groupFields\":[\"Month\"]}", 0, 10);

            // The body is passed as the message, so a JSON error shows what was returned.
            Assert.False(answer.JsonError, answer.Body);
            // For April, Qty 3 plus null gives 3, and Total 30 plus 10 gives 40, so the null is
            // treated as nothing to add rather than failing the subtotal.
            Assert.Contains("\"小计：\",3,40,", answer.Body);
            // May has one row, so its subtotal is simply 2 and 20.
            Assert.Contains("\"小计：\",2,20,", answer.Body);
        }

        [Fact]
        public void EditNotice_SavesANewNoticeWithTheFormsValues()
        {
            Answer answer = Call("/D9/D9.Report.EditNotice.ajax/SaveNoticeInfo",
                "{\"NoticeInfo\":{\"NoticeID\":\"\",\"NoticeTitle\":\"月末盘点\",\"NoticeDate\":\"2026-05-02\",\"NoticeUrl\":\"\",\"NoticeDescription\":\"周六盘点\"}}");

            Assert.Equal(200, answer.Status);
            // An empty NoticeID leads to an insert, and exactly one.
            string insert = Assert.Single(SignedInSite.Site.TakeCommands(), c => c.StartsWith("insert into SS_NoticeInfo"));
            Assert.Contains("NoticeTitle=月末盘点,", insert);
            Assert.Contains("NoticeDate=2026-05-02,", insert);
            Assert.Contains("NoticeDescription=周六盘点", insert);
        }

        [Fact]
        public void RedBackBill_MakesTheRedBillOfTheBillItWasOpenedWith()
        {
            Answer answer = Call("/D9/D9.Report.RedBackBill.ajax/RedBack", "{\"data\":{\"BillNo\":5,\"BillTypeID\":201,\"BillCode\":\"XS-2026-005\"}}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            string command = Command("UP_PD_RedBackBill");
            // The bill's type and number from the dialog's data are passed to the procedure in
            // that order.
            Assert.Contains("BillTypeID=201, BillNo=5,", command);
        }

        [Fact]
        public void AuditCenter_AuditsTheChosenStepAndShowsTheAnswer()
        {
            Answer answer = Call("/D9/D9.Report.Draft.BillAuditCenter.ajax/AuditBill",
                "{\"param\":{\"BillStepID\":12,\"AuditResult\":1,\"Explain\":\"同意\",\"IsAudit\":1}}");

            // The procedure's result is shown as the success text in CustomData.
            Assert.Contains("\"CustomData\":\"审核成功\"", answer.Body);
            string command = Command("UP_PD_AuditBill");
            Assert.Contains("BillStepID=12, AuditResult=1, Explain=同意,", command);
            Assert.Contains("IsAudit=1", command);
        }

        [Fact]
        public void SelectCXDetail_TakesTheLinesOfEachCheckedBill()
        {
            Answer answer = Call("/D9/D9.Report.Accounts.SelectCXDetail.ajax/GetDetailDataList",
                "{\"listParam\":[{\"BillNo\":11,\"BillType\":101,\"BillCode\":\"JH-11\"},{\"BillNo\":12,\"BillType\":101,\"BillCode\":\"JH-12\"}]}");

            Assert.Equal(200, answer.Status);
            // One procedure call is expected for each checked bill.
            string[] lines = SignedInSite.Site.TakeCommands().Where(c => c.StartsWith("UP_PD_QueryCXDetailList |")).ToArray();
            Assert.Equal(2, lines.Length);
            // The calls follow the order of listParam: bill 11 first, then bill 12.
            Assert.Contains("BillNo=11, BillType=101,", lines[0]);
            Assert.Contains("BillNo=12, BillType=101,", lines[1]);
        }

        [Fact]
        public void WeChatStatementDownload_TakesTheMerchantFromTheAccountsPaymentSettings()
        {
            Call("/D9/D9.Report.Accounts.WeiXinPayCheckQuery.ajax/DownLoadWeiXinBill", "{\"BillDate\":\"2026-05-02\"}");

            // The merchant settings are read from OT_OtherConfig rows with ConfigBelong = 4.
            Assert.Contains(SignedInSite.Site.TakeCommands(), c => c.Contains("from OT_OtherConfig where ConfigBelong = 4"));
        }

        [Fact]
        public void PartnerStatement_SecondPage_CarriesTheBalanceOfTheBillsOnTheFirst()
        {
            SignedInSite site = SignedInSite.SignedIn();
            string pagerId = SignedInSite.PagerId(site.Get("/Report/Accounts/BatchWLDZQuery.gspx"), "grid");
            // The opening receivable balance before the range is set to 100.
            site.Answer("AS BeforeARTotal", "[{\"BeforeARTotal\":100,\"BeforeBRTotal\":0,\"BeforeAPTotal\":0,\"BeforeBPTotal\":0}]");
            string bill = "{\"BTypeCode\":\"B07\",\"BillName\":\"销售单\",\"Red\":1,\"Property\":0,\"Qty\":1,\"Total\":10,\"Privilege\":0,\"MulATotal\":0,"
                + "\"ARTotal\":10,\"APTotal\":0,\"BRTotal\":0,\"BPTotal\":0,\"Freight\":0,\"FreightPayTotal\":0,\"FreightTotal\":0,\"IsReconciled\":0,\"ROWCOUNT\":4}";
            // Four identical bills of ARTotal 10 are answered, each reporting ROWCOUNT 4.
            site.Answer("UP_PD_QueryBatchWLDZ", "[" + string.Join(",", Enumerable.Repeat(bill, 4)) + "]");
            // Commands from opening the page are cleared before the grid request.
            site.TakeCommands();

            // This requests the second page of two rows.
            Answer answer = site.PagerData(pagerId, "{\"QueryF2\":1,\"BTypeID\":\"7\"}", 2, 2);

            Assert.False(answer.JsonError, answer.Body);
            // The procedure is asked for page 1 with size 4, which covers all rows up to the end
            // of the requested page, so the running balance can be carried through the rows before
            // it.
            Assert.Contains("pageNo=1, pageSize=4,", Command("UP_PD_QueryBatchWLDZ"));
            // The balances run 110, 120, 130 and 140 from the opening 100, and only rows three and
            // four, with 130 and 140, appear on the page.
            Assert.Equal(new[] { "130", "140" }, Regex.Matches(answer.Body, ",4,(\\d+),\"\",0,0\\]").Cast<Match>().Select(m => m.Groups[1].Value));
        }
    }
}
