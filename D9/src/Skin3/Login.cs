/*
 * Handles the login page and its web methods. Initialize first checks whether to redirect
 * elsewhere: to the master server on a non-master node, to the mobile login for non-PC browsers,
 * or to the no-account page when the installation marker file is missing. Otherwise it fills the
 * page context with display settings and with whether a verification code is shown. UserLogin
 * checks that code, loads the account, checks the licence and cloud expiry dates, and then either
 * returns a redirect URL to another server or performs the login through LoginHelper. The other
 * methods cover an alternate admin login, account creation, dealer registration, and listing
 * online users from application state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Master;
using D9.Model;
using Galbenia.Web.Ajax;
using D9.Common;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using Dapper;
using System.Data;
using Galbenia.Task;
using System.Configuration;
using GarveVio;
using StructureMap;
using Galbenia.Web;
using Galbenia.Web.Script.UI;
using D9.Model.CustomException;
using System.Web.Security;
using System.Management;
using System.Web.Script.Serialization;
using Galbenia;


namespace D9.Skin3
{
    [NoNeedLogin]
    public class Login : Page
    {
        /// <summary>
        /// While this is false, Initialize sends non-PC browsers to the mobile login page. It is
        /// protected, so a derived page can set it to true to skip that redirect.
        /// </summary>
        protected bool isMLogin = false;

        public override void Initialize()
        {
            base.Initialize();
            // Both settings must exist, because ToString on a missing key throws. A node that is
            // in multi-server mode but is not the master always sends users to the master's login
            // page.
            if (ConfigurationManager.AppSettings["IsMultiServer"].ToString() == "1" && ConfigurationManager.AppSettings["IsMasterServer"].ToString() == "0")
            {
                // MasterServerURL is joined directly to "Skin3/Login.gspx", so it needs a trailing
                // slash.
                Redirect(ConfigurationManager.AppSettings["MasterServerURL"].ToString() + "Skin3/Login.gspx");
                return;
            }
            if (!isMLogin && !Context.Browser.IsPC)
            {
                this.Redirect("~/MLogin.gspx");
                return;
            }

            // The installation counts as done only when Script\acs.dat exists under the
            // application base directory. End stops the rest of the response after the redirect.
            if (!GetIsInstall())
            {
                this.Redirect("~/install/NoAccount.gspx");
                this.End();
                return;
            }

            // SoftTypes.All counts as a single-account install. IsCloud is set to the opposite of
            // that.
            bool isSingleAccount = LoadDataAccess.SoftType == LoadDataAccess.SoftTypes.All;

            Context["IsCloud"] = !isSingleAccount;

            string ztName = string.Empty;
            bool showverificationcode = true;
            var ztCode = string.Empty;

            // A single-account install reads the account name and code from the default
            // connection. The verification code is hidden only when an account is found and its
            // showVerificationCode is 0.
            if (isSingleAccount)
            {
                string connection = LoadDataAccess.GetConnection(string.Empty);
                var refObj = LoginHelper.GetD9ZtInfo(connection);
                if (!string.IsNullOrWhiteSpace(refObj.ZTName))
                {
                    ztName = refObj.ZTName;
                }
                if (!string.IsNullOrWhiteSpace(refObj.ZTCode))
                {
                    ztCode = refObj.ZTCode;
                }

                D9AccountModel account = LoginHelper.showVerificationCode(connection, ztName);
                if (account != null)
                {
                    if (account.showVerificationCode == 0)
                    {
                        showverificationcode = false;
                    }
                }
            }
            else
            {
                // Otherwise the code is shown unless the IsShowVerificationCode setting is present
                // and equals 0. A value that is not numeric throws in Convert.ToInt32.
                showverificationcode = ConfigurationManager.AppSettings["IsShowVerificationCode"] == null
                    || Convert.ToInt32(ConfigurationManager.AppSettings["IsShowVerificationCode"].ToString()) != 0;
            }
            Context["SystemName"] = ConfigurationManager.AppSettings["SystemName"].ToString();
            Context["ztName"] = ztName;
            Context["ztCode"] = ztCode;
            Context["showverificationcode"] = showverificationcode;
            var cssurl = new ScriptContext().PageInfo.GetAssemblyScriptResourceUrl("D9.Skin", "skin3/ui.css");
            Context["cssurl"] = cssurl;

            // 1024 is passed to GetClientHeight for the DefaultHeight value.
            Context["DefaultHeight"] = Context.GetClientHeight(1024);
            Context["isFirst"] = IsFirstLogin();

            Context["ImgUrl"] = "SysSet/MakeQRCode.gspx?data=http://localhost/D9Trunk/MainFrame.gspx";
            var rul = this.Request.Url.ToString();
            // The logo URL is built by replacing the page name in the current request URL. For
            // example, ".../Skin3/Login.gspx" becomes ".../Skin3/images/leftLogo.png".
            Context["ImagePath"] = rul.Replace("Login.gspx", "images/leftLogo.png");
            // A missing setting counts as "1", so the system name is shown by default.
            Context["IsShowSystemName"] = int.Parse(System.Configuration.ConfigurationManager.AppSettings["IsShowSystemName"] == null ? "1" : System.Configuration.ConfigurationManager.AppSettings["IsShowSystemName"]) == 1;
            Context["CopyrightInfo"] = System.Configuration.ConfigurationManager.AppSettings["CopyrightInfo"];
            Context["IsShowUserAgreement"] = Galbenia.Configuration.AppSettings.GetInt("IsShowUserAgreement", 0) == 1;
            Context["SystemTitle"] = System.Configuration.ConfigurationManager.AppSettings["SystemTitle"].ToString();
        }

        /// <summary>
        /// Returns true when no admin record exists or its password is empty.
        /// </summary>
        private bool IsFirstLogin()
        {
            var adminbll = new D9.BLL.Master.AdminLoginBLL();
            var account = adminbll.GetAdmin();
            if (account == null || string.IsNullOrEmpty(account.PassWord))
            {
                return true;
            }
            return false;
        }

        private bool GetIsInstall()
        {
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Script\\acs.dat");
            return File.Exists(filePath);
        }

        /// <summary>
        /// Applies the same rule as Initialize, but works it out again on every call. The login web
        /// methods use it to decide from server settings whether a code is required.
        /// </summary>
        private bool IsShowVerificationCode()
        {
            if (LoadDataAccess.SoftType == LoadDataAccess.SoftTypes.All)
            {
                string connection = LoadDataAccess.GetConnection(string.Empty);
                var refObj = LoginHelper.GetD9ZtInfo(connection);
                string ztName = string.IsNullOrWhiteSpace(refObj.ZTName) ? string.Empty : refObj.ZTName;
                D9AccountModel account = LoginHelper.showVerificationCode(connection, ztName);
                return account == null || account.showVerificationCode != 0;
            }
            return ConfigurationManager.AppSettings["IsShowVerificationCode"] == null
                || Convert.ToInt32(ConfigurationManager.AppSettings["IsShowVerificationCode"].ToString()) != 0;
        }

        /// <summary >
        /// 服务器端登录
        /// </summary >
        [WebMethod]
        public IResultInfo UserLogin(LoginUser user)
        {
            // The request's domain is read here, before the TryResult action, and passed to
            // LoginHelper.
            string localDomain = MyHttpUtils.GetDomonUrl(HttpContext.Current);

            return TryResult.Action(() =>
            {
                IResultInfo resultInfo = ObjectFactory.GetInstance<IResultInfo>();
                if (user == null)
                {
                    throw new TipInfoException("无法获取登录相关信息!");
                }
                //服务器端登录验证码
                if (user.ShowVerificationCode || IsShowVerificationCode())
                {
                    if (string.IsNullOrWhiteSpace(user.verificationCode))
                    {
                        throw new TipInfoException("请输入验证码！");
                    }
                    // A null LastValue means no code is held, which is reported as expired. The
                    // comparison after it uses string.Equals, which is case-sensitive.
                    if (VerificationCode.LastValue == null)
                    {
                        throw new TipInfoException("验证码已过期！");
                    }
                    if (!VerificationCode.LastValue.Equals(user.verificationCode))
                    {
                        throw new TipInfoException("验证码不正确，请重新输入！");
                    }
                }
                //！用户名不存在(账套不存在)
                LoginHelper loginHelper = new LoginHelper(user, localDomain);
                // IsMultiServer must be present and numeric. The value 1 turns on the server
                // lookup and the possible redirect further down.
                int isMultiServer = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString());
                D9AccountModel account = loginHelper.GetAccountInfo();
                if (account == null)
                {
                    throw new TipInfoException("账套信息不存在！");
                }
                Model.D9Master.ServerInfoModel server = new Model.D9Master.ServerInfoModel();
                // The server record is looked up only in multi-server mode. Otherwise it stays an
                // empty model, which is only read below under the same isMultiServer == 1 test.
                if (isMultiServer == 1)
                {
                    server = loginHelper.GetServerInfo(account.ServerID);
                    if (server == null)
                    {
                        throw new TipInfoException("账套关联的服务器不存在！");
                    }
                }
                IResultInfo info;

                // The licence expiry warning applies only when the account has a DogNumber and
                // showVerificationCode is 1.
                if (!string.IsNullOrEmpty(account.DogNumber) && account.showVerificationCode == 1)
                {
                    string enFinDate = AppUtils.posOmDecrypt(account.EnFinDate, account.DogNumber);
                    // If either the decrypted date or ExpiringDate is "2999-12-01", the check
                    // below is skipped. Otherwise the days are counted from ExpiringDate.
                    enFinDate = enFinDate == "2999-12-01" || account.ExpiringDate == "2999-12-01" || account.ExpiringDate == "2999-12-01 00:00:00" ? "2999-12-01" : account.ExpiringDate;
                    if (!string.IsNullOrEmpty(enFinDate) && enFinDate != "2999-12-01")
                    {
                        // For example, an expiry 10 days away with ExWarnDate 30 gives days = 10
                        // and a warning message. Expired licences (days <= 0) also only set a
                        // message, and the login still goes ahead.
                        int days = (DateTime.Parse(enFinDate) - DateTime.Today).Days;
                        if (days > 0 && days < account.ExWarnDate)
                        {
                            resultInfo.Code = 0;
                            resultInfo.Msg = string.Format("您使用的软件将在【{0}】天后到期，为了保证正常使用，请及时联系服务商续费！", days);
                        }
                        if (days <= 0)
                        {
                            resultInfo.Code = 0;
                            resultInfo.Msg = "您使用的软件已到期，请及时联系服务商续费！";
                        }
                    }
                }



                // A cloud expiry date within the warning window sets a message, but only when
                // showVerificationCode is 1. A date that is today or already past throws and stops
                // the login, whatever that flag is. An unparsable date makes DateTime.Parse throw.
                if (!string.IsNullOrEmpty(account.CloudExpiringDate))
                {
                    int days = (DateTime.Parse(account.CloudExpiringDate) - DateTime.Today).Days;
                    if (days > 0 && days < account.CloudExWarnDate && account.showVerificationCode == 1)
                    {
                        resultInfo.Code = 0;
                        resultInfo.Msg = string.Format("您使用的软件云服务器将在【{0}】天后到期，为了保证正常使用，请及时联系服务商续费！", days);
                    }

                    if (days <= 0)
                    {
                        throw new TipInfoException("您使用的软件云服务器已到期，请及时联系服务商续费！");
                    }
                }
                // CloudFeeDate is checked the same way and also uses CloudExWarnDate. A warning
                // set here replaces any earlier message.
                if (!string.IsNullOrEmpty(account.CloudFeeDate))
                {
                    int days = (DateTime.Parse(account.CloudFeeDate) - DateTime.Today).Days;
                    if (days > 0 && days < account.CloudExWarnDate && account.showVerificationCode == 1)
                    {
                        resultInfo.Code = 0;
                        resultInfo.Msg = string.Format("您使用的软件云服务器将在【{0}】天后到期，为了保证正常使用，请及时联系服务商续费！", days);
                    }

                    if (days <= 0)
                    {
                        throw new TipInfoException("您使用的软件云服务器已到期，请及时联系服务商续费！");
                    }
                }
                if (isMultiServer == 1 && server.IsMasterServer == 0)
                {
                    string json = JsonConvert.SerializeObject(user);
                    string data = Utils.EncodeBase64(Encoding.UTF8, json);
                    if (!server.ServerPath.ToLower().Contains("http://") && !server.ServerPath.ToLower().Contains("https://"))
                    {
                        server.ServerPath = "http://" + server.ServerPath;
                    }
                    resultInfo.Code = 9;
                    resultInfo.Data = server.ServerPath + "/LoginPages/MultiServerLogin.gspx?userdata=" + data;
                    return resultInfo;
                }
                info = loginHelper.Login();
                // An expiry warning gathered above is passed on only if Login itself returned no
                // message.
                info.Msg = string.IsNullOrEmpty(info.Msg) ? (string.IsNullOrEmpty(resultInfo.Msg) ? "" : resultInfo.Msg) : info.Msg;
                return info;
            });
        }

        /// <summary >
        /// 用友云平台登录
        /// </summary >
        [WebMethod]
        public Interface.Model.IResultData YWPTLogin(Model.D9Master.AdminLoginModel user, string url)
        {
            Interface.Model.IResultData result = ObjectFactory.GetInstance<Interface.Model.IResultData>();
            // Uses the same code rule as UserLogin. A missing or expired code throws, while a
            // wrong code returns ErrorCode -1 with a message instead of throwing.
            if (user.ShowVerificationCode || IsShowVerificationCode())
            {
                if (string.IsNullOrWhiteSpace(user.VerificationCode))
                {
                    throw new TipInfoException("请输入验证码！");
                }

                if (VerificationCode.LastValue == null)
                {
                    throw new TipInfoException("验证码已过期！");
                }
                if (VerificationCode.LastValue != user.VerificationCode)
                {
                    result.ErrorCode = -1;
                    result.Msg = "验证码输入错误";
                    return result;
                }
            }
            var adminbll = new D9.BLL.Master.AdminLoginBLL();
            return adminbll.AdminLogin(user);
        }
        #region 推广下单所需接口
        /// <summary>
        /// 推广人注册用户
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [WebMethod]
        public Interface.Model.IResultData doCreateAccount(D9AccountModel model)
        {
            Interface.Model.ResultData resultdata = new Interface.Model.ResultData();
            D9.Master.AddAccount add = new D9.Master.AddAccount();
            // Account creation is passed in full to AddAccount.doCreateAccount.
            return add.doCreateAccount(model);
        }
        #endregion
        #region 修改密码
        /// <summary>
        /// 登录同时修改密码
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        [WebMethod]
        public Interface.Model.IResultData UserLoginModifyPwd(LoginUser user)
        {
            return null;
        }
        #endregion

        /// <summary>
        /// 渠道商、销售员注册
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        [WebMethod]
        public IResultInfo doDealerRegister(DealerRegister user)
        {
            // LoginHelper is built with an empty LoginUser and an empty domain, and the
            // registration itself is done by its doDealerRegister.
            return new LoginHelper(new LoginUser(), "").doDealerRegister(user);
        }

        //根据当前登陆账户得到当前在线账户信息
        [WebMethod]
        public DataTable OnlineUserDataSource(string ztname)
        {
            // The returned table has three text columns: ztname, username and lasttime.
            DataTable datatable = new DataTable();
            datatable.Columns.Add("ztname");
            datatable.Columns.Add("username");
            datatable.Columns.Add("lasttime");
            IHashObject MyApp;

            // Application["Users"] maps session ids to JSON strings. When it is absent, an empty
            // map is used and the result is an empty table.
            if (HttpContext.Current.Application["Users"] != null)
            {
                MyApp = (IHashObject)(HttpContext.Current.Application["Users"]);
            }
            else
            {
                MyApp = new HashObject();
            }
            var key = HttpContext.Current.Session.SessionID.ToString();
            // Entries are listed only when the caller's own session id is not in the map. A
            // session that is itself registered gets an empty table.
            if (!MyApp.Keys.Contains(key))
            {
                System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();

                List<string> ss = MyApp.Keys.ToList();
                for (var i = 0; i < ss.Count; i++)
                {
                    var str = MyApp[ss[i]].ToString();

                    // Each value is parsed with JavaScriptSerializer. Only entries whose ztcode
                    // equals the ztname argument are added, and that ztcode fills the ztname
                    // column.
                    IHashObject ret = serializer.Deserialize<HashObject>(str);
                    if (ret != null && ztname == ret["ztcode"].ToString())
                    {
                        DataRow dr = datatable.NewRow(); ;
                        dr["ztname"] = ret["ztcode"].ToString();
                        dr["username"] = ret["username"].ToString();
                        dr["lasttime"] = ret["timeflag"].ToString();
                        datatable.Rows.Add(dr);
                    }
                }
            }
            return datatable;
        }
    }
}
