/*
 * Drives the account bill pages through a signed-in site and checks the command texts recorded for
 * each call, which read as the procedure or SQL, a bar, then name=value pairs. Bill builds the
 * JSON posted to SaveBill around a header fragment and detail rows. Save posts it, checks the
 * status and the expected text, and returns the commands. Command finds the one command starting
 * with a given text and checks each expected fragment in it. The RetSettle tests call
 * PayRecBillPostBLL directly, with a canned Red value in StubAnswers that is cleared afterwards.
 */
using System;
using System.Data;
using D9.BLL.Bill.Accounts;
using D9.Interface.Model;
using D9.Tests.Hosting;
using SqlServerStub;
using Xunit;

namespace D9.Tests.Bill
{
    /// <summary>
    /// The receipt, payment, transfer, fee, other income and business voucher pages: each opens, and
    /// its save and post reach its posting class and procedures with the page's values; a bill with no
    /// partner or account is refused with the class's message before anything is saved.
    /// </summary>
    public class AccountBillsTests
    {
        /// <summary>
        /// header is inserted after Description with no braces around it, so it must start with a
        /// field, not a brace or comma, and must not end with a comma; details is the contents of
        /// the Details array.
        /// </summary>
        private static string Bill(string header, string details)
        {
            return "{\"bill\":{\"BillNo\":0,\"BillDate\":\"2026-12-13\",\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"Summary\":\"\",\"Description\":\"\","
                + header + ",\"Details\":[" + details + "]}}";
        }

        /// <summary>
        /// Checks only the status and that saved appears in the body, so it serves both successful
        /// saves and refusals whose message is the expected text.
        /// </summary>
        private static string[] Save(SignedInSite site, string page, string bill, string saved)
        {
            Answer answer = site.Call("/D9/D9.Bill.Accounts." + page + ".ajax/SaveBill", bill);
            Assert.Equal(200, answer.Status);
            Assert.Contains(saved, answer.Body);
            return site.TakeCommands();
        }

        private static void Command(string[] commands, string procedure, params string[] values)
        {
            // Fails when no command, or more than one, starts with procedure; leading blanks are
            // trimmed before comparing.
            string command = Assert.Single(commands, c => c.TrimStart().StartsWith(procedure, StringComparison.Ordinal));
            foreach (string value in values)
            {
                // Fragments keep their leading space and trailing comma so that, for example, "
                // Total=120," cannot match inside "PaidTotal=120," or "PayRecTotal=120,".
                Assert.Contains(value, command);
            }
        }

        [Fact]
        public void EachPageOpens()
        {
            // NotRendering is expected to return no paths; any paths it does return name the pages
            // that failed.
            Assert.Empty(Views.Screens.NotRendering(new[]
            {
                "/Bill/Accounts/GatheringBill.gspx", "/Bill/Accounts/PaymentBill.gspx", "/Bill/Accounts/TransfersBill.gspx",
                "/Bill/Accounts/YBFYBill.gspx", "/Bill/Accounts/OtherMoneyBill.gspx", "/Bill/Accounts/BizCredenceBill.gspx"
            }));
        }

        [Theory]
        [InlineData("GatheringBill", 402)]
        [InlineData("PaymentBill", 401)]
        public void ReceiptAndPayment_PostTheirPartnerAccountsAndSettledBillsThroughPayRecBill(string page, int billType)
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, page, Bill("\"BillType\":\"" + billType + "\",\"BillCode\":\"SK-001\",\"BTypeID\":5,\"BTypeName\":\"华联超市\",\"IsDraft\":0,"
                + "\"Total\":120,\"Privilege\":2,\"PayRecDetails\":[{\"BillTypeID\":201,\"BillNo\":9,\"BillCode\":\"XC-009\",\"Total\":35,\"PaidTotal\":35}]",
                "{\"FinanceID\":4,\"FinanceName\":\"现金\",\"Total\":120,\"Remark\":\"\"}"), "单据【SK-001】过账成功");

