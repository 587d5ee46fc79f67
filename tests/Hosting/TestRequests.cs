using System.IO;
using System.Web;
using System.Web.SessionState;

namespace D9.Tests.Hosting
{
    /// <summary>
    /// What the tests share: the account database that tests/App.config maps to the SQL Server
    /// stand-in, and a request with a session of its own.
    /// </summary>
    internal static class TestRequests
    {
        internal const string StubDb = "Data Source=127.0.0.1;Initial Catalog=GalbeniaTest;Integrated Security=True";

        internal static HttpContext NewSessionContext(string page = "", string query = "")
        {
            var context = new HttpContext(new HttpRequest(page, "http://127.0.0.1/" + page, query), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            return context;
        }
    }
}
