/*
 * Backs the administrator sign-in page, which is marked NoNeedLogin so the base-page session check
 * skips it. It tells the page whether a super administrator still has to be set up. Login checks
 * the captcha before handing the credentials to AdminLoginBLL.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using D9.BLL.Master;
using D9.Interface.Model;
using D9.SQLMapper;
using D9.Common;
using D9.Model.D9Master;
using System.IO;
using D9.BLL.Login;
using Galbenia.Web.Ajax;
using StructureMap;

namespace D9.Master
{
    [NoNeedLogin]
    public class AdminLogin : BaseMasterPage
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["isFirst"] = IsFirstLogin();
        }

        private bool IsFirstLogin()
        {
            AdminLoginModel admin = new AdminLoginBLL().GetAdmin();     //超级管理员账号
            // No stored administrator, or one with an empty password, counts as first use.
            if (admin == null || string.IsNullOrEmpty(admin.PassWord))
            {
                return true;
            }
            return false;
        }

        public bool GetIsInstall()
        {
            string jarPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Script\acs.dat");
            return File.Exists(jarPath);
        }

        [WebMethod]
        public IResultData Login(AdminLoginModel user, string url)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            // Compares the whole string, case-sensitively, with the last issued code; on a
            // mismatch the credentials are never checked.
            if (VerificationCode.LastValue != user.VerificationCode)
            {
                result.ErrorCode = -1;
                result.Msg = "验证码输入错误";
                return result;
            }
            return new AdminLoginBLL().AdminLogin(user);
        }
    }
}
