using System;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Report
{
    /// <summary>
    /// The drafts, the posted bill's changes, the sale order detail, the goods ledger and the serial
    /// number trace (which open among the report screens of tests/Views): each query or web method
    /// reaches its procedure or SQL with the page's values; then the rules that they rest on.
    /// </summary>
    public class OutOfBuildReportsTests
    {
        private const string DraftBill = "/D9/D9.Report.Draft.DraftBill.ajax/";
        private const string PostBillModify = "/D9/D9.Report.PostBillModify.ajax/ModifyBill";

        // A posted sale bill as the change page's opener hands it, and the rows that its checks read.
        private const string SaleBillChange = "{\"data\":{\"BillTypeID\":201,\"BillNo\":7,\"BillCode\":\"XS-7\",\"BillDate\":\"2024-05-06\",\"ElyID\":4,\"DeptID\":2,"
            + "\"Summary\":\"改期\",\"Description\":\"\",\"LogistBillNo\":\"SF100\",\"IsInvoice\":1}}";

        /// <summary>Opens the report and sends a query of its grid's pager with the fields given (and QueryF2), as 查询 does.</summary>
        private static Answer Query(SignedInSite site, string page, string queryParams)
        {
            string pager = SignedInSite.PagerId(site.Get(page));
            site.TakeCommands();
            Answer answer = site.PagerData(pager, "{" + queryParams + ",\"QueryF2\":1}", 0, 15);
            Assert.True(answer.Status == 200, answer.Body);
            return answer;
        }

        private static string Command(SignedInSite site, string name)
        {
            return Assert.Single(site.TakeCommands(), c => c.StartsWith(name + " |", StringComparison.Ordinal));
        }

        /// <summary>The rows of the posted sale bill 7 that the change's checks read (its Red; none: no such bill).</summary>
        private static void PostedSaleBill(SignedInSite site, string red = "0")
        {
            site.Answer("FROM dbo.PD_BillType WHERE BillTypeID=@BillType", "[{\"BillTable\":\"PD_SellBill\",\"BillDetail\":\"PD_SellDetail\",\"InOutType\":1}]");
            site.Answer("FROM dbo.PD_BillType WHERE BillTypeID = @BillType", "[{\"BillTable\":\"PD_SellBill\"}]");
            site.Answer("SELECT TOP 1 Red FROM PD_SellBill", red == null ? "[]" : "[{\"Red\":" + red + "}]");
            site.Answer("SELECT IsInvoice FROM dbo.PD_SellBill", "[{\"IsInvoice\":1}]");
        }

        [Fact]
        public void TheGoodsLedgerQueriesItsLinesWithThePeriodTheWarehouseAndTheGoods()
        {
            SignedInSite site = SignedInSite.SignedIn();
            site.Answer("UP_PD_RGoodSDList", "[[{\"BFQty\":0}],[]]");

            Query(site, "/Report/Stock/RGoodSD.gspx", "\"BillStartDate\":\"2024-05-01\",\"BillEndDate\":\"2024-05-31\",\"WhsID\":\"3\",\"GoodsNo\":\"G5\",\"GoodsNoMatch\":1,\"ClickFlag\":1");

            string query = Command(site, "UP_PD_RGoodSDList");
            Assert.Contains("BillStartDate=2024-05-01, BillEndDate=2024-05-31, WhsTypeID=0, WhsID=3", query);
            Assert.Contains("GoodsNoMatch=1, GoodsNo=G5", query);
            Assert.Contains("OperatorID=1, ClickFlag=1", query);
        }

        [Fact]
        public void TheSerialNumberTraceQueriesWithTheSerialNumberAndThePartner()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Query(site, "/Report/Stock/SeriesNumStalkQuery.gspx", "\"BillStartDate\":\"2024-05-01\",\"BillEndDate\":\"2024-05-31\",\"BtypeID\":\"5\",\"SeriesNum\":\"SN-1\",\"SeriesNumMatch\":1,\"ClickFlag\":1");

            string query = Command(site, "UP_PD_SeriesNumStalkQuery");
            Assert.Contains("BillStartDate=2024-05-01, BillEndDate=2024-05-31", query);
            Assert.Contains("BtypeID=5", query);
            Assert.Contains("SeriesNumMatch=1, SeriesNum=SN-1, BillType=1, OperatorID=1", query);
        }

        [Fact]
        public void TheSaleOrderDetailQueriesWithThePeriodThePartnerAndTheGoodsAndAllStatesByDefault()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Query(site, "/Report/Sale/SaleOrderDetail.gspx", "\"ClickFlag\":false,\"BillStartDate\":\"2024-05-01\",\"BillEndDate\":\"2024-05-31\",\"BTypeID\":\"5\",\"GoodsNo\":\"G5\",\"GoodsNoMatch\":1");

            string query = Command(site, "UP_PD_QuerySaleOrderDetail");
            Assert.Contains("BillDateType=1, BillStartDate=05/01/2024 00:00:00", query);
            Assert.Contains("BTypeID=5", query);
            Assert.Contains("GoodsNoMatch=1, GoodsNo=G5", query);
            Assert.Contains("GiftStt=9, Stt_1=True, Stt_2=True, Stt_3=True, StopTag=9, OrderStr=BillCode ,GoodsNo ", query);
        }

        [Fact]
        public void ThePostedBillsChangeUpdatesItsHeaderAndItsListRowWithTheNewValues()
        {
            SignedInSite site = SignedInSite.SignedIn();
            PostedSaleBill(site);

            Answer answer = site.Call(PostBillModify, SaleBillChange);

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            string update = Assert.Single(site.TakeCommands(), c => c.StartsWith("UPDATE PD_SellBill", StringComparison.Ordinal));
            Assert.Contains("UPDATE dbo.PD_ListTable SET BillDate=@Billdate,DeptID=@DeptID,ElyID=@ElyID WHERE BillNo=@BillNo AND BillTypeID=@BillType", update);
            Assert.Contains("LogistBillNo=@LogistBillNo", update);
            Assert.Contains("BillType=201, LogistBillNo=SF100, BillNo=7, Billdate=2024-05-06, ElyID=4, DeptID=2, Summary=改期", update);
        }

        [Fact]
        public void TheDraftListQueriesWithThePeriodTheBillTypeAndTheBillCode()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Query(site, "/Report/Draft/DraftBill.gspx", "\"BillStartDate\":\"2024-05-01\",\"BillEndDate\":\"2024-05-31\",\"BillTypeID\":\"201\",\"BillCode\":\"XS\",\"BillCodeMatch\":0");

            string query = Command(site, "UP_OT_QueryDraftBill");
            Assert.Contains("BeginDate=2024-05-01, EndDate=2024-05-31, BillTypeID=201", query);
            Assert.Contains("BillCode=XS, BillCodeMatch=0", query);
            Assert.Contains("UserID=1", query);
        }

        [Fact]
        public void ADraftOpensInTheBillPageOfItsRow()
        {
            SignedInSite site = SignedInSite.SignedIn();
            site.Answer("UP_OT_QueryDraftBill", "[{\"rowcount\":1,\"BillNo\":9,\"BillTypeID\":201,\"BillCode\":\"XS-9\",\"MenuID\":1003,\"WebURL\":\"Bill/Sale/SaleBill.gspx\"}]");
            Answer list = Query(site, "/Report/Draft/DraftBill.gspx", "\"BillTypeID\":\"201\"");
            Assert.Contains("\"WebURL\"]", list.Body);
            Assert.Contains("[1,9,201,\"XS-9\",1003,\"Bill/Sale/SaleBill.gspx\"]", list.Body);

            // The double click's openPage: the row's page with its BillNo.
            Answer bill = site.Get("/Bill/Sale/SaleBill.gspx?pageParams=" + Uri.EscapeDataString("{\"BillNo\":9}"));

            Assert.Equal(200, bill.Status);
            Assert.Contains("UP_PD_SellLoadBill | BillNo=9", site.TakeCommands());
        }

        [Fact]
        public void ADraftIsDeletedWithItsTypeAndTheOperator()
        {
            SignedInSite site = SignedInSite.SignedIn();
            site.Answer("select count(1) as count from", "[{\"count\":1}]");
            site.Answer("select isnull(AuditStatus,0) as AuditStatus,IsDraft,Red", "[{\"AuditStatus\":2,\"IsDraft\":1,\"Red\":0}]");

            Answer answer = site.Call(DraftBill + "DeleteMulBill", "{\"param\":[{\"BillNo\":9,\"BillTypeID\":201,\"BillCode\":\"XS-9\",\"BillName\":\"销售出库单\",\"MenuID\":1003}]}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            string delete = Command(site, "UP_PD_DeleteDraftBill");
            Assert.Contains("BillNo=9", delete);
            Assert.Contains("BillTypeID=201", delete);
            Assert.Contains("OperatorID=1", delete);
        }

        // With an audit setting in use, the batch delete asks the delete rules: a draft that its creator
        // changed (7) may be deleted, though it may not be posted.
        [Fact]
        public void ABatchDeleteOfADraftItsCreatorChangedDeletesIt()
        {
            SignedInSite site = SignedInSite.SignedIn();
            site.Answer("select count(1) as count from", "[{\"count\":1}]");
            site.Answer("FROM dbo.SS_AuditSet s", "[{\"AuditSetID\":1,\"ItemsID\":1,\"Value\":0}]");
            site.Answer("select isnull(AuditStatus,0) as AuditStatus,IsDraft,Red", "[{\"AuditStatus\":7,\"IsDraft\":1,\"Red\":0}]");

            Answer answer = site.Call(DraftBill + "DeleteMulBill", "{\"param\":[{\"BillNo\":9,\"BillTypeID\":201,\"BillCode\":\"XS-9\",\"BillName\":\"销售出库单\",\"MenuID\":1003}]}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            Assert.Contains("BillNo=9", Command(site, "UP_PD_DeleteDraftBill"));
        }

        // With an audit setting in use for the bill type, its audit state decides whether a draft may be
        // deleted (useType 0) or posted (1); a posted bill never is, and the lending kind is not checked.
        [Theory]
        [InlineData(201, 2, 1, 0, 0, null)]
        [InlineData(201, 7, 1, 0, 0, null)]
        [InlineData(201, 1, 1, 0, 0, null)]
        [InlineData(201, 3, 1, 0, 0, "该单据的审核状态不允许删除单据！")]
        [InlineData(201, 6, 1, 0, 1, null)]
        [InlineData(201, 5, 1, 0, 1, null)]
        [InlineData(201, 1, 1, 0, 1, "该单据的审核状态不允许过账单据！")]
        [InlineData(201, 2, 0, 0, 0, "该单据为过账状态不允许删除单据！")]
        [InlineData(325, 0, 0, 0, 0, null)]
        public void ADraftsAuditStateDecidesWhetherItMayBeDeletedOrPosted(int billType, int auditStatus, int isDraft, int red, int useType, string refusal)
        {
            SignedInSite site = SignedInSite.SignedIn();
            site.Answer("FROM dbo.SS_AuditSet s", "[{\"AuditSetID\":1,\"ItemsID\":1,\"Value\":0}]");
            site.Answer("select isnull(AuditStatus,0) as AuditStatus,IsDraft,Red",
                "[{\"AuditStatus\":" + auditStatus + ",\"IsDraft\":" + isDraft + ",\"Red\":" + red + "}]");

            Answer answer = site.Call(DraftBill + "CheckAudit", "{\"BillNo\":9,\"BillType\":" + billType + ",\"useType\":" + useType + "}");

            Assert.Equal(refusal == null ? "null" : "\"" + refusal + "\"", answer.Body);
        }

        // The change of a posted bill is refused, and nothing updated, for a bill that is not there or
        // was reversed, a date before the current period, and an invoiced bill's invoice state.
        [Theory]
        [InlineData("missing", "当前单据不存在！")]
        [InlineData("red", "当前单据已被红字反冲,不允许进行单据修改，请确认！")]
        [InlineData("period", "修改后单据日期不能小于本期开始日期，请确认！")]
        [InlineData("invoiced", "当前单据已被开票，不能修改是否开票状态，请确认！")]
        public void APostedBillsChangeIsRefused(string why, string refusal)
        {
            SignedInSite site = SignedInSite.SignedIn();
            if (why == "period") { site.Answer("from Ss_MonthProc Where Name='本期' and StartDate>@BillDate", "[{\"c\":1}]"); }
            if (why == "invoiced") { site.Answer("FROM dbo.MF_SellInvoiceDetail WHERE SellBillNo", "[{\"c\":1}]"); }
            PostedSaleBill(site, why == "missing" ? null : why == "red" ? "1" : "0");

            Answer answer = site.Call(PostBillModify, why == "invoiced" ? SaleBillChange.Replace("\"IsInvoice\":1", "\"IsInvoice\":0") : SaleBillChange);

            Assert.Contains("\"CustomData\":\"" + refusal + "\"", answer.Body);
            Assert.Contains("\"IsSuccess\":false", answer.Body);
            Assert.DoesNotContain(site.TakeCommands(), c => c.StartsWith("UPDATE", StringComparison.Ordinal));
        }

        // The sort of the sale order detail: two fields, each descending only for OrderSeq 2; a field that
        // is not a plain column name is dropped; with none, by bill code, then goods number.
        [Theory]
        [InlineData("BillCode", 1, "GoodsNo", 1, "BillCode ,GoodsNo ")]
        [InlineData("BillDate", 2, "GoodsNo", 1, "BillDate Desc,GoodsNo ")]
        [InlineData("BillDate", 3, "", 1, "BillDate ")]
        [InlineData("BillDate;DROP TABLE PD_SellBill", 2, "GoodsNo", 2, "GoodsNo Desc")]
        [InlineData("", 1, "", 1, "BillCode ,GoodsNo ")]
        public void TheSaleOrderDetailSortsByTheFieldsAndDirectionsAsked(string order1, int seq1, string order2, int seq2, string orderStr)
        {
            SignedInSite site = SignedInSite.SignedIn();

            Query(site, "/Report/Sale/SaleOrderDetail.gspx", "\"ClickFlag\":false,\"Order1\":\"" + order1 + "\",\"OrderSeq1\":" + seq1 + ",\"Order2\":\"" + order2 + "\",\"OrderSeq2\":" + seq2);

            Assert.Contains("OrderStr=" + orderStr + ", IsHistory=", Command(site, "UP_PD_QuerySaleOrderDetail"));
        }

        [Fact]
        public void ASaleOrderLinesRemainderIsStoppedOnAStoppedLineElseOpenAndOnlyPositiveAmountsShow()
        {
            SignedInSite site = SignedInSite.SignedIn();
            site.Answer("UP_PD_QuerySaleOrderDetail", "[{\"rowcount\":2,\"BillCode\":\"DD-1\",\"StopTag\":1,\"BSQty\":10,\"TaxTotal\":100,\"ComQty\":7,\"ComTotal\":70},"
                + "{\"rowcount\":2,\"BillCode\":\"DD-2\",\"StopTag\":0,\"BSQty\":10,\"TaxTotal\":100,\"ComQty\":11,\"ComTotal\":95}]");

            string rows = Query(site, "/Report/Sale/SaleOrderDetail.gspx", "\"ClickFlag\":false").Body;

            // The lines' own columns, then NotComQty, NotComTotal, OverQty, OverTotal, StopQty and StopTotal.
            Assert.Contains("[2,\"DD-1\",1,10,100,7,70,null,null,null,null,3,30]", rows);
            Assert.Contains("[2,\"DD-2\",0,10,100,11,95,null,5,1,null,null,null]", rows);
        }

        // The goods ledger opened with ClickFlag shows the opening balance to four decimals, with a
        // leading zero between -1 and 1.
        [Theory]
        [InlineData("0.83456", "0.8346")]
        public void TheGoodsLedgersOpeningBalanceShowsToFourDecimals(string stored, string shown)
        {
            SignedInSite site = SignedInSite.SignedIn();
            site.Answer("UP_PD_RGoodSDBBData", "[{\"BFQty\":" + stored + ",\"BFTotal\":" + stored + "}]");
            site.Answer("UP_PD_RGoodSDList", "[[{\"BFQty\":0}],[]]");

            Answer page = site.Get("/Report/Stock/RGoodSD.gspx?pageParams=" + Uri.EscapeDataString("{\"ClickFlag\":1,\"WhsID\":\"3\"}"));

            Assert.Contains(">" + shown + "<", page.Body);
            Assert.Contains("UP_PD_RGoodSDBBData |", string.Join("\n", site.TakeCommands()));
        }
    }
}
