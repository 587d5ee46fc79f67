using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using D9.Bill.Vip;
using D9.BLL.Bill.Sale;
using D9.Interface.Model;
using D9.Model.Bill;
using D9.Tests.Hosting;
using D9.Tests.Views;
using D9.Tests.Web;
using Galbenia.Web.Script;
using SqlServerStub;
using Xunit;

namespace D9.Tests.Bill
{
    /// <summary>
    /// The sale invoice, the points adjustment and the card points detail: each opens for the signed-in
    /// user and its save, audit or query reaches its posting class, VipCardService or procedure with the
    /// page's values; then the rules that they rest on (a card's level, a closed period).
    /// </summary>
    public class InvoiceVipTests : IDisposable
    {
        private const string Invoice = "/D9/D9.Bill.Sale.SaleInvoice.ajax/";

        public void Dispose()
        {
            StubAnswers.Clear();
            HttpContext.Current = null;
        }

        private static string Single(string[] commands, string text, params string[] values)
        {
            string command = Assert.Single(commands, c => c.StartsWith(text, StringComparison.Ordinal));
            foreach (string value in values)
            {
                Assert.Contains(value, command);
            }
            return command;
        }

        [Fact]
        public void EachPageOpens()
        {
            // The invoice as saved (UP_PD_QuerySaleInvoiceData), the adjustment of a card that its opener gives.
            Assert.Empty(Screens.NotRendering(new[] { "/Bill/Sale/SaleInvoice.gspx", "/Bill/Vip/AdjustmentBill.gspx", "/Report/Vip/VipCardCentDetail.gspx" },
                new Dictionary<string, string> { { "/Bill/Sale/SaleInvoice.gspx", "{\"BillNo\":41}" }, { "/Bill/Vip/AdjustmentBill.gspx", "{\"VipCardID\":9,\"VipCardNO\":\"V009\"}" } }));
        }

        [Fact]
        public void SaleInvoice_SaveReachesItsPostingClassWithTheInvoiceItsLinesAndItsBills()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call(Invoice + "SaveBill", "{\"bill\":{\"BillNo\":0,\"BillType\":\"508\",\"BillCode\":\"XP-001\",\"BillDate\":\"2026-12-13\",\"BTypeID\":5,"
                + "\"BTypeName\":\"华联超市\",\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"InvoiceType\":1,\"InvoiceMode\":2,\"InvoiceCode\":\"No.88\",\"InvoiceTotal\":117,"
                + "\"TaxTotal\":17,\"Summary\":\"\",\"Description\":\"\",\"IsDraft\":1,"
                + "\"Details\":[{\"SellBillNo\":9,\"SellDID\":21,\"InvoiceQty\":10,\"InvoiceTotal\":117,\"TaxRate\":17,\"Tax\":17,\"GoodsMsg\":\"水杯\",\"Remark\":\"\"}],"
                + "\"BillDetails\":[{\"SellBillNo\":9,\"InvoiceTotal\":117,\"TaxRate\":17,\"Tax\":17,\"Remark\":\"十二月\"}]}}");

            string[] commands = site.TakeCommands();
            Assert.Contains("单据【XP-001】保存成功", answer.Body);
            Single(commands, "UP_MF_SaveSellInvoiceBill |", " BillType=508,", " BTypeID=5,", " InvoiceMode=2,", " InvoiceCode=No.88,", " InvoiceTotal=117,", " IsDraft=1,");
            Single(commands, "UP_MF_SaveSellInvoiceDetail |", "SellBillNo=9,", " SellDID=21,", " InvoiceQty=10,", " BillNo=41,", " RowNo=1");
            Single(commands, "UP_MF_SaveSellInvoiceContent |", "SellBillNo=9,", " InvoiceTotal=117,", " Remark=十二月,", " BillNo=41, RowNo=1");
        }

        [Fact]
        public void SaleInvoice_AuditPostsTheSavedInvoiceAndAntiAuditUndoesItAfterItsChecks()
        {
            SignedInSite site = SignedInSite.SignedIn();

            site.Call(Invoice + "SaveBill", "{\"bill\":{\"BillNo\":0,\"BillType\":\"508\",\"BillCode\":\"XP-002\",\"BillDate\":\"2026-12-13\",\"BTypeID\":5,\"ElyID\":3,"
                + "\"InvoiceMode\":3,\"InvoiceTotal\":50,\"IsDraft\":0,\"Details\":[{\"InvoiceQty\":1,\"InvoiceTotal\":50}],\"BillDetails\":[]}}");
            Single(site.TakeCommands(), "UP_PD_PostingBill |", "BillTypeID=508,", " BillNo=41,");

            Answer answer = site.Call(Invoice + "AntiAudit", "{\"billNo\":41,\"billDate\":\"2026-12-13\",\"invoiceMode\":3}");

            string[] commands = site.TakeCommands();
            Assert.False(answer.JsonError, answer.Body);
            Single(commands, "UP_MF_CheckSellInvoiceHistory |", "BillNo=41");
            Single(commands, "Select Count(1) from Ss_MonthProc", "BillDate=2026-12-13");
            Single(commands, "UP_MF_CheckSellInvoiceSourceBill |", "BillNo=41, InvoiceMode=3");
            Single(commands, "UP_MF_AuditSellInvoice |", "BillNo=41, Mode=0");
        }

