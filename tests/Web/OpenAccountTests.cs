using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using D9.BLL;
using D9.Interface.Model;
using D9.Model;
using D9.SysSet;
using Galbenia.Web.Script;
using SqlServerStub;
using StructureMap;
using Xunit;

namespace D9.Tests.Web
{
    /// <summary>
    /// The open-account page (系统开账): it shows whether the account is opened, and opens it.
    /// </summary>
    public class OpenAccountTests : IDisposable
    {
        // The account database of the signed-in user; tests/App.config maps it to the SQL Server stand-in.
        private const string AccountDb = "Data Source=127.0.0.1;Initial Catalog=GalbeniaTest;Integrated Security=True";

        public OpenAccountTests()
        {
            // The application registers ModelRegistry through its scan of "D9.Model".
            ObjectFactory.Container.Configure(x => x.AddRegistry<ModelRegistry>());
            CommandLog.Clear();
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        private static OpenAccount OpenPage()
        {
            var page = new OpenAccount();
            page.SetContext(new ScriptContext());
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var session = new HttpSessionStateContainer("open-account-test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            SessionStateUtility.AddHttpSessionStateToContext(context, session);
            HttpContext.Current = context;
            context.Session[SessionManager.ConnStringKey] = AccountDb;
            return page;
        }

        [Fact]
        public void Initialize_WithNoOpenedAccountRow_ShowsTheOpeningStateAndLeavesTheAccountClosed()
        {
            OpenAccount page = OpenPage();

            page.Initialize();

            Assert.Equal("系统处于期初建账状态", page.Context["info"]);
            Assert.Equal(false, page.Context["IsOpen"]);
            RecordedCommand query = CommandLog.Commands.Single();
            Assert.Contains("FROM D9ZtInfo", query.CommandText);
            Assert.Equal(AccountDb, query.ConnectionString);
        }

        [Fact]
        public void Open_RunsTheOpeningProcedureWithTheStartDateAndReportsSuccessWhenItReturnsZero()
        {
            OpenAccount page = OpenPage();
            var startDate = new DateTime(2026, 1, 1);

            IResultData result = page.Open(startDate);

            RecordedCommand open = CommandLog.Commands.Single(c => c.CommandText == "UP_SS_OpenAccount");
            Assert.Equal(AccountDb, open.ConnectionString);
            Assert.Contains(open.Parameters, p => p.Key == "@StartDate" && (DateTime)p.Value == startDate);
            Assert.True(result.IsSuccess);
        }
    }
}
