/*
 * Checks that every page of the application's frame renders for a signed-in user, and that the
 * main menu, sign-out, logins, WeChat binding, account activation, operation log, flow chart and
 * service chat work. Each test builds its own SignedInSite, requests a page or calls a web method,
 * and checks the answer together with the commands that TakeCommands hands back. The screens come
 * from the root pages plus every page that Screens.Of finds in the listed folders. PageParams
 * gives the pages that need opening params the JSON their openers send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    /// <summary>
    /// The frame of the web application: the main page and its frame, the login, install and WeChat
    /// pages around it, the dealer's page and the operation log, opened by the signed-in user of the
    /// site as their openers open them.
    /// </summary>
    public class FrameViewsTests
    {
        /// <summary>
        /// Each folder is expanded through Screens.Of and added to FrameScreens, so a page added to
        /// one of these folders is checked for rendering without further changes here.
        /// </summary>
        private static readonly string[] Folders = { "Skin3", "LoginPages", "install", "WeChatLogin", "Common", "OperationLog" };

        // Shown only while the site is not installed (no Script/acs.dat): this site is.
        private const string NoAccount = "/install/NoAccount.gspx";

        /// <summary>The frame's screens: those at the root beside the login pages, and those of its folders.</summary>
        internal static readonly IEnumerable<string> FrameScreens =
            new[] { "/Main.gspx", "/MainFrame.gspx", "/QQChart.gspx", "/SelectDB.gspx" }.Concat(Folders.SelectMany(Screens.Of));

        /// <summary>The page params with which their openers open them.</summary>
        internal static readonly Dictionary<string, string> PageParams = new Dictionary<string, string>
        {
            { "/QQChart.gspx", "{\"QQUrl\":\"\"}" },
            { "/SelectDB.gspx", "{\"ZTList\":[{\"ZTName\":\"D9Data\",\"ZTCode\":\"000001\"}]}" },
            { "/OperationLog/OperationLog.gspx", "{\"BillTypeID\":101,\"BillNo\":7}" },
            { "/OperationLog/OperationLogDetail.gspx", "{\"BillTypeID\":101,\"logid\":3}" },
        };


        /// <summary>
        /// Rendering is checked over FrameScreens minus NoAccount, since NoAccount answers with a
        /// redirect rather than a page on this site.
        /// </summary>
        [Fact]
        public void EveryFrameScreenRenders()
        {
            // Screens.NotRendering is given PageParams so that pages needing params are opened
            // with them, and it must return nothing.
            Assert.Empty(Screens.NotRendering(FrameScreens.Except(new[] { NoAccount }), PageParams));
            // NoAccount is still checked, but only for its redirect, whose Location must be
            // exactly /Login.gspx with no Redir part.
            Assert.Equal("/Login.gspx", SignedInSite.SignedIn().Get(NoAccount).Location);
        }

        [Fact]
        public void TheMainPageShowsTheMenusThatMenuDALReadsForTheUserEachUnderItsParentWithItsPage()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Get("/Main.gspx");

            // The menu must be read from SS_WebMenu with the Stt = 1 filter.
            Assert.Contains(site.TakeCommands(), c => c.Contains("FROM dbo.SS_WebMenu WHERE Stt = 1"));
            // The tree JSON must place the child item in the children array of its parent node,
            // each with a _data field for its page.
            Assert.Contains("\"nodes\":[{\"data\":{\"_text\":\"帮助\",\"_data\":\"\"},\"children\":[{\"data\":{\"_text\":\"帮助中心\",\"_data\":\"\"}}]}]", answer.Body);
            // Menu clicks must be wired to doMenuItemClick through nodeClick.
            Assert.Contains("{nodeClick:doMenuItemClick}", answer.Body);
        }

        [Fact]
        public void SigningOutEndsTheSessionSoThatTheFrameSendsToTheLoginPage()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // The LoginOut method must answer 200 on the same site.
            Assert.Equal(200, site.Call("/D9/D9.Main.ajax/LoginOut", "{}").Status);

            // After sign-out, the same site's request for the main page is redirected to the login
            // page with a Redir parameter, which shows that the session no longer holds the user.
            Assert.StartsWith("/Login.gspx?Redir=", site.Get("/Main.gspx").Location);
        }

        [Fact]
        public void TheSkinLoginLooksTheAccountUpByTheNameAndCodeSent()
        {
            // The test's site.Answer call makes the showVerificationCode query return 0, so the
            // login goes on to the account lookup.
            SignedInSite site = SignedInSite.SignedIn();
            // The account asks for no verification code.
            site.Answer("select showVerificationCode from", "[{\"showVerificationCode\":0}]");

            Answer answer = site.Call("/D9/D9.Skin3.Login.ajax/UserLogin",
                "{\"user\":{\"ZTName\":\"D9Data\",\"ZTCode\":\"000001\",\"UserCode\":\"001\",\"Password\":\"p\"}}");

            // The lookup takes FullName from ZTName and UserCode from ZTCode, not from the user's
            // own UserCode, so the parameters are FullName=D9Data and UserCode=000001 while the
            // sent UserCode is 001.
            Assert.Contains(site.TakeCommands(), c => c.Contains("FROM D9AccountList where  FullName=@FullName and UserCode=@UserCode")
                && c.EndsWith("| FullName=D9Data, UserCode=000001", StringComparison.Ordinal));
            // No row is given for the account lookup, so the answer carries Code -2 and the
            // message that the account set does not exist.
            Assert.Contains("\"Msg\":\"账套信息不存在！\",\"Code\":-2", answer.Body);
        }

        [Fact]
        public void TheSkinLoginOfAnAccountThatAsksForAVerificationCodeIsRefusedWithoutOne()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // With no answer set for showVerificationCode, the login page includes the $imgCode
            // image, so the account asks for a code.
            Assert.Contains("$imgCode", site.Get("/Skin3/Login.gspx").Body);
            Answer answer = site.Call("/D9/D9.Skin3.Login.ajax/UserLogin",
                "{\"user\":{\"ZTName\":\"D9Data\",\"ZTCode\":\"000001\",\"UserCode\":\"001\",\"Password\":\"p\"}}");

            Assert.Contains("\"Msg\":\"请输入验证码！\"", answer.Body);
            // The refusal comes before the account lookup, so no D9AccountList query is run.
            Assert.DoesNotContain(site.TakeCommands(), c => c.Contains("FROM D9AccountList where"));
        }

        [Fact]
        public void BindingWeChatWithoutTheWeChatUserIsRefusedBeforeTheLogin()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // The openid is empty, which is the case that must be refused.
            Answer answer = site.Call("/D9/D9.WeChatLogin.WeChatBind.ajax/doBindWeChat",
                "{\"user\":{\"ZTName\":\"D9Data\",\"UserCode\":\"001\",\"Password\":\"p\",\"nickname\":\"n\",\"openid\":\"\"}}");

            Assert.Contains("\"Msg\":\"无法获取微信用户信息！\",\"Code\":-1", answer.Body);
            // No command runs at all, so the check comes before any login or binding query.
            Assert.Empty(site.TakeCommands());
        }

        [Fact]
        public void ActivatingTheAccountChecksItsVersionThenRefusesACompanyNumberOfFewerThanSixCharacters()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // AccountCode has five characters, one fewer than the required six.
            Answer answer = site.Call("/D9/D9.install.First.ajax/AccountActive",
                "{\"data\":{\"AccountCode\":\"12345\",\"AccountName\":\"ACME\",\"LincenseID\":\"\",\"LincenseKey\":\"\",\"IsTryout\":true}}");

            // The version check reads OT_OtherConfig before the company number is validated.
            Assert.Contains(site.TakeCommands(), c => c.Contains("FROM OT_OtherConfig"));
            Assert.Contains("\"Message\":\"公司编号不能为空,或者公司编号长度小于六位\"", answer.Body);
        }

        [Fact]
        public void TheOperationLogListsTheEntriesOfTheBillOfItsPageParams()
        {
            SignedInSite site = SignedInSite.SignedIn();

            // The params are escaped into the pageParams query string, as the opener sends them.
            Answer answer = site.Get("/OperationLog/OperationLog.gspx?pageParams=" + Uri.EscapeDataString(PageParams["/OperationLog/OperationLog.gspx"]));

            Assert.Equal(200, answer.Status);
            // BillTypeID=101 and BillNo=7 come from PageParams and are bound to BusinessTypeID and
            // BusinessIndexID.
            Assert.Contains(site.TakeCommands(), c => c.Contains("FROM dbo.SS_OperationLog WHERE BusinessTypeID=@BillTypeID and BusinessIndexID=@BillNo")
                && c.EndsWith("| BillTypeID=101, BillNo=7", StringComparison.Ordinal));
        }

        [Fact]
        public void TheFlowChartReadsTheGuideMenusOfTheUser()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.Skin3.Flowchart.ajax/GetGuideInfoByMenuType", "{\"menutype\":0}");

            // Exactly one command must run, UP_WS_GetGuideMenu with UserID=1 for the signed-in
            // user; menutype does not appear among its parameters.
            Assert.Equal(new[] { "UP_WS_GetGuideMenu | UserID=1" }, site.TakeCommands());
            // With no rows answered, the method returns an empty JSON array.
            Assert.Equal("[]", answer.Body);
        }

        [Fact]
        public void TheServiceChatWritesItsScriptTagWithTheQQUrlEncoded_AndLoadsNoScriptFromElsewhere()
        {
            // The URL contains an ampersand and an escaped double quote, so the test can check
            // HTML attribute encoding.
            Answer answer = SignedInSite.SignedIn().Get("/QQChart.gspx?pageParams=" + Uri.EscapeDataString("{\"QQUrl\":\"http://wpa.qq.com/chat?a=1&b=\\\"2\"}"));
            // This URL has qq.com only in its path, on another host, so it must not be used as the
            // script source.
            Answer elsewhere = SignedInSite.SignedIn().Get("/QQChart.gspx?pageParams=" + Uri.EscapeDataString("{\"QQUrl\":\"http://example.com/qq.com/chat.js\"}"));

            // In the attribute, & becomes &amp; and the quote becomes &quot;.
            Assert.Contains("<script charset=\"utf-8\" type=\"text/javascript\" src=\"http://wpa.qq.com/chat?a=1&amp;b=&quot;2\"></script>", answer.Body);
            // The other host's URL is replaced by an empty src, so no script is loaded from it.
            Assert.Contains("<script charset=\"utf-8\" type=\"text/javascript\" src=\"\"></script>", elsewhere.Body);
        }
    }
}