        [Theory]
        [InlineData("\"\"", "BtypeID=0")]
        [InlineData("12", "BtypeID=12")]
        public void SaleInvoice_LoadsTheCustomersSaleBillsAndTheInvoicesLines(string btypeID, string asked)
        {
            SignedInSite site = SignedInSite.SignedIn();

            site.Call(Invoice + "GetInvoiceBillData", "{\"param\":{\"BtypeID\":" + btypeID + ",\"BillNo\":0}}");
            site.Call(Invoice + "GetGridData", "{\"billNo\":41}");

            string[] commands = site.TakeCommands();
            Single(commands, "UP_MF_QuerySellInvoiceSourceBill |", asked, "InvoiceBillType=SellInvoiceBill");
            Single(commands, "SELECT * FROM MF_SellInvoiceDetail WHERE BillNo = @BillNo |", "BillNo=41");
        }

        [Fact]
        public void AdjustmentBill_TakesThePointsOffTheCardAndMovesItToTheLevelOfItsNewBalance()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.Bill.Vip.AdjustmentBill.ajax/Save", "{\"data\":{\"VipCardID\":9,\"AdjustCentMatch\":\"1\",\"AdjustCent\":200,\"AdjRemark\":\"退积分\"}}");

            string[] commands = site.TakeCommands();
            Assert.Contains("\"IsSuccess\":true", answer.Body);
            Single(commands, " UPDATE VS_VipCard SET CentBalance", "VipCardID=9, AdjustCent=-200");
            Single(commands, " INSERT INTO VS_CentAdjust", "VipCardID=9, AdjustCent=-200, Remark=退积分, Creator=1");
            // The card's balance of 800 reaches type 2 (500) and not type 3 (1000).
            Single(commands, "UPDATE dbo.VS_VipCard SET VipCardTypeID", "VipCardID=9, VipCardTypeID=2");
        }

        [Fact]
        public void VipCardCentDetail_QueriesTheCardsMovementsAfterTheBalanceCarriedIn()
        {
            SignedInSite site = SignedInSite.SignedIn();
            string pager = SignedInSite.PagerId(site.Get("/Report/Vip/VipCardCentDetail.gspx"));
            site.TakeCommands();

            Answer answer = site.PagerData(pager, "{\"VipCardID\":\"9\",\"BeginDate\":\"2026-12-01\",\"EndDate\":\"2026-12-13\",\"BeginCent\":100,\"IsHistory\":0,\"QueryF2\":1}", 0, 15);
            Answer before = site.Call("/D9/D9.Report.Vip.VipCardCentDetail.ajax/GetBeforeCent", "{\"vipcardID\":9,\"beginCent\":100,\"startDate\":\"2026-12-01\"}");

            Assert.True(answer.Status == 200, answer.Body);
            // 100 points at the start and 30 from the card's earlier bills.
            Single(site.TakeCommands(), "UP_VS_VipCardCentDetail |", "VipCardID=9, BeforeCent=130, BeginDate=12/01/2026 00:00:00, EndDate=12/13/2026 00:00:00, IsHistory=0");
            Assert.Equal("130", before.Body);
        }

        [Fact]
        public void VipCardCentDetail_OpenedWithoutABeginDateCarriesInTheBalanceUpToTheFirstOfTheMonth()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer page = site.Get("/Report/Vip/VipCardCentDetail.gspx");

            Assert.Equal(200, page.Status);
            // The begin date that the page shows, the first of the month at midnight.
            Single(site.TakeCommands(), " SELECT SUM(Cent) AS Cent FROM (", "| Date=" + Convert.ToString(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)) + ", ");
        }

        /// <summary>
        /// A card's new level (VipCardService): by top-up (LevelUpType 1, TotalMoney) or by points (2,
        /// CentBalance) against the thresholds of the types of the same kind (1: 0, 2: 1000, 3: 5000 for
        /// top-up, 4: 100, 5: 500 for points); only a card whose points rule is 2 (计算) comes down; a sale
        /// leaves a card with no points rule (0) unless it is reversed, and never re-rates a top-up card.
        /// </summary>
        [Theory]
        [InlineData(601, false, 2, 1, 1, 6000, 0, 3)]    // a top-up past 5000
        [InlineData(601, false, 3, 1, 1, 3000, 0, 0)]    // below its own 5000, points rule 递增: stays
        [InlineData(601, false, 3, 1, 2, 3000, 0, 2)]    // the same with 计算: comes down to 1000
        [InlineData(601, false, 5, 2, 2, 0, 50, 4)]      // below every points type: the lowest
        [InlineData(601, false, 4, 2, 2, 0, 50, 0)]      // already the lowest: stays
        [InlineData(201, false, 4, 2, 0, 0, 600, 0)]     // a sale, no points rule: left alone
        [InlineData(201, true, 4, 2, 0, 0, 600, 5)]      // its reversal is re-rated
        [InlineData(202, false, 1, 1, 1, 6000, 0, 0)]    // a sale return never re-rates a top-up card
        public void VipCardService_MovesTheCardToTheHighestTypeItReaches(int billType, bool isRed, int cardType, int levelUpType, int centUpType,
            int totalMoney, int centBalance, int expectedType)
        {
            PagesTests.SignIn();
            StubAnswers.Add("FROM dbo.VS_VipCardType a INNER JOIN dbo.VS_VipCard b", Table(new object[] { cardType, levelUpType, centUpType, totalMoney, centBalance }));
            StubAnswers.Add("FROM dbo.VS_VipCardType a WHERE a.AutoLevelUp = 1", Table(
                new object[] { 1, 1, centUpType, 0, 0 }, new object[] { 2, 1, centUpType, 0, 0 }, new object[] { 3, 1, centUpType, 0, 0 },
                new object[] { 4, 2, centUpType, 0, 0 }, new object[] { 5, 2, centUpType, 0, 0 }));
            CommandLog.Clear();

            new VipCardService().UpdateVipCardType(new BillVipCard { VipCardID = 9, BillType = (BillType)billType, IsRed = isRed });

            RecordedCommand update = CommandLog.Commands.SingleOrDefault(c => c.CommandText.StartsWith("UPDATE dbo.VS_VipCard", StringComparison.Ordinal));
            Assert.Equal(expectedType, update == null ? 0 : Convert.ToInt32(update["@VipCardTypeID"]));
        }

        // A card type row: its id, level-up type and points rule, and the card's total and balance; each
        // type's threshold is its place among the types of its kind (1: 0, 2: 1000, 3: 5000; 4: 100, 5: 500).
        private static DataTable Table(params object[][] rows)
        {
            int[] money = { 0, 0, 1000, 5000, 0, 0 }, cent = { 0, 0, 0, 0, 100, 500 };
            var table = new DataTable();
            foreach (string column in new[] { "VipCardID", "VipCardTypeID", "LevelUpType", "CentUpType", "TotalMoney", "CentBalance", "LevelUpMoney", "LevelUpCent" })
            {
                table.Columns.Add(column, typeof(int));
            }
            table.Columns.Add("AutoLevelUp", typeof(bool));
            foreach (object[] row in rows)
            {
                int type = (int)row[0];
                table.Rows.Add(9, type, row[1], row[2], row[3], row[4], money[type], cent[type], true);
            }
            return table;
        }

        [Fact]
        public void SaleInvoice_AntiAuditInAClosedPeriodIsRefusedAndUndoesNothing()
        {
            PagesTests.SignIn();
            var closed = new DataTable();
            closed.Columns.Add("Closed", typeof(int));
            closed.Rows.Add(1);
            StubAnswers.Add("from Ss_MonthProc", closed);
            CommandLog.Clear();

            Exception refused = Assert.Throws<Exception>(() => new SaleInvoiceBLL().AntiAudit(41, "2020-01-01", 3));

            Assert.Equal("已月结存的发票不能反审核！", refused.Message);
            Assert.DoesNotContain(CommandLog.Commands, c => c.CommandText.StartsWith("UP_MF_AuditSellInvoice", StringComparison.Ordinal));
        }

        [Fact]
        public void AdjustmentBill_ForACardThatIsNotThereSavesNoAdjustmentAndChangesNoLevel()
        {
            PagesTests.SignIn();
            CommandLog.Clear();

            IResultData result = new AdjustmentBill().Save(new HashObject { { "VipCardID", 77 }, { "AdjustCentMatch", 0 }, { "AdjustCent", 50 }, { "AdjRemark", "" } });

            Assert.False(result.IsSuccess);
            Assert.Equal("积分调整保存失败", result.CustomData);
            Assert.Single(CommandLog.Commands);
        }
    }
}
