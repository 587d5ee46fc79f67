/*
 * Runs page controllers' server methods without HTTP: OpenPage builds a page as the script handler
 * would, SignIn then puts a session holding the account connection string into
 * HttpContext.Current, and the test calls Initialize, Open or SaveNoticeInfo. Each test checks the
 * page's context values or result together with the commands the command log recorded, including
 * that they went to the account database. The constructor clears the log and Dispose clears
 * HttpContext.Current, so neither commands nor a session carry over between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using D9.BLL;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Bill;
using D9.Report;
using D9.SysSet;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using SqlServerStub;
using StructureMap;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.Web
{
    public class PagesTests : IDisposable
    {
        // The account database of the signed-in user; tests/App.config maps it to the SQL Server stand-in.
        private const string AccountDb = TestRequests.StubDb;

        public PagesTests()
        {
            CommandLog.Clear();
        }

        /// <summary>
        /// Signs a user in to the account database: the request's session holds its connection string.
        /// Called after the page is set up, as the framework reads its settings before a request exists.
        /// </summary>
        internal static void SignIn()
        {
            // A fresh context replaces whatever HttpContext.Current held before.
            var context = TestRequests.NewSessionContext();
            HttpContext.Current = context;
            // Pages read the connection string from the session under this key; the tests compare
            // it with each recorded command's ConnectionString.
            context.Session[SessionManager.ConnStringKey] = AccountDb;
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        /// <summary>Sets a page up as the script handler does: its context, then the page params from JSON.</summary>
        private static T OpenPage<T>(string pageParamsJson) where T : Controller, new()
        {
            var page = new T();
            page.SetContext(new ScriptContext());
            JavaScriptSerializer serializer = JavaScriptSerializer.CreateInstance();
            page.SetObjectConverter(new ParamsConverter(serializer, "pageParams"));
            // The JSON must be an object, or the cast to a dictionary fails.
            page.SetPageParams((IDictionary<string, object>)serializer.DeserializeObject(pageParamsJson));
            return page;
        }

        [Fact]
        public void OperationLog_Initialize_NamesTheBillTypeAndQueriesTheLogOfThatBill()
        {
            var page = OpenPage<D9.OperationLog.OperationLog>("{\"BillTypeID\":101,\"BillNo\":42}");
            SignIn();

            page.Initialize();

            // Bill type 101 is expected to be named with BuyBill's caption.
            Assert.Equal(EnumDescription.GetFieldCaption(BillType.BuyBill), page.Context["name"]);
            var source = Assert.IsAssignableFrom<SpPagerDataSource>(page.Context["logDataSource"]);
            // Asks for the first 20 rows so that the data source runs its query; the checks below
            // read that command.
            source.GetItemList(0, 20);
            RecordedCommand query = CommandLog.Commands.Single(c => c.CommandText.Contains("SS_OperationLog"));
            Assert.Equal(AccountDb, query.ConnectionString);
            // TrimStart accepts parameter names with or without @, and Convert.ToInt32 accepts the
            // value whatever numeric type it arrives as.
            Assert.Contains(query.Parameters, p => p.Key.TrimStart('@') == "BillTypeID" && Convert.ToInt32(p.Value) == 101);
            Assert.Contains(query.Parameters, p => p.Key.TrimStart('@') == "BillNo" && Convert.ToInt32(p.Value) == 42);
        }

        [Fact]
        public void EditNotice_SaveNoticeInfo_UpdatesAnExistingNoticeAndReportsNoSuccessWhenNoRowChanged()
        {
            var page = OpenPage<EditNotice>("{}");
            SignIn();
            IHashObject notice = new HashObject();
            notice["NoticeID"] = 7;
            notice["NoticeTitle"] = "Stock count on Friday";

            IResultData result = page.SaveNoticeInfo(notice);

            // Exactly one command: with NoticeID set the save updates and inserts nothing.
            RecordedCommand update = CommandLog.Commands.Single();
            Assert.StartsWith("update SS_NoticeInfo", update.CommandText.Trim());
            Assert.Contains(update.Parameters, p => p.Key == "@NoticeTitle" && (string)p.Value == "Stock count on Friday");
            // The id travels as the string "7", not as the number it was set with.
            Assert.Contains(update.Parameters, p => p.Key == "@NoticeID" && (string)p.Value == "7");
            // The update changed no rows, so the result is not a success.
            Assert.False(result.IsSuccess);
        }

        [Fact]
        public void OpenAccount_Initialize_WithNoOpenedAccountRow_ShowsTheOpeningStateAndLeavesTheAccountClosed()
        {
            var page = OpenPage<OpenAccount>("{}");
            SignIn();

            page.Initialize();

            // With no opened-account row read from D9ZtInfo, the page shows the opening state and
            // IsOpen is false.
            Assert.Equal("系统处于期初建账状态", page.Context["info"]);
            Assert.Equal(false, page.Context["IsOpen"]);
            RecordedCommand query = CommandLog.Commands.Single();
            Assert.Contains("FROM D9ZtInfo", query.CommandText);
            Assert.Equal(AccountDb, query.ConnectionString);
        }

        [Fact]
        public void OpenAccount_Open_RunsTheOpeningProcedureWithTheStartDateAndReportsSuccessWhenItReturnsZero()
        {
            // The application registers ModelRegistry through its scan of "D9.Model".
            ObjectFactory.Container.Configure(x => x.AddRegistry<ModelRegistry>());
            var page = OpenPage<OpenAccount>("{}");
            SignIn();
            // The same value must come back unchanged as @StartDate.
            var startDate = new DateTime(2026, 1, 1);

            IResultData result = page.Open(startDate);

            RecordedCommand open = CommandLog.Commands.Single(c => c.CommandText == "UP_SS_OpenAccount");
            Assert.Equal(AccountDb, open.ConnectionString);
            Assert.Contains(open.Parameters, p => p.Key == "@StartDate" && (DateTime)p.Value == startDate);
            // Success follows the procedure's return of zero.
            Assert.True(result.IsSuccess);
        }
    }
}
