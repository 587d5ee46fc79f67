/*
 * Checks that SessionManager.SetSessionValue stores the login user, its connection string and its
 * database name under their session keys, in a session context made by TestRequests. It also
 * checks that a null user leaves the stored user in place.
 */
using System.IO;
using System.Web;
using System.Web.SessionState;
using D9.BLL;
using D9.Model;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.Layers
{
    public class SessionManagerTests
    {
        [Fact]
        public void LoginPutsUserConnectionAndAccountDatabaseUnderTheirSessionKeys()
        {
            var context = TestRequests.NewSessionContext("Main.gspx");
            var user = new LoginUser { UserId = 7, DBName = "ZT000123", ConnectionString = "Data Source=127.0.0.1;Initial Catalog=ZT000123" };

            SessionManager.SetSessionValue(context, user);

            Assert.Same(user, context.Session[SessionManager.LoginUserKey]);
            Assert.Equal(user.ConnectionString, context.Session[SessionManager.ConnStringKey]);
            // The profile key holds the user's DBName, not its connection string.
            Assert.Equal("ZT000123", context.Session[SessionManager.ProfileKey]);
            SessionManager.SetSessionValue(context, null);
            Assert.Same(user, context.Session[SessionManager.LoginUserKey]);
        }
    }
}