            // IsDraft 0 makes the save also post the bill, so the header, account line and
            // settled-bill commands, and then UP_PD_PostingBill, must each appear exactly once.
            Command(commands, "UP_MF_SavePayRecBill |", " BillType=" + billType + ",", " BTypeID=5,", " Total=120,", " Privilege=2,");
            // The account line carries BillNo 41 although the page sent 0, so the number given to
            // the saved header is passed on to the later commands.
            Command(commands, "UP_MF_SavePayRecDetail", "FinanceID=4,", " Total=120,", " BillNo=41, BillTypeID=" + billType + ", RowNo=1");
            // The settled bill keeps its own type 201 and number 9, while PayRecBillNo and
            // PayRecType tie it to this receipt or payment.
            Command(commands, "UP_MF_SavePayRecList", "BillTypeID=201,", " BillNo=9,", " PaidTotal=35,", " PayRecBillNo=41, PayRecType=" + billType);
            Command(commands, "UP_PD_PostingBill", "BillTypeID=" + billType + ", BillNo=41, OperatorID=1");
        }

        [Theory]
        [InlineData("{\"BillNo\":41}", true)]
        [InlineData("{\"BillNo\":41,\"Type\":\"Copy\"}", false)]
        public void ReceiptOpenedWithItsBillNo_BindsItsAccountsAndItsSettledBillsUnlessCopied(string pageParams, bool settled)
        {
            SignedInSite site = SignedInSite.SignedIn();

            // pageParams is escaped so that its quotes and braces survive as one query-string
            // value.
            Answer answer = site.Get("/Bill/Accounts/GatheringBill.gspx?pageParams=" + Uri.EscapeDataString(pageParams));

            Assert.Equal(200, answer.Status);
            Assert.Contains("UP_PD_QueryPayRecBillData | BillNo=41", site.TakeCommands());
            // Only the text from the page's dataBind call onward is searched, so the expected
            // values must be in the bound data and not elsewhere in the page.
            string data = answer.Body.Substring(answer.Body.IndexOf("dataBind('", StringComparison.Ordinal));
            Assert.Contains("\"FinanceName\":\"现金\"", data);
            // Opened as a copy, the page still binds the account line but not the settled bill
            // XC-009.
            Assert.Equal(settled, data.Contains("\"BillCode\":\"XC-009\""));
        }

        [Fact]
        public void TransfersBill_SavesItsAccountsAndTheFeeThroughTransfersBill()
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, "TransfersBill", Bill("\"BillType\":\"406\",\"BillCode\":\"ZK-001\",\"FinanceID\":4,\"PayRecTotal\":100,\"FeeFinanceID\":6,"
                + "\"FeeTotal\":1.5,\"IsDraft\":1,\"Total\":100", "{\"FinanceID\":7,\"FinanceName\":\"银行\",\"Total\":100,\"Remark\":\"\"}"), "单据【ZK-001】保存成功");

            // IsDraft 1 saves without posting, so the expected text is the save message and no
            // posting command is checked.
            Command(commands, "UP_PD_SaveTransfersBill |", " BillType=406,", " FinanceID=4,", " PayRecTotal=100,", " FeeFinanceID=6,", " FeeTotal=1.5,");
            Command(commands, "UP_PD_SaveTransfersDetail", "FinanceID=7,", " Total=100,", " BillTypeID=406, RowNo=1");
        }

        [Fact]
        public void FeeBill_SavesItsPartnerExpensesAndPayingAccountsThroughGeneralBill()
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, "YBFYBill", Bill("\"BillType\":\"404\",\"BillCode\":\"FY-001\",\"BTypeID\":5,\"FinanceID\":4,\"PayRecTotal\":80,\"IsDraft\":1,"
                + "\"Total\":80,\"IsAccounts\":1,\"MulAccount\":[{\"FinanceID\":4,\"Total\":80}]", "{\"FinanceID\":3,\"FinanceName\":\"办公费\",\"Total\":80,\"Remark\":\"\"}"),
                "单据【FY-001】保存成功");

            Command(commands, "UP_MF_SaveFeeRecBill |", " BillType=404,", " BTypeID=5,", " FinanceID=4,", " PayRecTotal=80,");
            Command(commands, "UP_MF_SaveFeeRecDetail", "FinanceID=3,", " Total=80,", " BillTypeID=404, RowNo=1");
            // As a draft, the paying account is inserted with BillNo 0.
            Command(commands, "INSERT INTO PD_MulAccounts", "BillTypeID=404, BillNo=0, FinanceID=4, Total=80");
        }

        [Fact]
        public void OtherMoneyBill_SavesThroughOtherMoneyBill()
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, "OtherMoneyBill", Bill("\"BillType\":\"405\",\"BillCode\":\"QS-001\",\"BTypeID\":5,\"FinanceID\":4,\"IsDraft\":1,\"Total\":60",
                "{\"FinanceID\":3,\"FinanceName\":\"利息\",\"Total\":60,\"Remark\":\"\"}"), "单据【QS-001】保存成功");

            Command(commands, "UP_PD_SaveOtherMoneyBill |", " BillType=405,", " BTypeID=5,", " FinanceID=4,", " Total=60,");
            Command(commands, "UP_PD_SaveOtherMoneyDetail", "FinanceID=3,", " Total=60,", " BillTypeID=405, RowNo=1");
        }

        [Fact]
        public void BizCredenceBill_SavesItsDebitAndCreditLinesUnderItsOwnBillType()
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, "BizCredenceBill", Bill("\"BillType\":\"509\",\"BillCode\":\"PZ-001\",\"IsDraft\":1",
                "{\"FinanceID\":3,\"FinanceName\":\"办公费\",\"BTypeID\":5,\"JTotal\":100,\"DTotal\":0,\"Summary\":\"报销\"}"), "单据【PZ-001】保存成功");

            Command(commands, "INSERT INTO dbo.MF_BizCredenceBill", "BillTypeID=509,", " BillCode=PZ-001,");
            // The line's numbers go into the temporary table inline, while its summary text is
            // passed as the parameter Summary0.
            Command(commands, "CREATE TABLE #temptable", "(0,3,5,0,0,100,0,@Summary0) SELECT * FROM #temptable ORDER BY id  DROP TABLE #temptable | Summary0=报销");
        }

        [Fact]
        public void NoPaidBills_AreAskedWithThePagesParametersForItsBillType()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.Bill.Accounts.GatheringBill.ajax/LoadNoPaidBill", "{\"param\":{\"pageNo\":1,\"pageSize\":500,\"BtypeID\":5,\"PayRecBillNo\":0}}");

            Assert.Equal(200, answer.Status);
            // PayRecType is sent as the page name rather than as the bill type number.
            Assert.Contains("UP_PD_NoPaidBillSelect | pageNo=1, pageSize=500, BtypeID=5, PayRecBillNo=0, PayRecType=GatheringBill", site.TakeCommands());
        }

        [Theory]
        [InlineData("GatheringBill", "{\"BillType\":\"402\",\"BillCode\":\"SK-001\",\"BTypeID\":0,\"IsDraft\":1,\"Total\":5", "{\"FinanceID\":4,\"Total\":5}", "请选择往来单位！")]
        [InlineData("GatheringBill", "{\"BillType\":\"402\",\"BillCode\":\"SK-001\",\"BTypeID\":5,\"IsDraft\":1,\"Total\":5", "{\"FinanceID\":0,\"Total\":5}", "请选择收款账户！")]
        [InlineData("PaymentBill", "{\"BillType\":\"401\",\"BillCode\":\"FK-001\",\"BTypeID\":5,\"IsDraft\":1,\"Total\":5", "{\"FinanceID\":0,\"Total\":5}", "请选择付款账户！")]
        [InlineData("TransfersBill", "{\"BillType\":\"406\",\"BillCode\":\"ZK-001\",\"FinanceID\":4,\"IsDraft\":1,\"Total\":5", "{\"FinanceID\":0,\"Total\":5}", "请选择账户！")]
        [InlineData("YBFYBill", "{\"BillType\":\"404\",\"BillCode\":\"FY-001\",\"BTypeID\":5,\"IsDraft\":1,\"Total\":5", "{\"FinanceID\":0,\"Total\":5}", "请选择费用项目！")]
        public void BillWithoutPartnerOrAccount_IsRefusedWithTheClassMessageBeforeAnythingIsSaved(string page, string header, string detail, string message)
        {
            SignedInSite site = SignedInSite.SignedIn();

            // Substring(1) drops the leading brace from the header data so that Bill can place the
            // fields after Description.
            string[] commands = Save(site, page, Bill(header.Substring(1), detail), message);

            // The save procedures of both families start with UP_MF_Save or UP_PD_Save, so none of
            // them may have run.
            Assert.DoesNotContain(commands, c => c.StartsWith("UP_MF_Save", StringComparison.Ordinal) || c.StartsWith("UP_PD_Save", StringComparison.Ordinal));
        }

        [Fact]
        public void RetSettle_OfABillNotPosted_IsRefused()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.Bill.Accounts.PaymentBill.ajax/CheckCanRetSettle", "{\"billNo\":41}");

            Assert.Contains("\"IsSuccess\":false", answer.Body);
            Assert.Contains("单据未过账，不能回款结算！", answer.Body);
            // The lookup asks only for posted bills (IsDraft=0); with no row returned, the bill
            // counts as not posted.
            Assert.Contains("SELECT TOP 1 Red FROM MF_PayRecBill WHERE BillNo=@BillNo AND IsDraft=0 | BillNo=41", site.TakeCommands());
        }

        [Theory]
        [InlineData(0, true, null)]
        [InlineData(1, false, "单据已红字反冲，不能回款结算！")]
        public void RetSettle_OfAPostedBill_IsAllowedUnlessRedReversed(int red, bool allowed, string message)
        {
            DataTable rows = new DataTable();
            rows.Columns.Add("Red", typeof(int));
            rows.Rows.Add(red);
            // Cleared first so that only this Red row answers the MF_PayRecBill lookup.
            StubAnswers.Clear();
            StubAnswers.Add("FROM MF_PayRecBill", rows);
            try
            {
                // Called on the business class directly, so no page, session or sign-in is
                // involved.
                IResultData result = new PayRecBillPostBLL { ConnectionString = TestRequests.StubDb }.CheckCanRetSettle(41);

                Assert.Equal(allowed, result.IsSuccess);
                // Msg is expected to be null when settling is allowed, and the class's message
                // when the bill was red-reversed.
                Assert.Equal(message, result.Msg);
            }
            finally
            {
                // Cleared so that the Red row cannot answer queries in later tests.
                StubAnswers.Clear();
            }
        }
    }
}
