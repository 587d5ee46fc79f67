using System.Collections.Generic;
using System.Linq;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    /// <summary>
    /// The views of the selectors (Base/TCSelector), the opening data screens (OpeningData) and the
    /// import screens (ImportOCX), opened by the signed-in user as their openers open them, and the
    /// web methods that their buttons call.
    /// </summary>
    public class SelectorViewsTests
    {
        // The bill's goods rows with an attribute group, in the warehouse and position of the bill.
        private const string GoodsRows = "{\"goodsData\":[{\"GoodsID\":7,\"PptGroupID\":2,\"WhsPtID\":0,\"CostMethod\":1}],\"WhsID\":1,\"WhsPtID\":-1,\"whsPtFlag\":0}";

        // The page params with which the openers open the screens that read them in Initialize.
        private static readonly Dictionary<string, string> OpenedWith = new Dictionary<string, string>
        {
            ["/Base/TCSelector/SelectUnit.gspx"] = "{\"GoodsID\":7}",
            ["/Base/TCSelector/TCAttribute.gspx"] = "{\"Type\":\"Ppt1\",\"GoodsID\":7,\"PptID\":0}",
            ["/Base/TCSelector/TCAttributeGroup.gspx"] = "{\"GoodsID\":7}",
            ["/Base/TCSelector/AttributInput.gspx"] = GoodsRows,
            ["/Base/TCSelector/TCAttGroupForSerial.gspx"] = GoodsRows,
            ["/OpeningData/OpeningFinance.gspx"] = "{\"MenuID\":2519}",
            ["/OpeningData/OpeningFinanceEdit.gspx"] = "{\"Type\":1,\"FinanceID\":12,\"FinanceNO\":\"0001 \",\"FinanceName\":\"现金\",\"QcBalances\":100}",
            ["/OpeningData/OpeningArapEdit.gspx"] = "{\"BTypeID\":7,\"BTypeName\":\"客户甲\",\"QcAR\":100,\"QcAP\":0,\"QcBR\":0,\"QcBP\":20}",
            ["/OpeningData/OpeningStockEdit.gspx"] = "{\"GoodsID\":3,\"WhsID\":2,\"GoodsName\":\"商品甲\",\"PptGroupID\":0,\"CostMethod\":1,\"DateType\":0,\"ValidDays\":0,\"NearbyDays\":0}",
        };

        private static readonly string[] NotOpened =
        {
            // The import tool's web method (GetConfig), not a screen: it has no view.
            "/ImportOCX/ImportUtils.gspx",
            // Its Initialize always loads the template 列配置模板.xml, which is not in the code.
            "/ImportOCX/ImportGridColumn.gspx",
        };

        [Fact]
        public void EveryScreenOpens()
        {
            IEnumerable<string> screens = Screens.Of("Base/TCSelector").Concat(Screens.Of("OpeningData")).Concat(Screens.Of("ImportOCX"));

            Assert.Empty(Screens.NotRendering(screens.Except(NotOpened), OpenedWith));
        }

        [Fact]
        public void GoodsSelectorAsksThePageOfTheGoodsOfTheClickedTypeThatHoldTheSearchText()
        {
            SignedInSite site = SignedInSite.SignedIn();
            string pagerId = SignedInSite.PagerId(site.Get("/Base/TCSelector/TCPtype.gspx"));
            site.TakeCommands();

            // The view's query: the source's own params (bound to the form) with the type and the text.
            Answer answer = site.PagerData(pagerId, "{\"ParID\":12,\"SearchStr\":\"螺丝\",\"ExactSearchStr\":\"\","
                + "\"QueryType\":2,\"showStopped\":false,\"BillType\":\"-1\",\"OperatorID\":1}", 15, 15);

            Assert.True(answer.Status == 200, answer.Body);
            Assert.Contains("\"itemList\"", answer.Body);
            string query = Assert.Single(site.TakeCommands(), c => c.StartsWith("UP_BD_TCPtypeList |"));
            Assert.Contains("ParID=12", query);
            Assert.Contains("SearchStr=螺丝", query);
            Assert.Contains("QueryType=2", query);
            Assert.Contains("PageNo=2", query);
            Assert.Contains("PageSize=15", query);
        }

        [Theory]
        [InlineData("TCDtype", "SELECT ParID FROM BD_Dept", "[{\"ParID\":1}]", "SELECT DeptID FROM BD_Dept", "[{\"DeptID\":7},{\"DeptID\":8}]")]
        [InlineData("TCPtype", "SELECT GoodsTypeID FROM BD_Goods", "[{\"GoodsTypeID\":3}]", "SELECT GoodsID FROM BD_Goods", "[{\"GoodsID\":7},{\"GoodsID\":8}]")]
        public void SelectorFindsTheLastPickOnTheLastRowOfAFullPage(string selector, string parentQuery, string parent, string siblingsQuery, string siblings)
        {
            SignedInSite site = SignedInSite.SignedIn();
            site.Answer("SELECT BaseID FROM OT_LastSelectedBaseInfo", "[{\"BaseID\":8}]");
            site.Answer(parentQuery, parent);
            site.Answer(siblingsQuery, siblings);

            // The pick is the second of two siblings, with two rows a page: the last row of page 1.
            Answer answer = site.Call("/D9/D9.Base.TCSelector." + selector + ".ajax/GetLastSelectPage", "{\"pageSize\":2}");

            Assert.True(answer.Status == 200, answer.Body);
            Assert.True(answer.Body.Contains("\"PageNo\":1") && answer.Body.Contains("\"RowID\":2"), answer.Body);
        }

        [Fact]
        public void SuiteGoodsSelectorOpenedWithoutAPartnerAsksForTheGoodsOfPartner0()
        {
            SignedInSite site = SignedInSite.SignedIn();
            string pagerId = SignedInSite.PagerId(site.Get("/Base/TCSelector/TCPTtype.gspx"));
            site.TakeCommands();

            Answer answer = site.PagerData(pagerId, "null", 0, 15);

            Assert.True(answer.Status == 200, answer.Body);
            string query = Assert.Single(site.TakeCommands(), c => c.StartsWith("UP_BD_TCPTtypeList |"));
            Assert.Contains(" BTypeID=0", query);
        }

        [Fact]
        public void OperatorSelectorMakesTheChosenEmployeesOperators()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.Base.TCSelector.TCOperator.ajax/AddList",
                "{\"objList\":[{\"ElyID\":5,\"ElyName\":\"张三\"},{\"ElyID\":6,\"ElyName\":\"李四\"}]}");

            Assert.True(answer.Status == 200, answer.Body);
            Assert.True(answer.Body.Contains("\"IsSuccess\":true"), answer.Body);
            string insert = Assert.Single(site.TakeCommands(), c => c.Contains("INSERT INTO dbo.SS_Operator"));
            Assert.Contains("INSERT INTO dbo.SS_Operator(ElyID)VALUES(5)", insert);
            Assert.Contains("INSERT INTO dbo.SS_Operator(ElyID)VALUES(6)", insert);
        }

        [Fact]
        public void OpeningStockEditSavesTheStockWithEachDetailAndItsSerialsAsTheGridHoldsThem()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // The form's values: the list's row (obj) with the detail grid's rows as DbHelper names their
            // columns (in lower case), which also hold the names that the grid shows, and the serials of
            // SNSelector (Serial) or of the account (serial).
            Answer answer = site.Call("/D9/D9.OpeningData.OpeningStockEdit.ajax/Save",
                "{\"model\":{\"StockID\":0,\"GoodsID\":3,\"WhsID\":2,\"GoodsName\":\"商品甲\",\"Qty\":2,\"Price\":5,\"Total\":10,\"Serials\":[],"
                + "\"details\":[{\"whsptid\":4,\"whsptname\":\"A-1\",\"ppt1id\":0,\"ppt2id\":0,\"batchnumber\":\"B1\",\"productdate\":\"2024-01-05\",\"enddate\":\"\","
                + "\"qty\":2,\"costprice\":5,\"costtotal\":10,\"Serials\":[{\"Serial\":\"SN-1\"},{\"serial\":\"SN-2\"}]}]}}");

            Assert.True(answer.Status == 200, answer.Body);
            Assert.True(answer.Body.Contains("\"IsSuccess\":true"), answer.Body);
            string[] sent = site.TakeCommands();
            string stock = Assert.Single(sent, c => c.StartsWith("UP_BD_SaveOpeningGoodsStock |"));
            Assert.Contains("GoodsID=3, WhsID=2, Qty=2, Price=5, Total=10", stock);
            string detail = Assert.Single(sent, c => c.StartsWith("UP_BD_SaveOpeningGoodsStockDetail |"));
            Assert.Contains("WhsPtID=4", detail);
            Assert.Contains("BatchNumber=B1", detail);
            Assert.Contains("ProductDate=2024-01-05", detail);
            Assert.Contains("CostTotal=10", detail);
            string serials = Assert.Single(sent, c => c.Contains("BD_OpeningSerial"));
            Assert.Contains("Serial0=SN-1, Serial1=SN-2", serials);
        }
    }
}
