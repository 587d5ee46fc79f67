/*
 * Checks two pieces of application startup wiring by calling the registration code directly and
 * inspecting the result. One test registers custom tags and checks that the shared UI tag library
 * can build both custom and built-in tags. The other registers the grid store, sets up a fake
 * request session with a logged-in user, and saves a grid layout. It then reads the SQL commands
 * recorded by the stub to see which rows were written and to which database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using D9.BLL;
using D9.BLL.GridConfig;
using D9.Model;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using SqlServerStub;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.Web
{
    public class StartupWiringTests : IDisposable
    {
        private const string AccountDb = TestRequests.StubDb;

        /// <summary>
        /// Resets the static HttpContext.Current after each test, so the session context set by the
        /// grid test does not leak into later tests.
        /// </summary>
        public void Dispose()
        {
            HttpContext.Current = null;
        }

        [Fact]
        public void CustomTagsJoinTheUiTagLibraryWithoutDroppingTheFrameworkTags()
        {
            CustomTagLibrary.Register();

            TagLibrary ui = Platform.GetTagLibrary("Galbenia.UI");
            Assert.NotNull(ui.CreateTagScript("DelayTreeView"));
            Assert.NotNull(ui.CreateTagScript("D9PrintButton"));
            Assert.NotNull(ui.CreateTagScript("D9ReportAction"));
            // Button is a built-in tag, so this shows that registering the custom tags added to
            // the library rather than replacing it.
            Assert.NotNull(ui.CreateTagScript("Button"));
        }

        [Fact]
        public void GridLayoutGoesThroughTheRegisteredStoreToTheUsersGridColumnRows()
        {
            // As Application_Start registers it.
            GridConfig.RegisterStoreProvider(new GridCustomConfig());
            var context = TestRequests.NewSessionContext();
            HttpContext.Current = context;
            SessionManager.SetSessionValue(context, new LoginUser { UserId = 7, DBName = "GalbeniaTest", ConnectionString = AccountDb });
            // Clears the log first so only the commands issued by SaveData are counted.
            CommandLog.Clear();
            var data = new GridConfigData();
            data["ColumnsDisplayOrder"] = new List<object> { "GoodsName", "Qty" };
            data["ColumnsWidth"] = new HashObject { ["Qty"] = 80 };
            data["ColumnsCaption"] = new HashObject { ["GoodsName"] = "品名" };

            GridConfig.SaveData("SaleBillGrid", data);

            var columns = CommandLog.Commands.Where(c => c.CommandText.Contains("INSERT INTO dbo.OT_GridColumnConfig")).ToList();
            // One row is expected per entry in ColumnsDisplayOrder: GoodsName and Qty.
            Assert.Equal(2, columns.Count);
            Assert.All(columns, c => Assert.Equal(AccountDb, c.ConnectionString));
            var qty = columns.Single(c => c["ColumnField"].Equals("Qty"));
            // ElyID holds the logged-in user's UserId, which is 7 in the session set up above.
            Assert.Equal(7, Convert.ToInt32(qty["ElyID"]));
            Assert.Equal("SaleBillGrid", qty["GridID"]);
            // Qty is at index 1 in the display order, after GoodsName at 0.
            Assert.Equal(1, Convert.ToInt32(qty["Order"]));
            Assert.Equal(80m, Convert.ToDecimal(qty["ColumnsWidth"]));
            var caption = CommandLog.Commands.Single(c => c.CommandText.Contains("INSERT INTO dbo.OT_GridColumnNewName"));
            Assert.Equal("品名", caption["NewName"]);
        }
    }
}
