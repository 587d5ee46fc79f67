/*
 * Opens every Bill screen as the signed-in user and calls web methods of the sale, buy, order, VIP
 * card, formula, settlement and price screens. Each test checks the body it gets back and the
 * commands sent, which come back as text, " | ", then name=value parameters. Contains over the
 * command array matches a whole command, so those checks pin the full parameter list. Answer sets
 * the rows a procedure returns before the page asks for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    public class BillViewsTests
    {
        // The dialogs that their openers give page params.
        private static readonly Dictionary<string, string> Opened = new Dictionary<string, string>
        {
            { "/Bill/AuQtySet.gspx", "{\"GoodsID\":7}" },
            { "/Bill/ChoosePrice.gspx", "{\"GoodsID\":7,\"UnitID\":1,\"BTypeID\":5,\"BillType\":201}" },
            { "/Bill/PayRecList.gspx", "{\"isPay\":\"1\",\"BillNo\":5}" },
            { "/Bill/QueryAtype.gspx", "{\"AtypeList\":[{\"financeid\":3,\"financename\":\"现金\",\"total\":50}]}" },
            { "/Bill/QueryWXPayLog.gspx", "{\"WXPayLog\":[]}" },
            { "/Bill/BillFormula/SetFormula.gspx", "{\"billtype\":201,\"ColumnDataField\":\"CustomerColumn1\",\"ColumnName\":\"毛利\",\"setColumnDataField\":\"Qty,Total\",\"setColumnName\":\"数量,金额\"}" },
            { "/Bill/Accounts/RetSettle.gspx", "{\"BillType\":401,\"BillNo\":5,\"PayRecBillCode\":\"FK-001\",\"PayRecTotal\":100}" },
        };


        [Fact]
        public void EveryBillScreen_Renders()
        {
            // Every page under Bill must render, and the dialogs in Opened get the params their
            // openers give.
            Assert.Empty(Screens.NotRendering(Screens.Of("Bill"), Opened));
        }

        [Fact]
        public void SaleBill_SaveAsDraft_SavesTheHeaderAndEachGoodsLineWithTheBillsWarehouse()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // As the view sends it: the hidden fields' text, the selectors' ids, the grid's rows.
            Answer answer = site.Call("/D9/D9.Bill.Sale.SaleBill.ajax/SaveBill", "{\"bill\":{\"BillNo\":\"\",\"BillType\":\"201\",\"BillCode\":\"XC-001\","
                + "\"BillDate\":\"2026-12-13\",\"BTypeID\":5,\"BTypeName\":\"华联超市\",\"WhsID\":2,\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\","
                + "\"Summary\":\"\",\"Description\":\"\",\"PayRecTotal\":null,\"IsDraft\":1,\"BillQty\":2,\"Total\":7,"
                + "\"Details\":[{\"GoodsID\":7,\"GoodsNo\":\"G7\",\"GoodsName\":\"水杯\",\"UnitID\":1,\"Qty\":2,\"Price\":3.5,\"Total\":7,\"Discount\":1,\"DiscTotal\":7,\"WhsID\":2}]}}");

            string[] commands = site.TakeCommands();
            Assert.Equal(200, answer.Status);
            Assert.Contains("\"IsSuccess\":true", answer.Body);
            // The success message names the bill code that was sent.
            Assert.Contains("单据【XC-001】保存成功", answer.Body);
            string header = Assert.Single(commands, c => c.StartsWith("UP_PD_SaveSellBill |", StringComparison.Ordinal));
            // Each value has a leading space and a trailing comma, so Total=7 cannot match inside
            // DiscTotal=7, nor BTypeID=5 inside BTypeID=50.
            foreach (string value in new[] { " BTypeID=5,", " WhsID=2,", " Total=7,", " BillCode=XC-001,", " BillType=201,", " IsDraft=1,", " ElyID=3," })
            {
                Assert.Contains(value, header);
            }
            // The single goods row gives one detail save, carrying the warehouse of its row.
            string line = Assert.Single(commands, c => c.StartsWith("UP_PD_SaveSellDetail |", StringComparison.Ordinal));
            foreach (string value in new[] { " GoodsID=7,", " Qty=2,", " Price=3.5,", " Total=7,", " WhsID=2," })
            {
                Assert.Contains(value, line);
            }
        }

        [Fact]
        public void SaleBill_OpenedWithItsBillNo_BindsTheSavedBillAndItsGoodsUnderTheirFieldNames()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Get("/Bill/Sale/SaleBill.gspx?pageParams=" + Uri.EscapeDataString("{\"BillNo\":9}"));

            // Contains matches the whole command, so BillNo is its only parameter.
            Assert.Contains("UP_PD_SellLoadBill | BillNo=9", site.TakeCommands());
            // The search starts at the data handed to dataBind, so field names elsewhere in the
            // page do not count.
            string data = answer.Body.Substring(answer.Body.IndexOf("dataBind('", StringComparison.Ordinal));
            // Under the names its fields bind (the procedure's), not lower-cased.
            Assert.Contains("\"BillCode\":\"XC-009\"", data);
            Assert.Contains("\"GoodsName\":\"水杯\"", data);
        }

        [Fact]
        public void BuyBill_OpenedWithItsBillNo_ShowsTheQuantityOfAGoodsWithOneUnitInThatUnit()
        {
            SignedInSite site = SignedInSite.SignedIn();
            // Two result sets, header then goods; the goods has only its first unit, with factor
            // 1, and 5 base units.
            site.Answer("UP_PD_QueryBuyBillData", "[[{\"BillNo\":9,\"BillCode\":\"JH-009\",\"BTypeID\":5,\"LogistBtypeID\":0}],"
                + "[{\"DID\":1,\"GoodsID\":7,\"GoodsName\":\"水杯\",\"Convfactor\":1,\"Unit1\":\"个\",\"Convfactor1\":1,\"Unit2\":\"\",\"Convfactor2\":0,"
                + "\"Unit3\":\"\",\"Convfactor3\":0,\"BSQty\":5}]]");

            Answer answer = site.Get("/Bill/Buy/BuyBill.gspx?pageParams=" + Uri.EscapeDataString("{\"BillNo\":9}"));

            Assert.Contains("UP_PD_QueryBuyBillData | BillNo=9", site.TakeCommands());
            // The body is the failure message, so a server error shows its page.
            Assert.True(answer.Status == 200, answer.Body);
            string data = answer.Body.Substring(answer.Body.IndexOf("dataBind('", StringComparison.Ordinal));
            // With one unit, the ladder is just 1个 and the quantity 5个, with no steps for the
            // empty second and third units.
            Assert.Contains("\"ConvfactorShow\":\"1个\"", data);
            Assert.Contains("\"AuQty\":\"5个\"", data);
        }

        [Fact]
        public void BuyBill_PrintCheckOfABillTypeWithoutPrintSettings_AllowsThePrint()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // BillTypeID 101 has no print settings, and the check must still let the print go
            // ahead.
            Answer answer = site.Call("/D9/D9.Bill.Buy.BuyBill.ajax/doCheckPrintLog", "{\"pmodel\":{\"BillTypeID\":101,\"BillNo\":9,\"ExcuteType\":1}}");

            Assert.True(answer.Status == 200 && !answer.JsonError, answer.Body);
            Assert.Contains("\"IsSuccess\":true", answer.Body);
        }

        [Fact]
        public void SaleOrderBill_CancelConfirm_PutsTheOrderOfItsCodeBackToDraft()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.Bill.Sale.SaleOrderBill.ajax/CancelConfirmStatus", "{\"billCode\":\"XD-001\"}");

            Assert.Equal(200, answer.Status);
            // The whole command must match, with the bill code passed as @BillCode.
            Assert.Contains("UPDATE PD_SellOrdBill SET IsDraft = 1 WHERE BillCode = @BillCode | BillCode=XD-001", site.TakeCommands());
        }

        [Fact]
        public void VipCardInput_Find_AsksForTheCardsOfTheKeywordWithinTheOperatorsCustomers()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // Only VipInfo is sent; the OperatorID=1 in the query is not part of the request.
            Answer answer = site.Call("/D9/D9.Bill.Vip.VipCardInput.ajax/Save", "{\"VipInfo\":\"13800001111\"}");

            Assert.Equal(200, answer.Status);
            // No cards match, so Data is an empty array.
            Assert.Contains("\"Data\":[]", answer.Body);
            string query = Assert.Single(site.TakeCommands());
            Assert.Contains("UF_BD_BtypeLimit(@OperatorID)", query);
            Assert.EndsWith("| OperatorID=1, VipInfo=13800001111", query);
        }

        [Fact]
        public void SetFormula_Ok_ChecksTheFormulaOverItsColumnsThenSavesItForTheColumn()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // The formula is checked first and saved second, and both answer true.
            Answer check = site.Call("/D9/D9.Bill.BillFormula.SetFormula.ajax/CheckFormula", "{\"formulaStr\":\"[Total]-[Qty]*2\"}");
            Answer save = site.Call("/D9/D9.Bill.BillFormula.SetFormula.ajax/SaveData", "{\"data\":{\"billtype\":201,\"columndatafield\":\"CustomerColumn1\","
                + "\"columnname\":\"毛利\",\"formula\":\"[Total]-[Qty]*2\",\"displayformula\":\"[金额]-[数量]*2\",\"remark\":\"\"}}");

            Assert.Equal("true", check.Body.Trim());
            Assert.Equal("true", save.Body.Trim());
            string[] commands = site.TakeCommands();
            // There are exactly two commands: the check's query and the insert.
            Assert.Equal(2, commands.Length);
            // The check makes one NUMERIC(18,4) column for each bracketed name, in the order they
            // appear, then selects the formula over them.
            Assert.StartsWith("CREATE TABLE #tempTable([Total]  NUMERIC(18,4),[Qty]  NUMERIC(18,4))  SELECT [Total]-[Qty]*2 AS cfiles", commands[0]);
            Assert.Contains("INSERT INTO [dbo].[SS_BillFormula]", commands[1]);
            Assert.EndsWith("| BillType=201, ColumnDataField=CustomerColumn1, ColumnName=毛利, Formula=[Total]-[Qty]*2, DisplayFormula=[金额]-[数量]*2, Remark=", commands[1]);
        }

        [Fact]
        public void RetSettle_Settle_SavesTheChosenBillAgainstThePayment()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // Payment bill 5, of type 401, settles bill 12, of type 101, for 30.
            Answer answer = site.Call("/D9/D9.Bill.Accounts.RetSettle.ajax/RetSettleBill",
                "{\"param\":{\"PayRecBillNo\":5,\"PayRecType\":401,\"BillNo\":12,\"BillTypeID\":101,\"Total\":30}}");

            Assert.Equal("true", answer.Body.Trim());
            Assert.Contains("UP_PD_SaveRetSettle | PayRecBillNo=5, PayRecType=401, BillNo=12, BillTypeID=101, Total=30", site.TakeCommands());
        }

        [Fact]
        public void GoodsPriceModifyAll_Save_UpdatesThePricesByTheRowsFormulas()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // The second row, with Opera 0 and no NumberValue, adds nothing to the formula.
            Answer answer = site.Call("/D9/D9.Bill.Sale.GoodsPriceModifyAll.ajax/UpdateAll", "{\"data\":{\"priceList\":["
                + "{\"priceid\":2,\"displayname\":\"新批发价\",\"NowPrePrice\":1,\"Opera\":2,\"NumberValue\":0.9,\"DigitLen\":2},"
                + "{\"priceid\":3,\"displayname\":\"新会员价\",\"NowPrePrice\":9999,\"Opera\":0,\"NumberValue\":null,\"DigitLen\":4}],\"GoodsTypeID\":3}}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            // The first row gives 2,1,*,0.9,2: the price id, NowPrePrice, Opera 2 written as *,
            // NumberValue and DigitLen.
            Assert.Contains("UP_BD_UpdateAllGoodsPrice | GoodsTypeID=3, Fumula=2,1,*,0.9,2", site.TakeCommands());
        }
    }
}
