/*
 * Opens the Base screens as the signed-in user and calls the web methods behind their buttons,
 * then checks what reaches the account database. Each command comes back from TakeCommands as one
 * string: the command text, " | ", then its parameters as name=value pairs joined by commas. Exact
 * matches and index positions therefore pin both the SQL and its arguments, and sometimes their
 * order. Answer lets a test set the rows a procedure returns before a page asks for them.
 */
using System.Collections.Generic;
using System.Linq;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    /// <summary>
    /// The screens of Base (the classes directly in D9.Base; the selectors of Base/TCSelector have
    /// their own tests), opened by the signed-in user of the site as their openers open them, and
    /// what the web methods that their buttons call send to the account database.
    /// </summary>
    public class BaseViewsTests
    {
        /// <summary>
        /// Pages of D9.Base without a view: their classes set nothing up and have no web methods,
        /// and nothing in the code opens them.
        /// </summary>
        private static readonly string[] NoView =
        {
            "/Base/AtypeEdit.gspx", "/Base/BPurchaseDecision.gspx", "/Base/DeptImport.gspx", "/Base/DtypeEdit.gspx",
            "/Base/FinanceFind.gspx", "/Base/GaveBill.gspx", "/Base/PtypeQueryForm.gspx", "/Base/SelectDraft.gspx",
            "/Base/SinglePchOrdBill.gspx", "/Base/ViewImage.gspx"
        };

        /// <summary>The page params with which their openers (the lists) open the dialogs.</summary>
        private static readonly Dictionary<string, string> PageParams = new Dictionary<string, string>
        {
            { "/Base/AttributSelect.gspx", "{\"GoodsID\":5,\"GoodsNo\":\"P01\",\"GoodsName\":\"衬衫\"}" },
            { "/Base/AttributeGroupEdit.gspx", "{\"type\":\"New\",\"PptGroupID\":0}" },
            { "/Base/BtypeEdit.gspx", "{\"action\":\"DoModify\",\"BTypeID\":3,\"limit\":true}" },
            { "/Base/CustomBaseTreeManage.gspx", "{\"baseType\":\"C\"}" },
            { "/Base/DeptQuery.gspx", "{\"userCode1\":\"\",\"fullName1\":\"\"}" },
            { "/Base/FinanceEdit.gspx", "{\"FinanceID\":5,\"FinanceNO\":\"101\",\"FinanceName\":\"现金\",\"Path\":\"0000100001\",\"ParID\":1,\"Lvl\":2,\"Tag\":{\"action\":\"doModify\",\"limit\":true}}" },
            { "/Base/KtypeEdit.gspx", "{\"action\":\"Modify\",\"limit\":true,\"WhsTypeID\":2,\"WhsID\":3,\"WhsNO\":\"K01\",\"WhsName\":\"总仓\"}" },
            { "/Base/MultPtypeCodeCopySet.gspx", "{\"BTypeID\":3,\"BTypeName\":\"客户一\"}" },
            { "/Base/MultPtypeCodeSet.gspx", "{\"BTypeID\":3,\"BTypeName\":\"客户一\",\"GoodsID\":5,\"GoodsName\":\"衬衫\",\"GoodsNO\":\"P01\",\"MGoodsNo\":\"K-P01\"}" },
            { "/Base/ProductionTemplateEdit.gspx", "{\"editType\":\"New\"}" },
            { "/Base/PtypeAttributeEdit.gspx", "{\"type\":\"color\",\"PptID\":0,\"edittype\":\"New\"}" },
            { "/Base/PtypeAttributeList.gspx", "{\"type\":\"color\"}" },
            { "/Base/PtypeEdit.gspx", "{\"Type\":\"New\",\"GoodsTypeID\":1}" },
            { "/Base/QueryForm.gspx", "{\"title\":\"地区查询\",\"usercode\":\"\",\"fullname\":\"\"}" },
            { "/Base/TreeNodeEdit.gspx", "{\"title\":\"新增分类\",\"baseType\":\"B\",\"Flag\":\"\",\"parid\":1,\"ClassName\":\"往来单位\",\"Leveal\":1,\"editType\":\"New\"}" },
            { "/Base/TreeNodeManage.gspx", "{\"baseType\":\"B\"}" },
            { "/Base/UnitCommonEdit.gspx", "{\"Id\":0,\"edittype\":\"New\"}" },
        };


        /// <summary>
        /// A grid's refresh as the client sends it: the page is opened (which puts its paged source into
        /// the session under its pager's client id), then DataService.GetPagerData gets page 1 with the
        /// whole set of query params.
        /// </summary>
        private static string[] Refresh(SignedInSite site, string url, string queryParams)
        {
            // PagerId reads the pager's client id out of the opened page's body.
            string pagerId = SignedInSite.PagerId(site.Get(url));
            // The commands sent while the page opened are taken and dropped, so only the pager's
            // commands are returned.
            site.TakeCommands();
            // Page index 0 and size 15; the queries below show the index going out as PageNo=1.
            Answer answer = site.PagerData(pagerId, queryParams, 0, 15);
            // A failed pager call fails the test here, before any command is checked.
            Assert.Equal(200, answer.Status);
            return site.TakeCommands();
        }

        [Fact]
        public void EveryScreenOfBaseRenders()
        {
            IEnumerable<string> screens = Screens.Of("Base").Where(url => !url.StartsWith("/Base/TCSelector/"));

            // NotRendering returns the screens that fail to render; dialogs listed in PageParams
            // are opened with those params, and the NoView pages are left out.
            Assert.Empty(Screens.NotRendering(screens.Except(NoView), PageParams));
        }

        [Fact]
        public void AreaEdit_Save_AddsTheAreaUnderItsParentAndRecordsANewArea()
        {
            // Each test starts from its own signed-in site.
            SignedInSite site = SignedInSite.SignedIn();

            // An empty AreaID marks a new area, and it reaches the operation record as
            // BaseInfoID=0.
            Answer answer = site.Call("/D9/D9.Base.AreaEdit.ajax/Save",
                "{\"model\":{\"AreaID\":\"\",\"ParID\":\"3\",\"Path\":\"\",\"AreaNO\":\"A1\",\"AreaName\":\"华东\",\"AreaAbbName\":\"\",\"Spell\":\"hd\",\"Remark\":\"\"}}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            string[] commands = site.TakeCommands();
            // A lookup of the area number is sent besides the insert, carrying AreaNO as its only
            // parameter.
            Assert.Contains(commands, c => c.StartsWith("select areaname from BD_Area where areano=@areano") && c.EndsWith("AreaNO=A1"));
            Assert.Contains(commands, c => c.Contains("INSERT INTO dbo.BD_Area") && c.Contains("ParID=3, AreaNO=A1, AreaName=华东, AreaAbbName=, Spell=hd"));
            // The operation record is the last command; IfParentClass is 0 here, against 1 for the
            // category saved further down.
            Assert.Equal("UP_BD_WriteOperatedRecord | BaseType=A, BaseInfoID=0, IfParentClass=0, OperateType=New", commands.Last());
        }

        [Fact]
        public void DeptList_DelData_DeletesTheChosenDepartmentOnceNoChildAndNothingUsesIt()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // Only DeptID and ParID are sent.
            site.Call("/D9/D9.Base.DeptList.ajax/DelData", "{\"obj\":{\"DeptID\":7,\"ParID\":2}}");

            string[] commands = site.TakeCommands();
            // The indices fix the order: count the children, then UP_BD_CheckUsed with type D,
            // then the delete.
            Assert.Equal("SELECT COUNT(1) FROM dbo.BD_Dept WHERE ParID=@DeptID | DeptID=7", commands[0]);
            Assert.Equal("UP_BD_CheckUsed | TypeID=7, Type=D", commands[1]);
            Assert.StartsWith("DELETE FROM dbo.BD_Dept WHERE DeptID=@DeptID", commands[2]);
            // The delete carries both the DeptID and the ParID sent by the caller.
            Assert.EndsWith("DeptID=7, ParID=2", commands[2]);
        }

        [Fact]
        public void DeptList_ChosenDepartment_RefreshesTheGridWithTheDepartmentsUnderIt()
        {
            // The grid's own query params, type 1 with style Next under ParID 4, go to
            // UP_BD_QueryDeptList together with the paging values.
            string[] commands = Refresh(SignedInSite.SignedIn(), "/Base/DeptList.gspx", "{\"type\":1,\"Style\":\"Next\",\"ParID\":4}");

            // Assert.Single also proves the list procedure is called only once.
            string query = Assert.Single(commands, c => c.StartsWith("UP_BD_QueryDeptList | "));
            Assert.Contains("type=1", query);
            Assert.Contains("ParID=4", query);
            Assert.Contains("PageNo=1, PageSize=15", query);
        }

        [Fact]
        public void TreeNodeEdit_SaveData_AddsTheCategoryUnderItsParentAndRecordsANewCategory()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // typeid is empty and Leveal is text; they reach the procedure as Typeid=0 and
            // Leveal=2.
            Answer answer = site.Call("/D9/D9.Base.TreeNodeEdit.ajax/SaveData",
                "{\"obj\":{\"basetype\":\"B\",\"parid\":\"3\",\"Leveal\":\"2\",\"typeid\":\"\",\"edittype\":\"New\",\"typecode\":\"B02\",\"typename\":\"批发客户\"}}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            // Commands that read sys.parameters are dropped, so the indices count only the save
            // and its record.
            string[] commands = site.TakeCommands().Where(c => !c.Contains("sys.parameters")).ToArray();
            Assert.Equal("UP_BD_SaveTypeNode | Typeid=0, Parid=3, BaseType=B, TypeCode=B02, TypeName=批发客户, Leveal=2", commands[0]);
            // The record comes after the save, with IfParentClass=1 and BaseInfoID=0 for the new
            // category.
            Assert.Equal("UP_BD_WriteOperatedRecord | BaseType=B, BaseInfoID=0, IfParentClass=1, OperateType=New", commands[1]);
        }

        [Fact]
        public void TreeNodeManage_ShowsTheTreeWhenACategoryHasNoNameInTheDatabase()
        {
            SignedInSite site = SignedInSite.SignedIn();
            // The tree procedure answers with two rows, the second with a null name, and the page
            // must still render.
            site.Answer("UP_BD_QueryTypeTree", "[{\"typeid\":2,\"parid\":0,\"typenameandcode\":\"批发客户(B01)\"},{\"typeid\":3,\"parid\":0,\"typenameandcode\":null}]");

            // The page params go into the query string escaped, as an opener sends them.
            Answer answer = site.Get("/Base/TreeNodeManage.gspx?pageParams=" + System.Uri.EscapeDataString(PageParams["/Base/TreeNodeManage.gspx"]));

            Assert.Equal(200, answer.Status);
            // No error caption means the null name did not break the page; the named row still
            // shows.
            Assert.DoesNotContain("class='ErrorCaption'", answer.Body);
            Assert.Contains("批发客户(B01)", answer.Body);
        }

        [Fact]
        public void BtypeMultiEdit_Save_PrefixesTheRemarkOfEveryChosenUnit()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // Radio1 with the text VIP- chooses the remark prefix, and the two ids come from
            // paramsData.
            Answer answer = site.Call("/D9/D9.Base.BtypeMultiEdit.ajax/Save",
                "{\"obj\":{\"DataType\":\"6\",\"Radio1\":true,\"Radio1Text\":\"VIP-\",\"Radio2\":false,\"Radio2Text\":\"\",\"Radio3Text\":\"\",\"paramsData\":[{\"BTypeID\":3},{\"BTypeID\":5}]}}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            // The ids and the prefix are written into the statement itself, so nothing follows the
            // bar, and this is the only command sent.
            Assert.Equal(new[] { "update BD_Btype set Remark = 'VIP-'+Remark where BTypeID IN(3,5); | " }, site.TakeCommands());
        }

        [Fact]
        public void PtypeEdit_Save_AddsTheGoodsWithItsUnitsAndPrices()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // One price row with empty warehouse and unit lists, so exactly one price save is
            // expected.
            site.Call("/D9/D9.Base.PtypeEdit.ajax/Save",
                "{\"obj\":{\"GoodsID\":\"\",\"GoodsTypeID\":\"1\",\"Type\":\"New\",\"GoodsNo\":\"P01\",\"GoodsName\":\"衬衫\",\"CostMethod\":\"1\",\"DateType\":\"1\","
                + "\"PriceList\":[{\"UnitID\":1,\"Unit\":\"件\",\"Convfactor\":1,\"BarCode\":\"690001\",\"Price1\":35}],\"WhsList\":[],\"BtypeList\":[]}}");

            string[] commands = site.TakeCommands();
            Assert.Contains(commands, c => c.StartsWith("UP_BD_SaveGoods | ") && c.Contains("GoodsNo=P01") && c.Contains("GoodsName=衬衫"));
            string price = Assert.Single(commands, c => c.StartsWith("UP_BD_SaveGoodsPrice | "));
            Assert.Contains("Unit=件", price);
            Assert.Contains("BarCode=690001", price);
            // The unit, bar code and price of the row all go into that one save.
            Assert.Contains("Price1=35", price);
        }

        [Fact]
        public void ProductionTemplate_Query_SendsTheTemplateFilterToItsListProcedure()
        {
            // QueryF2 and the empty Spec and Model are sent as well; only the template name and
            // goods id are checked.
            string[] commands = Refresh(SignedInSite.SignedIn(), "/Base/ProductionTemplate.gspx", "{\"ModelName\":\"组装\",\"GoodsID\":\"5\",\"Spec\":\"\",\"Model\":\"\",\"QueryF2\":1}");

            string query = Assert.Single(commands, c => c.StartsWith("UP_BD_QueryProTempList | "));
            Assert.Contains("ModelName=组装", query);
            Assert.Contains("GoodsID=5", query);
        }

        [Fact]
        public void ProductionTemplateEdit_SaveData_SavesTheTemplateThenEachOfItsMaterials()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // BillNo is "0" and the Ppt ids are empty; the save sends the empty ids as 0.
            Answer answer = site.Call("/D9/D9.Base.ProductionTemplateEdit.ajax/SaveData",
                "{\"obj\":{\"BillNo\":\"0\",\"ModelName\":\"组装一\",\"GoodsID\":\"5\",\"Qty\":2,\"AssemblyCost\":10,\"OutWhsID\":\"1\",\"InWhsID\":\"2\",\"Ppt1ID\":\"\",\"Ppt2ID\":\"\","
                + "\"editType\":\"New\",\"Details\":[{\"GoodsID\":8,\"GoodsNo\":\"P08\",\"Qty\":3,\"Remark\":\"\"}]}}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            string[] commands = site.TakeCommands().Where(c => !c.Contains("sys.parameters")).ToArray();
            // The name is checked first, then the template is saved, then one detail per material
            // follows, each carrying the template's BillNo.
            Assert.StartsWith("UP_BD_CheckProTempName | ModelName=组装一", commands[0]);
            Assert.StartsWith("UP_BD_SaveProTemp | BillNo=0, ModelName=组装一, GoodsID=5, OutWhsID=1, InWhsID=2, Ppt1ID=0, Ppt2ID=0, AssemblyCost=10, Qty=2", commands[1]);
            // Qty here is the material's own 3, not the template's 2.
            Assert.Equal("UP_BD_SaveProTempDetail | GoodsID=8, GoodsNo=P08, Qty=3, Remark=, BillNo=0", commands[2]);
        }

        [Fact]
        public void SaveAs_HasName_AsksWhetherATemplateHasTheName()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // Only ModelName is sent, yet the check goes out with BillNo=0 added, as the single
            // command shows.
            Answer answer = site.Call("/D9/D9.Base.SaveAs.ajax/hasName", "{\"ModelName\":\"组装二\"}");

            Assert.Contains("false", answer.Body);
            Assert.StartsWith("UP_BD_CheckProTempName | ModelName=组装二, BillNo=0", Assert.Single(site.TakeCommands()));
        }

        [Fact]
        public void BaseInfoCustomItem_SaveData_ReplacesTheCustomItemsOfGoodsAndUnits()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // data1 fills the goods custom items and data2 those of the units, with one row each.
            Answer answer = site.Call("/D9/D9.Base.BaseInfoCustomItem.ajax/SaveData",
                "{\"data1\":[{\"CustItemID\":1,\"CustItemName\":\"颜色\",\"IsShow\":true,\"Source\":0,\"SourceType\":1}],"
                + "\"data2\":[{\"CustItemID\":1,\"CustItemName\":\"行业\",\"IsShow\":false,\"Source\":2,\"SourceType\":3}]}");

            Assert.Contains("true", answer.Body);
            string save = Assert.Single(site.TakeCommands());
            // One command both empties the two tables and refills them.
            Assert.StartsWith("TRUNCATE TABLE BD_Goods_CustomItem TRUNCATE TABLE BD_BType_CustomItem  INSERT INTO BD_Goods_CustomItem", save);
            // Parameters are named p<row>_<column>: p0 for the data1 row and p1 for the data2 row,
            // and columns in the order CustItemID, CustItemName, IsShow, Source, SourceType, with
            // bools written as True or False.
            Assert.EndsWith("p0_0=1, p0_1=颜色, p0_2=True, p0_3=0, p0_4=1, p1_0=1, p1_1=行业, p1_2=False, p1_3=2, p1_4=3", save);
        }
    }
}
