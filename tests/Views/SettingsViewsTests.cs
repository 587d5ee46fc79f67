/*
 * Tests the settings, administration and online shop folders with sweeps that open every screen
 * and with one web-method call per kind of screen, checked against the commands the site records.
 * Administration pages need a second sign-in on top of the user's: SignInAdministrator posts the
 * administrator's login and drains its commands, and it runs after the user's sign-in and before
 * any Master page or web method, since without it Manager.gspx answers with a redirect to the
 * login. PageParams feeds both sweeps, while NoView and NeedOutside take out the classes that do
 * not open as screens here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using D9.Tests.Hosting;
using Xunit;

namespace D9.Tests.Views
{
    /// <summary>
    /// The screens of the settings (SysSet), the account administration (Master) and the online shops
    /// (OSMgt): each opens signed in (the administration's with its administrator signed in, as its
    /// sign-in page does it), and a button of each kind of screen does its job through the SQL Server
    /// stand-in.
    /// </summary>
    public class SettingsViewsTests
    {
        // An account's row of the account list, as the list hands it to the dialogs it opens.
        private const string Account = "{\"AId\":1,\"UserCode\":\"000001\",\"FullName\":\"D9Data\",\"DbName\":\"D9Data\",\"DogNumber\":\"\","
            + "\"RegistionCode\":\"\",\"ExpiringDate\":\"\",\"CloudExpiringDate\":\"\",\"RegisterName\":\"\",\"remark\":\"\",\"DealerID\":\"0\",\"ServerID\":0}";

        // The page params that each dialog's opener gives it.
        private static readonly Dictionary<string, string> PageParams = new Dictionary<string, string>
        {
            { "/SysSet/AuditItmes.gspx", "{\"BillTypeID\":\"201\",\"ReasonData\":[{\"ItemsID\":3,\"Value\":\"5,20\"},{\"ItemsID\":1,\"Value\":\"null\"}]}" },
            { "/SysSet/AuditSetInfo.gspx", "{\"BillTypeID\":\"201\",\"BillTypeName\":\"销售出库单\",\"Type\":\"Add\"}" },
            { "/SysSet/AuthoritySet.gspx", "{\"roleId\":\"2\",\"roleName\":\"库管\",\"type\":\"1\"}" },
            { "/SysSet/BIAuthoritySet.gspx", "{\"roleId\":\"2\",\"roleName\":\"库管\"}" },
            { "/SysSet/MacAddrEdit.gspx", "{\"ID\":0}" },
            { "/SysSet/ModifyPassWord.gspx", "{\"Title\":\"修改密码\",\"Type\":\"Modify\",\"ElyID\":1}" },
            { "/SysSet/PrintLog.gspx", "{\"BillTypeID\":\"201\",\"BillNo\":7}" },
            { "/SysSet/RoleChoice.gspx", "{\"RoleID\":2,\"RoleName\":\"库管\"}" },
            { "/SysSet/RoleEdit.gspx", "{\"type\":\"Modify\",\"RoleID\":2,\"RoleName\":\"库管\",\"DESCRIBE\":\"\",\"Stt\":1}" },
            { "/SysSet/UserLimit.gspx", "{\"roleId\":2,\"roleName\":\"库管\"}" },
            { "/Master/AccountUpgrade.gspx", Account },
            { "/Master/DealerInfo.gspx", Account },
            { "/Master/DogActivate.gspx", Account },
            { "/Master/EditAccount.gspx", Account },
            { "/Master/ModifyCloudDate.gspx", Account },
            { "/Master/ModifyExWarnDate.gspx", Account },
            { "/Master/ModifyProduct.gspx", Account },
            { "/Master/ModifyRemark.gspx", Account },
            { "/Master/ModifyWebMenu.gspx", Account },
            { "/Master/ModifyPhoneUser.gspx", "{\"PhoneUser\":3}" },
            { "/Master/SendMessage.gspx", "{\"ztcode\":\"000001\"}" },
            { "/OSMgt/OSOrderBillReportDetail.gspx", "{\"BillStartDate\":\"2024-01-01\",\"BillEndDate\":\"2024-01-31\",\"ShopID\":\"\",\"CollectType\":1,\"OrderType\":7,\"OrderSeq\":2}" },
        };

        // Classes under the folders that no one opens as a screen: the base pages of the
        // administration and the online shop pages, and the QR code picture, which answers without a view.
        private static readonly string[] NoView = { "/SysSet/MakeQRCode.gspx", "/Master/BaseMasterPage.gspx", "/OSMgt/OSMgtParent.gspx" };

        // A screen that needs what is not here: the goods matching lists the shops of the online shop
        // platform, whose stand-in refuses every call.
        private static readonly string[] NeedOutside = { "/OSMgt/PtypeRelationship.gspx" };

        [Fact]
        public void EverySettingsAndOnlineShopScreenOpens()
        {
            // Master is left out of this sweep because its screens need the administrator's
            // sign-in, which the next test does for each of them.
            Assert.Empty(Screens.NotRendering(Screens.Of("SysSet").Concat(Screens.Of("OSMgt")).Except(NoView).Except(NeedOutside), PageParams));
        }

        [Fact]
        public void EveryAdministrationScreenOpensForTheSignedInAdministrator()
        {
            // The shared site is used, so every screen starts by signing in the user again and
            // then the administrator before it is opened.
            SignedInSite site = SignedInSite.Site;
            var failures = new List<string>();
            foreach (string url in Screens.Of("Master").Except(NoView))
            {
                site.SignIn();
                SignInAdministrator(site);
                // This loop repeats Screens.NotRendering by hand only to add the administrator's
                // sign-in; a dialog without an entry in PageParams opens without any query string.
                string query = PageParams.TryGetValue(url, out string json) ? "?pageParams=" + Uri.EscapeDataString(json) : string.Empty;
                Answer answer = site.Get(url + query);
                if (answer.Status != 200 || answer.Body.Contains("class='ErrorCaption'") || !answer.Body.Contains("</html>"))
                {
                    // Unlike the shared sweep this reports the first 300 characters of the raw
                    // body, and Math.Min keeps Substring in range for a shorter body.
                    failures.Add(url + ": " + answer.Status + " " + answer.Body.Substring(0, Math.Min(300, answer.Body.Length)));
                }
            }
            Assert.Empty(failures);
        }

        [Fact]
        public void TheAdministratorsSignInOpensTheAdministrationThatOtherwiseSendsToTheLogin()
        {
            SignedInSite site = SignedInSite.SignedIn();
            // The administrator's sign-in page opens for an ordinary user, while the
            // administration itself answers 302 with a Location pointing at a login page.
            Assert.Equal(200, site.Get("/Master/AdminLogin.gspx").Status);
            Answer refused = site.Get("/Master/Manager.gspx");
            Assert.Equal(302, refused.Status);
            Assert.Contains("Login.gspx", refused.Location);
            // Drains what the two requests sent, so the password check below is the only command
            // matching it.
            site.TakeCommands();

            Answer login = site.Call("/D9/D9.Master.AdminLogin.ajax/Login", "{\"user\":{\"UserName\":\"master\",\"PassWord\":\"123456\"},\"url\":\"127.0.0.1\"}");

            Assert.Contains("\"ErrorCode\":0", login.Body);
            // The check is picked out by its password parameter; its last two values show the user
            // name and the hex hash of the password, never the typed text.
            string check = Assert.Single(site.TakeCommands(), c => c.Contains("[password]=@password"));
            // The password goes to the database as its MD5 hash only.
            Assert.EndsWith("uname=master, password=e14fcd72fc01736928c70c08a0328de5", check);
            Answer manager = site.Get("/Master/Manager.gspx");
            Assert.Equal(200, manager.Status);
            // The same site now opens Manager.gspx with 200, so the administrator's sign-in
            // persists across requests of the site.
            Assert.Contains("当前用户：超级管理员", manager.Body);
        }

        [Fact]
        public void TheMacAddressDialogChecksTheAddressIsNewAndInsertsIt()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.SysSet.MacAddrEdit.ajax/Save", "{\"obj\":{\"ID\":0,\"MacAddr\":\"00-1A-2B-3C-4D-5E\",\"Remark\":\"前台\"}}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            string[] commands = site.TakeCommands();
            // The duplicate check excludes the row's own ID, which is 0 for a new address, and it
            // and the insert both appear among the commands.
            Assert.Contains(commands, c => c.StartsWith("SELECT COUNT(1) FROM [dbo].[SS_MacAddr_Jur] WHERE [MacAddr] = @MacAddr AND ID <> @ID | MacAddr=00-1A-2B-3C-4D-5E, ID=0"));
            string insert = Assert.Single(commands, c => c.StartsWith("INSERT INTO [dbo].[SS_MacAddr_Jur]"));
            // Creator is not part of obj; the page fills it in from the signed-in user.
            Assert.Contains("Creator=1", insert);
            Assert.Contains("MacAddr=00-1A-2B-3C-4D-5E, Remark=前台", insert);
        }

        [Fact]
        public void DeletingARoleDeletesItsRightsAndTheRole()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.SysSet.RoleList.ajax/DelData", "{\"model\":{\"RoleID\":5,\"RoleName\":\"库管\"}}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            string[] commands = site.TakeCommands();
            // Contains checks each command only, not their order: the role is checked for
            // operators still holding it, its rights are deleted from both rights tables in one
            // batch, and the procedure deletes the role.
            Assert.Contains("SELECT TOP 1 1 AS Flag FROM SS_Oper_Role WHERE RoleID = @RoleID | RoleID=5", commands);
            Assert.Contains("DELETE FROM SS_Role_Jur WHERE RoleID = @RoleID DELETE FROM SS_Role_Jur_Ext WHERE RoleID = @RoleID | RoleID=5", commands);
            Assert.Contains("UP_SS_DeleteRole | RoleID=5", commands);
        }

        [Fact]
        public void TheParametersPageStoresEachSettingInItsTable()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.SysSet.JXCSet.ajax/SaveData", "{\"hashObj\":{\"CompanyName\":\"华东商贸\",\"IsNegative\":true,\"CostMethod\":\"2\",\"OldCM\":\"1\"}}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            string[] commands = site.TakeCommands();
            Assert.Contains("UPDATE SS_Company SET CfgValue = @Value WHERE CfgName = @CfgName | Value=华东商贸, CfgName=CompanyName", commands);
            // A boolean is stored as 1, and each setting goes to the table that holds it:
            // CompanyName to SS_Company, IsNegative and CostMethod to SS_SysCfg.
            Assert.Contains("UPDATE SS_SysCfg SET CfgValue = @Value WHERE CfgName = @CfgName | Value=1, CfgName=IsNegative", commands);
            Assert.Contains("UPDATE SS_SysCfg SET CfgValue = @Value WHERE CfgName = @CfgName | Value=2, CfgName=CostMethod", commands);
            // OldCM is sent with the settings but no update names it.
            Assert.DoesNotContain(commands, c => c.Contains("CfgName=OldCM"));
        }

        [Fact]
        public void StoppingAnAccountStopsItsDatabaseAndMarksItInTheAccountList()
        {
            SignedInSite site = SignedInSite.SignedIn();
            SignInAdministrator(site);

            // The account's whole list row is sent as the model, the same row the dialogs receive
            // as page params.
            Answer answer = site.Call("/D9/D9.Master.AccountList.ajax/doStopAccount", "{\"model\":" + Account + "}");

            Assert.Equal(200, answer.Status);
            // One batch stops the account's own database, named by its DbName in brackets, and
            // marks its list row deleted, matched by user code and full name.
            string stop = Assert.Single(site.TakeCommands(), c => c.Contains("set isStop=1"));
            Assert.StartsWith(" update [D9Data].dbo.D9ZTInfo set isStop=1 update D9AccountList set Deleted=1 where usercode=@usercode and fullname=@fullname", stop);
            Assert.EndsWith("usercode=000001, fullname=D9Data", stop);
        }

        [Fact]
        public void TheAdministratorsNewPasswordIsCheckedAndStoredAsItsHash()
        {
            SignedInSite site = SignedInSite.SignedIn();
            SignInAdministrator(site);

            Answer weak = site.Call("/D9/D9.Master.ChangePassWord.ajax/Save", "{\"paramsInfo\":{\"OldPwd\":\"123456\",\"Pwd\":\"abc\",\"CPwd\":\"abc\"}}");
            Assert.Contains("必须由大小写字母+数字组合而成", weak.Body);
            // A password without upper and lower case letters and digits is refused before any
            // command is sent, so nothing is recorded.
            Assert.Empty(site.TakeCommands());

            Answer answer = site.Call("/D9/D9.Master.ChangePassWord.ajax/Save", "{\"paramsInfo\":{\"OldPwd\":\"123456\",\"Pwd\":\"Abcdef123\",\"CPwd\":\"Abcdef123\"}}");

            string update = Assert.Single(site.TakeCommands(), c => c.StartsWith("Update masteruser SET  [password]=@password"));
            // The new password is stored as the lower-case hex MD5 that Md5 below computes from
            // its UTF-8 bytes.
            Assert.Contains("uname=master, password=" + Md5("Abcdef123"), update);
            // The stand-in changes no row, which the page reports as a mismatch of the old password.
            Assert.Contains("\"ErrorCode\":-1", answer.Body);
        }

        [Fact]
        public void TheShopSettingsStoreOrderSettingsByRankAndPostingSettingsInTheShopsRow()
        {
            SignedInSite site = SignedInSite.SignedIn();

            Answer answer = site.Call("/D9/D9.OSMgt.OSSet.ajax/SaveCfg", "{\"data\":{\"EShopID\":3,\"BuyerMsg\":true,\"SaleBTypeID\":12}}");

            Assert.Contains("\"IsSuccess\":true", answer.Body);
            string[] commands = site.TakeCommands();
            // BuyerMsg true is stored as Value 1 under ConfigID 2 of the other settings table.
            Assert.Contains("UPDATE OS_OtherConfig SET ConfigValue = @Value WHERE ConfigID = @ConfigID | Value=1, ConfigID=2", commands);
            // The posting setting is kept in the shop's own row: an update by EShopID, with an
            // insert of that row when the update changed none.
            Assert.Contains("UPDATE OS_PostConfig SET SaleBTypeID = @Value WHERE EShopID = @EShopID IF @@ROWCOUNT = 0 INSERT INTO OS_PostConfig(EShopID, SaleBTypeID) VALUES(@EShopID, @Value) | Value=12, EShopID=3", commands);
        }

        // As the administrator's sign-in page does it: AdminLogin's Login with the user name and
        // password (the rows of MasterUser are test rows); no verification code image was asked for.
        private static void SignInAdministrator(SignedInSite site)
        {
            // The same login as the sign-in test; its commands are drained so the caller's
            // assertions see only their own call.
            Answer login = site.Call("/D9/D9.Master.AdminLogin.ajax/Login", "{\"user\":{\"UserName\":\"master\",\"PassWord\":\"123456\"},\"url\":\"127.0.0.1\"}");
            Assert.Contains("\"ErrorCode\":0", login.Body);
            site.TakeCommands();
        }

        private static string Md5(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                // Each hash byte becomes two lower-case hex digits, the form the recorded commands
                // show.
                return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }
    }
}
