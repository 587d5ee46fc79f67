/*
 * Checks the login gate in two ways: directly against the login checker, and through web method
 * calls on the site after sign-out. The first test registers the login page as Application_Start
 * does and then checks a session context before and after a LoginUser is stored. The theory signs
 * in and then out, and expects each save method to be refused with the login message and no
 * commands run.
 */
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
    /// <summary>
    /// Page registration in the first test changes state held by Page and Settings.
    /// </summary>
    public class LoginRedirectTests
    {
        [Fact]
        public void ProtectedPageAsksForLoginUntilTheUserIsInTheSession()
        {
            // As Application_Start registers it.
            Page.RegisterLoginPage("~/Login.gspx", SessionManager.LoginUserKey, new LoginBeforeCheck(), new BusinessLoginValidate());
            HttpContext context = TestRequests.NewSessionContext("MainFrame.gspx");
            // Whether MainFrame needs a login is read from its NeedLoginAttribute, including
            // inherited ones.
            bool needLogin = typeof(MainFrame).IsDefined(typeof(NeedLoginAttribute), true);

            // With no user in the session, the checker reports IsLogin false.
            BusinessLoginInfo before = Settings.ILoginChecker.CheckHasLogin(context, needLogin, false);
            Assert.False(before.IsLogin);

            // Once a LoginUser is stored in the session, the checker returns null.
            SessionManager.SetSessionValue(context, new LoginUser { UserId = 1, UserName = "admin", ConnectionString = "Data Source=127.0.0.1" });
            Assert.Null(Settings.ILoginChecker.CheckHasLogin(context, needLogin, false));
        }

        /// <summary>
        /// The pages that save units, role rights and drop-down items answer a web method call of a
        /// visitor who is not signed in with the login message, and run nothing.
        /// </summary>
        [Theory]
        [InlineData("D9.Base.UnitCommonEdit.ajax/SaveData", "{\"obj\":{\"edittype\":\"New\",\"code\":\"U1\",\"name\":\"箱\"}}")]
        [InlineData("D9.SysSet.BIAuthoritySet.ajax/SaveRight_BI", "{\"rightType\":2,\"RoleID\":2,\"type\":1}")]
        [InlineData("D9.SysSet.SetDropDownItems.ajax/saveData", "{\"BillDefinedSet\":{}}")]
        public void ASaveOfAVisitorWhoIsNotSignedInIsRefused(string method, string json)
        {
            SignedInSite site = SignedInSite.SignedIn();
            // Signing in and then out leaves the visitor with no user in the session.
            site.SignOut();

            Answer answer = site.Call("/D9/" + method, json);

            Assert.True(answer.JsonError);
            Assert.Contains("会话已失效，请重新登录！", answer.Body);
            // No command may run before the refusal.
            Assert.Empty(site.TakeCommands());
        }
    }
}
