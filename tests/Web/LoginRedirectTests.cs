using System.IO;
using System.Web;
using System.Web.SessionState;
using D9.BLL;
using D9.Model;
using Galbenia.Web.Script;
using Xunit;
using D9.Tests.Hosting;

namespace D9.Tests.Web
{
    public class LoginRedirectTests
    {
        [Fact]
        public void ProtectedPageAsksForLoginUntilTheUserIsInTheSession()
        {
            // As Application_Start registers it.
            Page.RegisterLoginPage("~/Login.gspx", SessionManager.LoginUserKey, new LoginBeforeCheck(), new BusinessLoginValidate());
            HttpContext context = TestRequests.NewSessionContext("MainFrame.gspx");
            // The attribute is looked up with inherit set, so a marking on a base class counts
            // too.
            bool needLogin = typeof(MainFrame).IsDefined(typeof(NeedLoginAttribute), true);

            BusinessLoginInfo before = Settings.ILoginChecker.CheckHasLogin(context, needLogin, false);
            Assert.False(before.IsLogin);

            SessionManager.SetSessionValue(context, new LoginUser { UserId = 1, UserName = "admin", ConnectionString = "Data Source=127.0.0.1" });
            // Once the session holds the user, the checker returns null instead of a login result.
            Assert.Null(Settings.ILoginChecker.CheckHasLogin(context, needLogin, false));
        }
    }
}
