/*
 * Posts bills from several modules through each page's SaveBill on a signed-in site and checks the
 * recorded commands. Save wraps the bill JSON as the bill argument and requires a 200 answer with
 * IsSuccess true and the expected message. Command appends " |" to the procedure name, so only
 * that exact procedure matches, and it checks each fragment. Drafts (IsDraft 1) stop at saving;
 * bills sent with IsDraft 0 are also posted, and their later commands carry the number the save
 * gave them.
 */
using System;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Bill
{
    /// <summary>
    /// The bill pages' SaveBill, as their views send it, reaches the posting class registered for
    /// the bill and its header and detail procedures with the bill's values.
    /// </summary>
    public class BillSaveTests
    {

        private static string[] Save(SignedInSite site, string page, string bill, string saved)
        {
            Answer answer = site.Call("/D9/D9.Bill." + page + ".ajax/SaveBill", "{\"bill\":" + bill + "}");
            Assert.Equal(200, answer.Status);
            Assert.Contains(saved, answer.Body);
            Assert.Contains("\"IsSuccess\":true", answer.Body);
            return site.TakeCommands();
        }

        internal static string Command(string[] commands, string procedure, params string[] values)
        {
            // Because " |" follows the name, "UP_PD_SavePchBill" cannot also match a longer name
            // that begins the same way; Single then fails on a missing or repeated command.
            string command = Assert.Single(commands, c => c.StartsWith(procedure + " |", StringComparison.Ordinal));
            foreach (string value in values)
            {
                Assert.Contains(value, command);
            }
            // The matched text is returned so that a caller can make further checks on it.
            return command;
        }

        [Theory]
        [InlineData("Accounts.ARAddBill", 501)]
        [InlineData("Accounts.ARMinusBill", 502)]
        [InlineData("Accounts.APAddBill", 503)]
        [InlineData("Accounts.APMinusBill", 504)]
        public void ARAPBill_SavesTheHeaderOfItsOwnTypeAndItsAccountLines(string page, int billType)
        {
            SignedInSite site = SignedInSite.SignedIn();

            // One InlineData row per receivable or payable add or minus type; all four pages share
            // the header and detail procedures and differ only in BillType.
            string[] commands = Save(site, page, "{\"BillNo\":0,\"BillType\":\"" + billType + "\",\"BillCode\":\"RZ-001\",\"BillDate\":\"2026-12-13\",\"BTypeID\":5,"
                + "\"BTypeName\":\"华联超市\",\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"Summary\":\"\",\"Description\":\"\",\"IsDraft\":1,\"AuditStatus\":2,\"Total\":120,"
                + "\"Details\":[{\"FinanceID\":3,\"FinanceName\":\"办公费\",\"FinanceNO\":\"6602\",\"Total\":120,\"Remark\":\"十二月\"}]}", "单据【RZ-001】保存成功");

            // The type is matched with its comma, as in " BillType=501,", so it cannot match a
            // longer number that starts with the same digits.
            Command(commands, "UP_MF_SaveARAPBill", " BillType=" + billType + ",", " BTypeID=5,", " Total=120", " BillCode=RZ-001,", " IsDraft=1,");
            Command(commands, "UP_MF_SaveARAPDetail", "FinanceID=3,", " Total=120,", " Remark=十二月,", " BillTypeID=" + billType + ", RowNo=1");
        }

        [Fact]
        public void CashBill_SavesTheHeaderTheExpenseLinesAndThePayingAccounts()
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, "Accounts.CashBill", "{\"BillNo\":0,\"BillType\":\"403\",\"BillCode\":\"XF-001\",\"BillDate\":\"2026-12-13\",\"FinanceID\":4,"
                + "\"FinanceName\":\"现金\",\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"PayRecTotal\":\"\",\"Summary\":\"\",\"Description\":\"\",\"IsDraft\":1,\"Total\":80,"
                + "\"MulAccount\":[{\"FinanceID\":4,\"Total\":50},{\"FinanceID\":6,\"Total\":30}],\"IsAccounts\":1,"
                + "\"Details\":[{\"FinanceID\":3,\"FinanceName\":\"办公费\",\"Total\":80,\"Remark\":\"\"}]}", "单据【XF-001】保存成功");

            Command(commands, "UP_PD_SaveCashBill", " BillType=403,", " FinanceID=4,", " Total=80,", " IsAccounts=1");
            Command(commands, "UP_PD_SaveCashDetail", "FinanceID=3,", " Total=80,", " BillTypeID=403, RowNo=1");
            // Each MulAccount entry becomes its own insert, in the order sent.
            string[] accounts = Array.FindAll(commands, c => c.StartsWith("INSERT INTO PD_MulAccounts", StringComparison.Ordinal));
            Assert.Equal(2, accounts.Length);
            // The second entry, FinanceID 6 for 30, ends the second insert; as a draft, its BillNo
            // is 0.
            Assert.EndsWith("| BillTypeID=403, BillNo=0, FinanceID=6, Total=30", accounts[1]);
        }

        [Theory]
        [InlineData("Buy.BuyBill", 101, "UP_PD_SavePch")]
        [InlineData("Buy.BuyBackBill", 102, "UP_PD_SavePchRet")]
        public void BuyBills_SaveTheHeaderTheGoodsLinesAndTheirSerials(string page, int billType, string procedure)
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, page, "{\"BillNo\":0,\"BillType\":\"" + billType + "\",\"BillCode\":\"CR-001\",\"BillDate\":\"2026-12-13\",\"BTypeID\":5,"
                + "\"BTypeName\":\"华联超市\",\"WhsID\":2,\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"FinanceID\":\"\",\"PayRecTotal\":null,\"Privilege\":0,"
                + "\"Summary\":\"\",\"Description\":\"\",\"IsDraft\":1,\"AuditStatus\":2,\"BillQty\":2,\"Total\":7,"
                + "\"Details\":[{\"GoodsID\":7,\"GoodsNo\":\"G7\",\"GoodsName\":\"水杯\",\"UnitID\":1,\"Qty\":2,\"Price\":3.5,\"Total\":7,\"Discount\":1,\"DiscTotal\":7,\"Gift\":false,"
                + "\"WhsID\":2,\"Serials\":[{\"Serial\":\"SN-7\",\"Remark\":\"\"}]}]}", "单据【CR-001】保存成功");

            // procedure names the family, so for BuyBackBill the header is UP_PD_SavePchRetBill,
            // the lines UP_PD_SavePchRetDetail and the serials UP_PD_SavePchRetSerial.
            Command(commands, procedure + "Bill", " BillType=" + billType + ",", " BTypeID=5,", " WhsID=2,", " Total=7,", " BillQty=2,");
            Command(commands, procedure + "Detail", " GoodsID=7,", " Qty=2,", " Price=3.5,", " WhsID=2,", " BillTypeID=" + billType + ", RowNo=1");
            // The serial is written with BillNo and BillDID 0 because the draft has not been given
            // numbers, and it takes the line's warehouse, 2.
            Command(commands, procedure + "Serial", "BillTypeID=" + billType + ", BillNo=0, BillDID=0, GoodsID=7, WhsID=2, Serial=SN-7");
        }

        [Fact]
        public void SaleOrderBill_Confirm_SavesTheOrderAndPostsItAsASaleOrder()
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, "Sale.SaleOrderBill", "{\"BillNo\":0,\"BillType\":\"200\",\"BillCode\":\"XD-001\",\"BillDate\":\"2026-12-13\",\"BTypeID\":5,"
                + "\"BTypeName\":\"华联超市\",\"WhsID\":2,\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"DlvDate\":\"2026-12-20\",\"Summary\":\"\",\"Description\":\"\","
                + "\"IsDraft\":0,\"AuditStatus\":2,\"BillQty\":2,\"Total\":7,"
                + "\"Details\":[{\"GoodsID\":7,\"GoodsName\":\"水杯\",\"UnitID\":1,\"Qty\":2,\"Price\":3.5,\"Total\":7,\"Discount\":1,\"DiscTotal\":7,\"Gift\":false,\"WhsID\":2}]}",
                "单据【XD-001】过账成功");

            // DlvDate reaches the procedure as a DateTime, shown month first and with a time, not
            // as the page's text.
            Command(commands, "UP_PD_SaveSellOrdBill", " BillType=200,", " BTypeID=5,", " WhsID=2,", " Total=7,", " DlvDate=12/20/2026 00:00:00");
            // The line and the posting use BillNo 31, the number the saved header received,
            // although the page sent 0.
            Command(commands, "UP_PD_SaveSellOrdDetail", " GoodsID=7,", " Qty=2,", " Price=3.5,", " BillNo=31, BillTypeID=200, RowNo=1");
            Command(commands, "UP_PD_PostingBill", "BillTypeID=200, BillNo=31, OperatorID=1");
        }

        [Fact]
        public void AllotApplyBill_SavesTheRequestWithBothWarehousesOnEachLine()
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, "Stock.AllotApplyBill", "{\"BillNo\":0,\"BillType\":\"308\",\"BillCode\":\"DS-001\",\"BillDate\":\"2026-12-13\",\"OutWhsID\":2,"
                + "\"InWhsID\":4,\"InWhsName\":\"分仓\",\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"DlvDate\":\"2026-12-20\",\"Summary\":\"\",\"Description\":\"\","
                + "\"IsDraft\":1,\"BillQty\":5,\"Details\":[{\"GoodsID\":7,\"GoodsName\":\"水杯\",\"UnitID\":1,\"Qty\":5,\"Remark\":\"\",\"OutWhsID\":2,\"InWhsID\":4}]}",
                "单据【DS-001】保存成功");

            Command(commands, "UP_PD_SaveAllotReqBill", " BillType=308,", " InWhsID=4,", " OutWhsID=2,", " BillQty=5,");
            // Each request line carries both the outgoing warehouse 2 and the incoming warehouse
            // 4.
            Command(commands, "UP_PD_SaveAllotReqDetail", " GoodsID=7,", " Qty=5,", " InWhsID=4,", " OutWhsID=2,", " BillTypeID=308, RowNo=1");
        }

        [Fact]
        public void PriceAllotBill_SavesTheTransferPricesAndTheSerialsLeavingTheOutgoingWarehouse()
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, "Stock.PriceAllotBill", "{\"BillNo\":0,\"BillType\":\"309\",\"BillCode\":\"CB-001\",\"BillDate\":\"2026-12-13\",\"OutWhsID\":2,"
                + "\"InWhsID\":4,\"InWhsName\":\"分仓\",\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"Summary\":\"\",\"Description\":\"\",\"IsDraft\":1,\"BillQty\":2,\"Total\":9,"
                + "\"Details\":[{\"GoodsID\":7,\"GoodsName\":\"水杯\",\"UnitID\":1,\"Qty\":2,\"AllotPrice\":4.5,\"AllotTotal\":9,\"Remark\":\"\",\"OutWhsID\":2,\"InWhsID\":4,"
                + "\"Serials\":[{\"Serial\":\"SN-7\",\"Remark\":\"\"}]}]}", "单据【CB-001】保存成功");

            Command(commands, "UP_PD_SaveAllotDifBill", " BillType=309,", " OutWhsID=2,", " InWhsID=4,", " Total=9,");
            Command(commands, "UP_PD_SaveAllotDifDetail", " GoodsID=7,", " AllotPrice=4.5,", " AllotTotal=9,", " BillTypeID=309, RowNo=1");
            // The serial leaves from the outgoing warehouse, so its WhsID is 2, not the incoming
            // 4.
            Command(commands, "UP_PD_SaveAllotDifSerial", "BillTypeID=309, BillNo=0, BillDID=0, GoodsID=7, WhsID=2, Serial=SN-7");
        }

        [Fact]
        public void DismantleBill_SavesTheGoodsGoingOutAndTheGoodsComingInEachAsItsKindOfLine()
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, "Stock.DismantleBill", "{\"BillNo\":0,\"BillType\":\"310\",\"BillCode\":\"CZ-001\",\"BillDate\":\"2026-12-13\",\"OutWhsID\":2,"
                + "\"InWhsID\":4,\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"AssemblyType\":\"0\",\"AssemblyCalcCost\":false,\"Summary\":\"\",\"Description\":\"\",\"IsDraft\":1,"
                + "\"OutBillQty\":1,\"OutTotal\":20,\"InBillQty\":2,\"InTotal\":20,"
                + "\"Details\":[{\"GoodsID\":7,\"GoodsName\":\"水杯\",\"UnitID\":1,\"Qty\":1,\"Price\":20,\"GoodsCostTotal\":20,\"Remark\":\"\",\"WhsID\":2}],"
                + "\"DetailsTwo\":[{\"GoodsID\":8,\"GoodsName\":\"杯盖\",\"UnitID\":1,\"Qty\":2,\"Price\":10,\"GoodsCostTotal\":20,\"Remark\":\"\",\"WhsID\":4}]}",
                "单据【CZ-001】保存成功");

            Command(commands, "UP_PD_SaveAssemblyBill", " BillType=310,", " OutWhsID=2,", " InWhsID=4,", " OutTotal=20,", " InBillQty=2,");
            // Both line lists go through the same procedure, and Details are written before
            // DetailsTwo.
            string[] lines = Array.FindAll(commands, c => c.StartsWith("UP_PD_SaveAssemblyDetail |", StringComparison.Ordinal));
            Assert.Equal(2, lines.Length);
            Assert.Contains(" GoodsID=7,", lines[0]);
            Assert.Contains(" WhsID=2,", lines[0]);
            // Lines from Details are DetailType 2, the goods leaving warehouse 2.
            Assert.Contains(" DetailType=2,", lines[0]);
            Assert.Contains(" GoodsID=8,", lines[1]);
            Assert.Contains(" WhsID=4,", lines[1]);
            // Lines from DetailsTwo are DetailType 1, the goods coming into warehouse 4.
            Assert.Contains(" DetailType=1,", lines[1]);
        }

        [Fact]
        public void ExchangeBill_Post_SavesTheExchangeAsTheSaleTypeAndTakesItsPointsOffTheCard()
        {
            SignedInSite site = SignedInSite.SignedIn();

            string[] commands = Save(site, "Vip.ExchangeBill", "{\"BillNo\":0,\"BillType\":\"201\",\"BillCode\":\"XC-002\",\"BillDate\":\"2026-12-13\",\"BTypeID\":5,"
                + "\"BTypeName\":\"华联超市\",\"WhsID\":2,\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"VipCardID\":\"8\",\"ExchangeCent\":50,\"Summary\":\"\",\"Description\":\"\","
                + "\"IsDraft\":0,\"BillQty\":1,\"Total\":3.5,"
                + "\"Details\":[{\"GoodsID\":7,\"GoodsNo\":\"G7\",\"GoodsName\":\"水杯\",\"UnitID\":1,\"Qty\":1,\"Price\":0,\"GoodsCostTotal\":3.5,\"Remark\":\"\",\"WhsID\":2}]}",
                "单据【XC-002】过账成功");

            // The card id sent as the string "8" reaches the procedure as 8, and the 50 points
            // spent are stored on the header.
            Command(commands, "UP_PD_SaveExchangeBill", " BillType=201,", " BTypeID=5,", " WhsID=2,", " ExchangeCent=50", " VipCardID=8,");
            Command(commands, "UP_PD_SaveExchangeDetail", " GoodsID=7,", " Qty=1,", " GoodsCostTotal=3.5,", " BillNo=32, BillTypeID=201, RowNo=1");
            // Only the bill type and number are checked here; the operator is not asserted.
            Command(commands, "UP_PD_PostingBill", "BillTypeID=201, BillNo=32");
            // The card's balance moves by the negative of ExchangeCent, -50, with a money Total of
            // 0, and the command must end with exactly these parameters.
            Assert.Contains(commands, c => c.StartsWith("UPDATE VS_VipCard SET CentBalance", StringComparison.Ordinal) && c.EndsWith("| VipCardID=8, Cent=-50, Total=0", StringComparison.Ordinal));
        }
    }
}
