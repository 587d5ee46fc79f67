/*
 * Drives the six stock bill pages through a signed-in site's ajax calls, and calls the posting and
 * stock check classes directly, then inspects the commands recorded against the database. Page
 * saves go through Save, which returns the recorded command texts. Each text reads as a procedure
 * name, " | ", then its parameters. Command, imported from BillSaveTests, is given a procedure
 * name and the fragments expected in its text. The direct-call tests seed query results into the
 * static StubAnswers and clear them in a finally block. They also clear the static CommandLog
 * before reading it, so no test sees another's rows or commands.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL.Bill.Stock;
using D9.Interface.Model;
using D9.Model.Bill;
using D9.Model.Bill.Stock;
using D9.Tests.Hosting;
using SqlServerStub;
using Xunit;
using static D9.Tests.Bill.BillSaveTests;

namespace D9.Tests.Bill
{
    /// <summary>
    /// The six stock bill pages open, and their SaveBill, as their views send it, reaches the posting
    /// class registered for the bill and its procedures with the bill's values; the stock check list
    /// posts the loss and gain bills of a stock check's differences.
    /// </summary>
    public class StockBillsTests
    {
        /// <summary>
        /// One path per stock bill page; EachPageOpens hands all six to Screens.NotRendering and
        /// expects nothing back.
        /// </summary>
        private static readonly string[] Pages =
        {
            "/Bill/Stock/AllotBill.gspx", "/Bill/Stock/MinusStockBill.gspx", "/Bill/Stock/PlusStockBill.gspx",
            "/Bill/Stock/OtherInBill.gspx", "/Bill/Stock/OtherOutBill.gspx", "/Bill/Stock/AdjustPriceBill.gspx"
        };

        /// <summary>
        /// Signs in on a new site and wraps the bill JSON as the bill argument of the page's
        /// SaveBill ajax method. It requires status 200, the expected message and IsSuccess true
        /// before handing back the commands recorded during the call.
        /// </summary>
        private static string[] Save(string page, string bill, string saved)
        {
            SignedInSite site = SignedInSite.SignedIn();
            // The page name goes in without its .gspx suffix: AllotBill gives
            // /D9/D9.Bill.Stock.AllotBill.ajax/SaveBill.
            Answer answer = site.Call("/D9/D9.Bill.Stock." + page + ".ajax/SaveBill", "{\"bill\":" + bill + "}");
            // The body is the assertion message, so a failing call shows the server's reply.
            Assert.True(answer.Status == 200, answer.Body);
            Assert.Contains(saved, answer.Body);
            Assert.Contains("\"IsSuccess\":true", answer.Body);
            return site.TakeCommands();
        }

        [Fact]
        public void EachPageOpens()
        {
            Assert.Empty(D9.Tests.Views.Screens.NotRendering(Pages));
        }

        [Fact]
        public void AllotBill_DefaultPositionOfAWarehouseWithoutPositions_IsEmpty()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // GetDefultWhsPt is called with goods 7 and warehouse 2; an answer of {} means the
            // warehouse gives no default position.
            Answer answer = site.Call("/D9/D9.Bill.Stock.AllotBill.ajax/GetDefultWhsPt", "{\"GoodsID\":7,\"WhsID\":2}");

            Assert.True(answer.Status == 200 && !answer.JsonError, answer.Body);
            // Trim lets surrounding whitespace pass; only an empty JSON object is accepted.
            Assert.Equal("{}", answer.Body.Trim());
        }

        [Fact]
        public void AllotBill_Post_SavesTheTransferWithItsSerialsLeavingTheOutgoingWarehouseAndPostsIt()
        {
            // IsDraft 0 makes this a posting save, so the expected message is the 过账成功 one, while
            // the IsDraft 1 bills below expect 保存成功. One line of 2 units at 3.5 gives Total 7 and
            // carries one serial.
            string[] commands = Save("AllotBill", "{\"BillNo\":\"\",\"BillType\":\"301\",\"BillCode\":\"DB-001\",\"BillDate\":\"2026-12-13\",\"OutWhsID\":2,"
                + "\"InWhsID\":4,\"OutWhsName\":\"总仓\",\"InWhsName\":\"分仓\",\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"Summary\":\"\",\"Description\":\"\",\"IsDraft\":0,"
                + "\"BillQty\":2,\"Total\":7,\"Details\":[{\"GoodsID\":7,\"GoodsNo\":\"G7\",\"GoodsName\":\"水杯\",\"UnitID\":1,\"Qty\":2,\"GoodsCostPrice\":3.5,"
                + "\"GoodsCostTotal\":7,\"Remark\":\"\",\"OutWhsID\":2,\"InWhsID\":4,\"Serials\":[{\"Serial\":\"SN-7\",\"Remark\":\"\"}]}]}", "单据【DB-001】过账成功");

            // Summary is sent empty, yet the saved one is composed from the first line's
            // GoodsName, the InWhsName and the ElyName.
            Command(commands, "UP_PD_SaveAllotBill", " BillType=301,", " OutWhsID=2,", " InWhsID=4,", " Total=7,", " Summary=调拨【水杯】等到【分仓】：张三,");
            // The detail, the serial and the posting all carry the same BillNo, 34, and the first
            // line gets RowNo 1.
            Command(commands, "UP_PD_SaveAllotDetail", " GoodsID=7,", " Qty=2,", " OutWhsID=2,", " InWhsID=4,", " BillNo=34, BillTypeID=301, RowNo=1");
            // The serial is written under WhsID 2, the outgoing warehouse, not the incoming 4.
            Command(commands, "UP_PD_SaveAllotSerial", "BillTypeID=301, BillNo=34, BillDID=0, GoodsID=7, WhsID=2, Serial=SN-7");
            Command(commands, "UP_PD_PostingBill", "BillTypeID=301, BillNo=34, OperatorID=1");
        }

        [Theory]
        [InlineData("MinusStockBill", 305, "报损")]
        [InlineData("PlusStockBill", 306, "报溢")]
        public void LossAndGainBills_SaveAsTheirOwnTypeInTheLossSpillTables(string page, int billType, string kind)
        {
            // Loss (305) and gain (306) bills share one JSON shape and one pair of procedures;
            // only BillType and the kind word in the summary differ. IsDraft 1 makes these plain
            // saves.
            string[] commands = Save(page, "{\"BillNo\":\"\",\"BillType\":\"" + billType + "\",\"BillCode\":\"BS-001\",\"BillDate\":\"2026-12-13\",\"WhsID\":2,"
                + "\"WhsName\":\"总仓\",\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"Summary\":\"\",\"Description\":\"\",\"IsDraft\":1,\"BillQty\":2,\"Total\":7,"
                + "\"Details\":[{\"GoodsID\":7,\"GoodsNo\":\"G7\",\"GoodsName\":\"水杯\",\"UnitID\":1,\"Qty\":2,\"GoodsCostPrice\":3.5,\"GoodsCostTotal\":7,\"Remark\":\"\",\"WhsID\":2}]}",
                "单据【BS-001】保存成功");

            // The composed Summary here is the kind word, the first GoodsName and the ElyName,
            // with no warehouse name.
            Command(commands, "UP_PD_SaveLossSpillBill", " BillType=" + billType + ",", " WhsID=2,", " Total=7,", " BillQty=2,", " Summary=" + kind + "【水杯】等：张三,");
            Command(commands, "UP_PD_SaveLossSpillDetail", " GoodsID=7,", " Qty=2,", " GoodsCostTotal=7,", " WhsID=2,", " BillTypeID=" + billType + ", RowNo=1");
        }

        [Theory]
        [InlineData("OtherInBill", 303, "其它入库【水杯】等从【华联超市】：张三")]
        [InlineData("OtherOutBill", 304, "其它出库【水杯】等到【华联超市】：张三")]
        public void OtherInAndOutBills_SaveAsTheirOwnTypeInTheInOutTables(string page, int billType, string summary)
        {
            // These bills name a business unit, BTypeID 5, and their lines send Price rather than
            // GoodsCostPrice; the detail procedure is expected to receive Price=3.5.
            string[] commands = Save(page, "{\"BillNo\":\"\",\"BillType\":\"" + billType + "\",\"BillCode\":\"QR-001\",\"BillDate\":\"2026-12-13\",\"BTypeID\":5,"
                + "\"BTypeName\":\"华联超市\",\"WhsID\":2,\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"Summary\":\"\",\"Description\":\"\",\"IsDraft\":1,\"BillQty\":2,\"Total\":7,"
                + "\"Details\":[{\"GoodsID\":7,\"GoodsNo\":\"G7\",\"GoodsName\":\"水杯\",\"UnitID\":1,\"Qty\":2,\"Price\":3.5,\"GoodsCostTotal\":7,\"Remark\":\"\",\"WhsID\":2,"
                + "\"Serials\":[{\"Serial\":\"SN-7\",\"Remark\":\"\"}]}]}", "单据【QR-001】保存成功");

            // The two expected summaries differ in their kind word and in 从 for the in bill versus
            // 到 for the out bill before the business unit's name.
            Command(commands, "UP_PD_SaveInOutWhsBill", " BillType=" + billType + ",", " BTypeID=5,", " WhsID=2,", " Total=7,", " Summary=" + summary + ",");
            Command(commands, "UP_PD_SaveInOutWhsDetail", " GoodsID=7,", " Qty=2,", " Price=3.5,", " WhsID=2,", " BillTypeID=" + billType + ", RowNo=1");
            // Unlike the posted allot bill's serial, this draft's serial carries BillNo 0.
            Command(commands, "UP_PD_SaveInOutWhsSerial", "BillTypeID=" + billType + ", BillNo=0, BillDID=0, GoodsID=7, WhsID=2, Serial=SN-7");
        }

        [Fact]
        public void AdjustPriceBill_SavesTheWarehouseAndTheAdjustedPriceOfEachLine()
        {
            // Total 9 is the adjusted value, AdjTotal = Qty 2 × AdjPrice 4.5, while GoodsCostTotal
            // 7 stays 2 × 3.5; the header is expected to carry the 9.
            string[] commands = Save("AdjustPriceBill", "{\"BillNo\":\"\",\"BillType\":\"302\",\"BillCode\":\"TJ-001\",\"BillDate\":\"2026-12-13\",\"WhsID\":2,"
                + "\"AbnormalStockFlag\":\"0\",\"ElyID\":3,\"ElyName\":\"张三\",\"DeptID\":\"\",\"Summary\":\"\",\"Description\":\"\",\"IsDraft\":1,\"BillQty\":2,\"Total\":9,"
                + "\"Details\":[{\"GoodsID\":7,\"GoodsNo\":\"G7\",\"GoodsName\":\"水杯\",\"UnitID\":1,\"Qty\":2,\"GoodsCostPrice\":3.5,\"GoodsCostTotal\":7,\"AdjPrice\":4.5,"
                + "\"AdjTotal\":9,\"Remark\":\"\",\"WhsID\":2}]}", "单据【TJ-001】保存成功");

            Command(commands, "UP_PD_SaveAdjustPriceBill", " BillType=302,", " WhsID=2,", " Total=9,", " AbnormalStockFlag=0", " Summary=调价【水杯】等：张三,");
            // The detail keeps both prices: the old GoodsCostPrice 3.5 and the new AdjPrice 4.5
            // with its AdjTotal 9.
            Command(commands, "UP_PD_SaveAdjustPriceDetail", " GoodsID=7,", " AdjPrice=4.5,", " AdjTotal=9,", " GoodsCostPrice=3.5,", " BillTypeID=302, RowNo=1");
        }

        [Fact]
        public void AdjustPriceBill_AbnormalStock_AsksForTheWarehousesAbnormalStock()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.Bill.Stock.AdjustPriceBill.ajax/GetAbnormalStock", "{\"whsID\":2}");

            Assert.True(answer.Status == 200, answer.Body);
            // Assert.Single requires exactly one recorded command: the query procedure with the
            // warehouse as its only parameter.
            Assert.Equal("UP_PD_QueryAbnormalStock | WhsID=2", Assert.Single(site.TakeCommands()));
        }

        [Fact]
        public void StockCheck_Operate_PostsALossAndAGainBillOfTheDifferencesAndMarksTheCheckProcessed()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // Operate takes only the stock check's number, 12, and makes and posts the bills
            // itself, with no bill JSON from a view.
            Answer answer = site.Call("/D9/D9.Report.Stock.StockCheck.ajax/Operate", "{\"obj\":{\"BillNo\":12}}");

            Assert.True(answer.Status == 200, answer.Body);
            Assert.Contains("\"IsSuccess\":true", answer.Body);
            // CustomData lists the codes of the two bills made, each in 【】 and separated by CRLF.
            Assert.Contains("\"CustomData\":\"【-001】\\r\\n【-001】\"", answer.Body);
            string[] commands = site.TakeCommands();
            // Headers are picked by ordinal prefix; exactly two are expected, the loss bill (305)
            // before the gain bill (306).
            string[] headers = Array.FindAll(commands, c => c.StartsWith("UP_PD_SaveLossSpillBill |", StringComparison.Ordinal));
            Assert.Equal(2, headers.Length);
            Assert.Contains(" BillType=305,", headers[0]);
            Assert.Contains(" BillType=306,", headers[1]);
            Assert.Contains(" WhsID=2,", headers[1]);
            // The gain bill sits in warehouse 2 with Total 1.5 and IsDraft 0.
            Assert.Contains(" Total=1.5,", headers[1]);
            Assert.Contains(" IsDraft=0,", headers[1]);
            string[] lines = Array.FindAll(commands, c => c.StartsWith("UP_PD_SaveLossSpillDetail |", StringComparison.Ordinal));
            // lines[1] is the second detail command overall, expected to be the gain bill's first
            // line for goods 8 under BillNo 33.
            Assert.Contains(" GoodsID=8,", lines[1]);
            Assert.Contains(" BillNo=33, BillTypeID=306, RowNo=1", lines[1]);
            // The prefix BillTypeID=30 matches posting calls of any 30x type; two postings, one
            // per bill made.
            Assert.Equal(2, Array.FindAll(commands, c => c.StartsWith("UP_PD_PostingBill | BillTypeID=30", StringComparison.Ordinal)).Length);
            // The check is linked back to the gain bill by type 306 and number 33.
            Assert.Contains(commands, c => c.StartsWith("UP_PD_UpdateStockCheckBillNo | BillNo=12, BillTypeID=306, LSBillNo=33, LSBillCode=", StringComparison.Ordinal));
            // The very last command must set Stt=1 for check 12, so marking it processed comes
            // after every bill is saved and posted.
            Assert.EndsWith("| Stt=1, BillNo=12", commands[commands.Length - 1]);
        }

        [Fact]
        public void AdjustPriceBill_AnAbnormalStockBill_IsPostedWithoutBeingSavedAgain()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // BillNo 9 is an existing bill; with AbnormalStockFlag 1 and IsDraft 0, the save is
            // expected to skip the save procedures and only post.
            Answer answer = site.Call("/D9/D9.Bill.Stock.AdjustPriceBill.ajax/SaveBill", "{\"bill\":{\"BillNo\":9,\"BillType\":\"302\",\"BillCode\":\"TJ-009\","
                + "\"BillDate\":\"2026-12-13\",\"WhsID\":2,\"AbnormalStockFlag\":\"1\",\"IsDraft\":0,\"Details\":[{\"GoodsID\":7,\"GoodsName\":\"水杯\",\"Qty\":2,\"WhsID\":2}]}}");

            Assert.Contains("单据【TJ-009】过账成功", answer.Body);
            string[] commands = site.TakeCommands();
            // The prefix covers both UP_PD_SaveAdjustPriceBill and UP_PD_SaveAdjustPriceDetail.
            Assert.DoesNotContain(commands, c => c.StartsWith("UP_PD_SaveAdjustPrice", StringComparison.Ordinal));
            Assert.Contains(commands, c => c.StartsWith("UP_PD_PostingBill | BillTypeID=302, BillNo=9,", StringComparison.Ordinal));
        }

        // Named in tests/App.config with the SQL Server stand-in as its provider.
        private const string StubConnection = TestRequests.StubDb;

        /// <summary>
        /// The posting class of the bill kind posts (as a draft) a bill of one goods line in the
        /// warehouses given (the allot bill's outgoing and incoming ones; the others' one).
        /// </summary>
        private static IResultData Post(string kind, int whsID, int inWhsID, int goodsID)
        {
            // Builds a one-line bill of the kind and calls its posting class's Post directly,
            // bypassing the page. Only the allot bill uses inWhsID, and every class is pointed at
            // StubConnection.
            switch (kind)
            {
                case "AllotBill":
                    var allot = new AllotBillModel { BillCode = "DB-001", OutWhsID = whsID, InWhsID = inWhsID };
                    allot.Details.Add(new AllotBillDetail { GoodsID = goodsID, GoodsName = "水杯", OutWhsID = whsID, InWhsID = inWhsID });
                    return new AllotBillBLL { ConnectionString = StubConnection }.Post(allot);
                case "MinusStockBill":
                case "PlusStockBill":
                    var loss = new MinusStockBillModel { BillCode = "BS-001", WhsID = whsID };
                    loss.Details.Add(new MinusStockBillDetail { GoodsID = goodsID, GoodsName = "水杯", WhsID = whsID });
                    // This assignment compiles only because PlusStockBillBLL derives from
                    // MinusStockBillBLL, so gain bills are posted from the same
                    // MinusStockBillModel as loss bills.
                    MinusStockBillBLL lossPoster = kind == "MinusStockBill" ? new MinusStockBillBLL() : new PlusStockBillBLL();
                    lossPoster.ConnectionString = StubConnection;
                    return lossPoster.Post(loss);
                case "OtherInBill":
                    var otherIn = new OtherInBillModel { BillCode = "QR-001", WhsID = whsID };
                    otherIn.Details.Add(new OtherInBillDetail { GoodsID = goodsID, GoodsName = "水杯", WhsID = whsID });
                    return new OtherInBillBLL { ConnectionString = StubConnection }.Post(otherIn);
                case "OtherOutBill":
                    var otherOut = new OtherOutBillModel { BillCode = "QC-001", WhsID = whsID };
                    otherOut.Details.Add(new OtherOutBillDetail { GoodsID = goodsID, GoodsName = "水杯", WhsID = whsID });
                    return new OtherOutBillBLL { ConnectionString = StubConnection }.Post(otherOut);
                // Any kind not named above, AdjustPriceBill included, falls here.
                default:
                    var adjust = new AdjustPriceBillModel { BillCode = "TJ-001", WhsID = whsID };
                    adjust.Details.Add(new AdjustPriceBillDetail { GoodsID = goodsID, GoodsName = "水杯", WhsID = whsID });
                    return new AdjustPriceBillBLL { ConnectionString = StubConnection }.Post(adjust);
            }
        }

        /// <summary>
        /// Builds a DataTable whose columns come from a comma-separated list, each with
        /// DataColumn's default type, string. Its rows are the given arrays in column order. Names
        /// are not trimmed, so the list must have no spaces.
        /// </summary>
        private static DataTable Rows(string columns, params object[][] rows)
        {
            var table = new DataTable();
            foreach (string column in columns.Split(','))
            {
                table.Columns.Add(column);
            }
            foreach (object[] row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Each case zeroes the warehouse (either of the allot bill's two) or the goods of the
        /// single line, and expects the matching refusal message.
        /// </summary>
        [Theory]
        [InlineData("AllotBill", 0, 4, 7, "请选择仓库！")]
        [InlineData("AllotBill", 2, 0, 7, "请选择仓库！")]
        [InlineData("MinusStockBill", 0, 0, 7, "请选择仓库！")]
        [InlineData("PlusStockBill", 0, 0, 7, "请选择仓库！")]
        [InlineData("OtherInBill", 0, 0, 7, "请选择仓库！")]
        [InlineData("OtherOutBill", 0, 0, 7, "请选择仓库！")]
        [InlineData("AdjustPriceBill", 0, 0, 7, "请选择仓库！")]
        [InlineData("AllotBill", 2, 4, 0, "明细中有未选择商品的行！")]
        [InlineData("MinusStockBill", 2, 0, 0, "明细中有未选择商品的行！")]
        [InlineData("OtherInBill", 2, 0, 0, "明细中有未选择商品的行！")]
        [InlineData("OtherOutBill", 2, 0, 0, "明细中有未选择商品的行！")]
        [InlineData("AdjustPriceBill", 2, 0, 0, "明细中有未选择商品的行！")]
        public void ABillWithoutItsWarehouseOrItsGoods_IsRefusedBeforeAnythingIsSaved(string kind, int whsID, int inWhsID, int goodsID, string message)
        {
            // Cleared first, so the check below sees only commands from this Post.
            CommandLog.Clear();
            StubAnswers.Add("SELECT WhsName FROM BD_Whs", Rows("WhsName", new object[] { "总仓" }));
            try
            {
                IResultData result = Post(kind, whsID, inWhsID, goodsID);

                Assert.False(result.IsSuccess);
                // The refusal comes back as an IHashObject in CustomData, with the text under msg.
                Assert.Equal(message, ((IHashObject)result.CustomData)["msg"]);
                // No UP_ procedure may have run, so the check happens before any save; plain SQL
                // such as the warehouse name query is allowed.
                Assert.DoesNotContain(CommandLog.Commands, c => c.CommandText.StartsWith("UP_", StringComparison.Ordinal));
            }
            finally
            {
                // StubAnswers is static, so seeded answers are cleared even when an assertion
                // fails.
                StubAnswers.Clear();
            }
        }

        [Fact]
        public void StockCheckDifferences_MakeOneBillPerKindAndWarehouse_WithItsLinesSummed()
        {
            // Four difference rows: 305/2 goods 7 (2, 7), 306/2 goods 8 (1, 1.5), 305/4 goods 7
            // (1, 3.5) and 305/2 goods 9 (3, 6); the last one rejoins the first group after the
            // others.
            StubAnswers.Add("UP_PD_QueryStockCheckDiff", Rows("BillTypeID,WhsID,GoodsID,Qty,GoodsCostTotal",
                new object[] { 305, 2, 7, 2, 7 }, new object[] { 306, 2, 8, 1, 1.5 }, new object[] { 305, 4, 7, 1, 3.5 }, new object[] { 305, 2, 9, 3, 6 }));
            StubAnswers.Add("UP_PD_GetBillCode", Rows("BillCode", new object[] { "BS-001" }));
            try
            {
                List<MinusStockBillModel> bills;
                using (Task task = new Task(StubConnection))
                {
                    // GetBill runs on a Task over StubConnection, disposed by the using block, for
                    // check 12 with CreatorID 1.
                    bills = new StockCheckDAL().GetBill(task, new HashObject { { "BillNo", 12 }, { "CreatorID", 1 } });
                }

                // Bills group by type and warehouse in order of first appearance (305/2, 306/2,
                // 305/4), so goods 9 joins the first bill rather than starting a fourth.
                Assert.Equal(new[] { "305/2", "306/2", "305/4" }, bills.Select(b => b.BillType + "/" + b.WhsID).ToArray());
                Assert.Equal(new[] { 7, 9 }, bills[0].Details.Select(d => d.GoodsID).ToArray());
                // BillQty 2 + 3 = 5 and Total 7 + 6 = 13 sum the two lines of the first bill.
                Assert.Equal(5m, bills[0].BillQty);
                Assert.Equal(13m, bills[0].Total);
                Assert.All(bills, b => Assert.Equal(0, b.IsDraft));
                // Every bill takes the one code the GetBillCode answer supplies.
                Assert.All(bills, b => Assert.Equal("BS-001", b.BillCode));
            }
            finally
            {
                StubAnswers.Clear();
            }
        }
    }
}
