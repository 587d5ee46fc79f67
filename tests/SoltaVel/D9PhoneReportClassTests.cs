/*
 * Drives D9PhoneReportClass methods through PhoneApiRun with JSON requests and asserts on the SQL
 * they record: which commands run, in what order, and the text and parameters they carry. Tests
 * that need rows register them in StubAnswers under a part of the command text. They clear those
 * answers in finally, so later tests get no rows.
 */
using System.Data;
using System.Linq;
using SqlServerStub;
using Xunit;

namespace D9.Tests.SoltaVel
{
    public class D9PhoneReportClassTests
    {
        /// <summary>
        /// Passes the class name, method name and JSON to PhoneApiRun.Call and returns the recorded
        /// commands as an array that the tests index by position.
        /// </summary>
        private static RecordedCommand[] Run(string method, string json)
        {
            return PhoneApiRun.Call("D9PhoneReportClass", method, json).Commands.ToArray();
        }

        [Fact]
        public void BillHead_GoodsBillDraft_ReadsSplitPaymentsOfItsBillTypeFirst()
        {
            var commands = Run("GetBillReportOfBillHead", "{DbName:'D9Data',BillNumberID:'7',BillType:'Buy',IsBusiness:'Woolaudit'}");

            // For a Buy draft, the split-payment read on PD_MulAccounts comes first, then the head
            // query on PD_PchBill limited to drafts.
            Assert.Equal(2, commands.Length);
            Assert.Contains("PD_MulAccounts", commands[0].CommandText);
            Assert.Contains("BillTypeID = 101", commands[0].CommandText);
            Assert.Contains("from PD_PchBill a", commands[1].CommandText);
            Assert.Contains("a.IsDraft='1'", commands[1].CommandText);
        }

        [Fact]
        public void BillHead_GoodsBillWithSplitPayments_GivesTheAccountNamesAsPayMoneyAccountAndTheAmountsAsReTotal()
        {
            var accounts = new DataTable();
            accounts.Columns.Add("FinanceID", typeof(int));
            accounts.Columns.Add("FinanceName");
            accounts.Columns.Add("Total", typeof(int));
            accounts.Rows.Add(4, "现金", 30);
            accounts.Rows.Add(7, "银行", 70);
            // Accounts 4 and 7, with totals 30 and 70, answer any command containing "FROM
            // PD_MulAccounts".
            StubAnswers.Add("FROM PD_MulAccounts", accounts);
            try
            {
                var commands = Run("GetBillReportOfBillHead", "{DbName:'D9Data',BillNumberID:'7',BillType:'Sale',IsBusiness:'Woolprocess'}");

                var head = commands.Last().CommandText;
                // The last command, the head query, carries the rows joined with commas in row
                // order: ids "4,7", the names, and totals "30,70".
                Assert.Contains("'4,7' AS PayATypeID_", head);
                Assert.Contains("'现金,银行'  AS PayMoneyAccount", head);
                Assert.Contains("'30,70' AS ReTotal", head);
            }
            finally
            {
                StubAnswers.Clear();
            }
        }

        [Fact]
        public void BillHead_SaleOrder_SumsPassedAmountFromSaleOrderDetails()
        {
            var commands = Run("GetBillReportOfBillHead", "{DbName:'D9Data',BillNumberID:'7',BillType:'SaleOrder',IsBusiness:'Woolorder'}");

            // A sale order needs one command only; Single fails if there are more.
            var sql = commands.Single().CommandText;
            Assert.Contains("from PD_SellOrdBill a", sql);
            Assert.Contains("FROM PD_SellOrdDetail", sql);
            Assert.Contains("'SaleOrder' AS BillType", sql);
        }

        [Fact]
        public void BillList_OrderWithUnknownBillType_ListsOpenSaleOrdersWithLikeParameters()
        {
            var commands = Run("GetBillReportOfBillList",
                "{DbName:'D9Data',IsBusiness:'Woolorder',BillType:'X',ZT:'0',ETypeID_:'',DTypeID_:'',PTypeID_:'',BTypeID_:'',KTypeID_:''," +
                "BillCode:' B1 ',Comment:'',BeginDate:'2026-01-01',EndDate:'2026-01-31',JHBeginDate:'',JHEndDate:'',CountNub:'1'}");

            // BillType 'X' is unknown, yet the list still filters on sale orders that are not
            // over.
            var list = commands.Single();
            Assert.Contains("BBB.IsOver<>'1'", list.CommandText);
            Assert.Contains("BBB.BillType='SaleOrder'", list.CommandText);
            Assert.Contains("b.BillCode like @BillCode", list.CommandText);
            Assert.DoesNotContain("b.DlvDate BETWEEN", list.CommandText);
            // The BillCode ' B1 ' is trimmed and wrapped in % for LIKE, giving "%B1%"; the empty
            // KTypeID_ is still sent as an empty string.
            Assert.Equal("%B1%", list["@BillCode"]);
            Assert.Equal("", list["@KTypeID_"]);
        }

        [Fact]
        public void PartnerLedger_IdThatIsNoCategory_FiltersOnePartnerInListAndBalances()
        {
            // ' 12 ' is trimmed to "12". The first command looks it up as a category path, and the
            // third filters both the list and the balances on that one partner.
            var commands = Run("GetBTypeAPTotalLinerReport", "{DbName:'D9Data',BTypeID_:' 12 ',CountNub:'2'}");

            Assert.Equal(3, commands.Length);
            Assert.Contains("FROM BD_Btype_type WHERE Path=@BTypeID_", commands[0].CommandText);
            Assert.Equal("12", commands[0]["BTypeID_"]);
            Assert.Contains("and b.BTypeID =@BTypeID_", commands[2].CommandText);
            Assert.Contains("and apar.BTypeID =@BTypeID_", commands[2].CommandText);
            Assert.Equal("12", commands[2]["@BTypeID_"]);
        }

        [Fact]
        public void StockReport_SecondLayout_GivesSubTypeRowsTheirPathToDrillDownWith()
        {
            var found = new DataTable();
            found.Columns.Add("Found", typeof(int));
            found.Rows.Add(1);
            var sums = new DataTable();
            sums.Columns.Add("SumQty", typeof(decimal));
            sums.Columns.Add("SumTotal", typeof(decimal));
            sums.Rows.Add(0m, 0m);
            StubAnswers.Add("SELECT 1 FROM BD_Goods_Type", found);
            // One Found row answers the BD_Goods_Type lookup and zero sums answer the totals
            // query, and with these the layout with classLinear 1 returns sub-type rows.
            StubAnswers.Add("AS SumQty", sums);
            try
            {
                var commands = Run("GetStockReport", "{DbName:'D9Data',PTypeID_:'00001',KTypeID_:'',SortID:'',NotZero:0,classLinear:1,CountNub:'1'}");

                Assert.Contains(commands, c => c.CommandText.Contains("P.Path as PTypeID_"));
            }
            finally
            {
                StubAnswers.Clear();
            }
        }
    }
}
