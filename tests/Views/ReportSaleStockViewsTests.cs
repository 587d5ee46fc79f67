/*
 * Checks the report folders two ways: a sweep that finds every page class under Report/Sale,
 * Report/Stock and Report/Vip and opens each, and single calls to a pager or web method whose
 * recorded commands are inspected. Only the dialogs listed in PageParams are opened with page
 * params; every other screen opens without any. Each call test uses a fresh signed-in site and,
 * where a page is loaded first, drains its commands so Assert.Single and Contains match only the
 * call under test.
 */
using System.Collections.Generic;
using System.Linq;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    /// <summary>
    /// The report screens of Report/Sale, Report/Stock and Report/Vip and their dialogs, opened by the
    /// signed-in user, and the jobs of their buttons through the SQL Server stand-in.
    /// </summary>
    public class ReportSaleStockViewsTests
    {
        // The dialogs that their openers open with page params.
        private static readonly Dictionary<string, string> PageParams = new Dictionary<string, string>
        {
            { "/Report/Stock/AdjustWhsPtEdit.gspx", "{\"WhsID\":1,\"GoodsID\":1}" },
            { "/Report/Stock/SelectProduceModel.gspx", "{\"OutRowCount\":0,\"InRowCount\":0,\"OutWhsID\":1,\"InWhsID\":1}" },
            { "/Report/Vip/VipCardTypeEdit.gspx", "{\"Type\":\"New\"}" },
        };

        [Fact]
        public void EveryScreenRenders()
        {
            // Each folder's list is already in ordinal order; a failing screen is named with its
            // status and error text, so an empty result means every screen rendered.
            var screens = Screens.Of("Report/Sale").Concat(Screens.Of("Report/Stock")).Concat(Screens.Of("Report/Vip"));
            Assert.Empty(Screens.NotRendering(screens, PageParams));
        }

        [Fact]
        public void QueryRefreshesTheGridWithTheQueryFieldsThroughTheReportsProcedure()
        {
            SignedInSite site = SignedInSite.SignedIn();
            Answer page = site.Get("/Report/Sale/GoodsPrice.gspx");
            string pager = SignedInSite.PagerId(page);
            site.TakeCommands();

            // PriceMin is sent as null and PriceMax not at all, and the assertion below shows both
            // reaching the procedure as -1.
            Answer answer = site.PagerData(pager, "{\"FullName\":\"螺丝\",\"FullNameMatch\":1,\"GoodsTypeID\":\"3\",\"PriceIndex\":2,"
                + "\"PriceMin\":null,\"showStopped\":true,\"QueryF2\":1}", 0, 15);

            Assert.True(answer.Status == 200, answer.Body);
            // The procedure's parameters are fullName and fullNameMatch in lower camel case
            // although the form sends FullName and FullNameMatch.
            string query = Assert.Single(site.TakeCommands(), c => c.StartsWith("UP_BD_GoodsPriceList |"));
            Assert.Contains("fullName=螺丝, fullNameMatch=1", query);
            Assert.Contains("GoodsTypeID=3", query);
            Assert.Contains("PriceIndex=2, PriceMin=-1, PriceMax=-1", query);
            Assert.Contains("showStopped=True", query);
        }

        [Fact]
        public void SaveOfAReportRowSendsTheRowToItsProcedure()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.Report.Sale.GoodsPrice.ajax/SaveRowData", "{\"data\":{\"GoodsID\":7,\"Price1\":12.5}}");

            Assert.Contains("\"CustomData\":\"保存成功\",\"IsSuccess\":true", answer.Body);
            // The whole command text is matched exactly, so any extra or reordered parameter fails
            // this check; Price1 12.5 keeps its decimal point.
            Assert.Contains("UP_BD_UpdateGoodsPrice | GoodsID=7, Price1=12.5", site.TakeCommands());
        }

        [Fact]
        public void BatchChangeDialogSendsItsConditionsAndFormula()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.Report.Sale.PriceTrackModifyAll.ajax/UpdateAll",
                "{\"_params\":{\"BTypeID\":3,\"priceid\":\"SellPrice\",\"CurrPrice\":\"PchPrice\",\"Opera\":2,\"OperaValue\":1.1}}");

            Assert.Contains("\"CustomData\":\"更新成功\",\"IsSuccess\":true", answer.Body);
            // Opera 2 arrives together with OperaString=*, so the page turns the operator code
            // into its symbol before calling the procedure.
            Assert.Contains("UP_PD_UpdateAllPriceTrail | BTypeID=3, priceid=SellPrice, CurrPrice=PchPrice, Opera=2, OperaValue=1.1, OperaString=*",
                site.TakeCommands());
        }

        [Fact]
        public void CardTypeListMakesTheChosenTypeTheDefault()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.Report.Vip.VipCardTypeList.ajax/SetDefult", "{\"VipCardTypeID\":4}");

            // The method answers a bare boolean, so only the trimmed end of the body is checked.
            Assert.EndsWith("true", answer.Body.Trim());
            // One matching command suffices: an update of the card types' IsDefault whose
            // parameters end with the chosen type's id.
            Assert.Contains(site.TakeCommands(), c => c.StartsWith("UPDATE VS_VipCardType SET IsDefault") && c.EndsWith("| VipCardTypeID=4"));
        }
    }
}
