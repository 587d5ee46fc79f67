/*
 * Two login-required pages live here. Main fills the page Context with values from the session,
 * config rows, registration data and app settings to render the main shell. It also exposes web
 * methods the client calls for permissions, skins, logout, online-user tracking and login URLs.
 * Online users sit in Application["Users"], a HashObject keyed by session ID whose values are JSON
 * strings; LoginOut and UpdateAppCache edit it only while holding Application.Lock.
 * GetUserInfoRefreshTime sets both the client timer and the staleness cutoff. MainFrame reads the
 * start-page config row (id 103), which setStartPage writes, to pick the Main.gspx path.
 */
namespace D9.Skin3
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Security;
	using System.Web;
	using System.Web.Script.Serialization;


	using Galbenia.Web.Script;
	using Galbenia.Web.Script.Actions;
	using Galbenia.Web.Ajax;
	using D9;
	using D9.BLL;
	using D9.BLL.Bill;
	using D9.BLL.Login;
	using D9.BLL.Menu;
	using D9.BLL.SysSet;
	using D9.Common;
	using D9.Model;
	using D9.Model.D9Master;
	using MyGJP.SDK.InterfaceHandle;
	using GarveVio;

	[NeedLogin]
	public class Main : Page 
	{
		/// <summary>
		/// Sets Context keys read by the page template and AddClientContext values passed to client
		/// script, falling back to fixed defaults when config rows, registration info or session
		/// product info are absent.
		/// </summary>
		public override void Initialize()
		{
			SkinManager.GetSkins();
			base.Initialize();
			CommonMain.RefreshMainInitialize();
			Context["menus"] = AddMenuIcon(Menus.GetMenuData());
			Context["userName"] = SessionManager.UserName;
			Context["ZTName"] = SessionManager.ZTName;
			Context["ZTCode"] = SessionManager.ZTCode;
            var result = GetZTInfo.ZtInfo();
            var ztusercount = result.UserCount.ToString();
            var exprtime = result.Exprtime;
            Context["ztusercount"] = ztusercount;
			Context["tryMessage"] = "";
            Context["UserID"] = SessionManager.UserID;

            var startPage = getStartPage();
            if (startPage.Count > 0)
            {
                int value = int.Parse(startPage["CfgValue"].ToString());
            }

            var scriptContext = new ScriptContext();
            var cssurl = scriptContext.PageInfo.GetAssemblyScriptResourceUrl("D9.Skin", "skin3/ui.css");
		    Context["cssurl"] = cssurl;

            
			Context["ModifyFirstPwd"] = false;
            Context["SoltaVel"] = HttpRuntime.AppDomainAppVirtualPath.Substring(1);
			// The user ID and database name are exposed only as MD5 hashes of their trimmed text.
			Context["md5UserID"] = StringHelper.MD5Encoding((SessionManager.UserID.ToString() ?? "").ToString().Trim());
			Context["DbName"] = StringHelper.MD5Encoding((SessionManager.DBName.ToString() ?? "").ToString().Trim());
			Context["Key"] = StringHelper.MD5Encoding("YOUR-ENCRYPTION-KEY");
            // Builds a brace-delimited string with unquoted keys and values, e.g. user 5 on
            // database abc gives "{UserID:5,DbName:abc}", which posOmEncrypt then encrypts.
            string encryptd9valuestr = "{UserID:" + SessionManager.UserID.ToString() + ",DbName:" + SessionManager.DBName.ToString() + "}";
            Context["d9phoneValue"] = AppUtils.posOmEncrypt(encryptd9valuestr, "YOUR-ENCRYPTION-KEY");

            LoginUser loginuser = SessionManager.GetLoginUser();
            
            Context["IsShowTel"] = Context.Browser.IsPC;
            var startpage = MyManagerPage.getStartPage();
            // The default hotline text is used when there is no start-page row or when
            // DealerPhoneNum is an empty string.
            Context["buytel"] = (startpage == null || startpage.Count == 0 || (startpage["DealerPhoneNum"].ToString() == "")) ? "购买热线：400-000-0000" : startpage["DealerPhoneNum"];

			AgentSet();

            var aboutsoft = new AboutSoftBLL();

		    // With no IsShowUserNum row the flag defaults to true; otherwise it is true only when
		    // CfgValue parses to 1, and a non-numeric value makes int.Parse throw.
		    DataRow[] rows = aboutsoft.getOtherCfg(SessionManager.ConnectionString).Select("CfgName='IsShowUserNum'");
            if (rows.Length > 0)
            {
                Context["IsShowUserNum"] = int.Parse(rows[0]["CfgValue"].ToString()) == 1;
            }
            else
            {
                Context["IsShowUserNum"] = true;
            }

		    // Strips the page name so the current app root is kept, e.g. ".../app/Main.gspx"
		    // becomes ".../app/"; a non-master node in multi-server mode uses MasterServerURL
		    // instead.
		    var agentHomepage = Request.Url.AbsoluteUri.Replace("Main.gspx", "");
            if (System.Configuration.ConfigurationManager.AppSettings["IsMultiServer"].ToString() == "1" && System.Configuration.ConfigurationManager.AppSettings["IsMasterServer"].ToString() == "0")
            {
                agentHomepage = System.Configuration.ConfigurationManager.AppSettings["MasterServerURL"].ToString();
            }

            Context["MasterServerURL"] = agentHomepage;

            var ztItem = LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString);
            Context["IsBaseVersion"] = int.Parse(ztItem.VersionCategory) > 0;

            // timerOut is in milliseconds, the same value UpdateAppCache uses for its cutoff.
            AddClientContext("timerOut", GetUserInfoRefreshTime());    
            AddClientContext("AllowConcurrent", SessionManager.AllowConcurrent);
            AddClientContext("OnlineUserCheck", SessionManager.OnlineUserCheck);
            AddClientContext("Version", D9Version.InternalVersion);
		    Context["PrintMode"] = getPrintMode();

		    Context["ShowRegisterName"] = ConfigData.GeteValue<bool>(ConfigKey.PANY_SHOW_REGISTERNAME);
            Context["ShowExpiringDate"] = ConfigData.GeteValue<bool>(ConfigKey.PANY_SHOW_EXPIRINGDATE);
            Context["ShowCurrZTName"] = ConfigData.GeteValue<bool>(ConfigKey.PANY_SHOW_CURRZTNAME);
            Context["ShowCloudExpiringDate"] = ConfigData.GeteValue<bool>(ConfigKey.PANY_SHOW_CLOUDDATE);
            var registerInfo = aboutsoft.getregistresult(SessionManager.ZTName, SessionManager.DBName, LoadDataAccess.GetConnection("d9master"));
            Context["RegisterName"] = registerInfo == null ? "" : registerInfo.RegisterName;
            // Missing or empty expiry falls back to 2999-12-31; other values are parsed with
            // DateTime.Parse under the current culture and reformatted as yyyy-MM-dd.
            Context["ExpiringDate"] = registerInfo == null || string.IsNullOrEmpty(registerInfo.ExpiringDate) ? "2999-12-31" : DateTime.Parse(registerInfo.ExpiringDate).ToString("yyyy-MM-dd");
            Context["CloudExpiringDate"] = registerInfo == null || string.IsNullOrEmpty(registerInfo.CloudExpiringDate) ? "" : DateTime.Parse(registerInfo.CloudExpiringDate).ToString("yyyy-MM-dd");
            var info = SessionManager.GetSession<AcProductInfoModel>("AcProductInfo");
            // The timestamp in the query string changes on every request, so the browser fetches
            // the uploaded logo again instead of reusing a cached copy.
            Context["LogoImg"] = info == null || info.LogoImg == null ? "images/leftLogo.png" : "~/Attachment/UpDateImage.gspx?type=L&temp=" + DateTime.Now.ToString();
            if (info == null || string.IsNullOrEmpty(info.LogoText))
            {
                Context["LogoText"] = "ellerel D9";
                Context["LogoVisible"] = false; 
            }
            else
            {
                Context["LogoText"] = info.LogoText;
                Context["LogoVisible"] = true; 
            }

            // Uses the product's SystemTitle when set, else the SystemTitle app setting.
            Context["productName"] = info == null || string.IsNullOrEmpty(info.SystemTitle) ? System.Configuration.ConfigurationManager.AppSettings["SystemTitle"].ToString() : info.SystemTitle;
		}

		[WebMethod]
		public bool GetBillLimit(int menuID)
		{
			// User ID 1 skips the permission lookup and is always allowed.
			if (SessionManager.GetLoginUser().UserId == 1)
			{
				return true;
			}
			// Grants access when any limit key returned for this menu reads "10" from index 5 on,
			// e.g. key "abcde10" gives "10" and returns true.
			return OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, new[] { menuID }).Keys.ToArray<string>().Any((item) => item.Substring(5) == "10");
		}

		/// <summary>
		/// Writes fixed branding defaults: no phone, no QQ link, online service hidden, and isEnt
		/// false.
		/// </summary>
		private void AgentSet()
		{
            var tel = "";
            var css = "images/Logonobg.png";
            var visble = false;
            var qqurl = "";
            var isEnt = false;

            Context["logocss"] = css;
            Context["isServiceOnline"] = visble;
            Context["QQUrl"] = qqurl;
            Context["tel"] = tel;
            Context["isEnt"] = isEnt;
        }

        private IHashObject getServiceInfo()
        {
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                string sql = "SELECT IsServiceOnline,QQType,QQ,ServiceTel FROM dbo.D9AgentCustomInfo ";
                return db.SelectFirstRow(sql);
            }
        }


        /// <summary>
        /// Reads the start-page setting (row id 103); callers check Count before reading CfgValue.
        /// </summary>
        private IHashObject getStartPage()
        {
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                string sql = "select top 1 CfgValue from ss_othercfg where id = 103 ";
                return db.SelectFirstRow(sql);
            }
        }

        /// <summary>
        /// Returns "0" when the print-mode row (id 111) is missing.
        /// </summary>
        private string getPrintMode()
        {
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                string sql = "select top 1 CfgValue from ss_othercfg where id = 111 ";
                var result = db.SelectFirstRow(sql);
                return result != null && result.Count > 0 ? result["CfgValue"].ToString() : "0";
            }
        }

        [WebMethod]
        public bool setStartPage(int value)
        {
            bool result = false;
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                // The integer is formatted straight into the SQL, and only the existing row 103 is
                // updated.
                string sql = string.Format(" update ss_othercfg set CfgValue={0} where id = 103 ", value);
                // Returns true only when at least one row changed, so a missing row 103 gives
                // false.
                if (db.ExecuteNonQuerySQL(sql) > 0)
                {
                    result = true;
                }
            }
            return result;
        }

		[WebMethod]
		public void ChangeSkin(string skinName)
		{
			// The chosen skin name is kept per session under UserSkinKey.
			Session[SessionManager.UserSkinKey] = skinName;
		}

		[WebMethod]
		public void ChangeColor()
		{
			// Finds the skin folder by removing the handler's path segment from the physical path,
			// then opens userdefault\skin.css in Append mode, which creates the file if it is
			// missing. Each call appends another copy of the rule.
			StreamWriter sw = new StreamWriter(new FileStream(Request.PhysicalPath.Replace("D9\\D9\\D9.Main.ajax", "") + "\\D9.Skin\\userdefault\\skin.css", FileMode.Append, FileAccess.Write));
			sw.Write("\n .Button {color:#ff6a00!important} \n");
			sw.Flush();
			sw.Close();
			// Switches the session to the D9_UserSet skin so the appended rule takes effect.
			Session[SessionManager.UserSkinKey] = "D9_UserSet";
		}

		[WebMethod]
		public void LoginOut()
		{

			Session.Clear();
            Session.Abandon();

            // The session ID can still be read after Abandon and is used as the key of this user's
            // online entry.
            var sessionid = HttpContext.Current.Session.SessionID.ToString();

            // The lock keeps the read-modify-write of the shared Users table from running
            // alongside UpdateAppCache; finally makes sure it is released.
            HttpContext.Current.Application.Lock();
            try
            {
                IHashObject users = (IHashObject)HttpContext.Current.Application["Users"] ?? new HashObject();
                users.Remove(sessionid);
                HttpContext.Current.Application["Users"] = users;
            }
            finally
            {
                HttpContext.Current.Application.UnLock();
            }
		}

        

		/// <summary>
		/// Looks up the resource assembly only when there are top-level nodes, and returns the same
		/// menu instance.
		/// </summary>
		private static RootMenuNode AddMenuIcon(RootMenuNode menu)
		{
			Assembly assembly = null;
			if (menu.ChildNodes.Count > 0)
			{
				assembly = SkinManager.GetRescourceAssembly("D9");
			}
			if (assembly != null)
			{
			    foreach (MenuNode node in menu.ChildNodes)
			    {
			        // Reads node.Param properties by position through reflection: index 3 is a
			        // flag and index 2 an icon number, e.g. 7 gives images/MenuIcon_7.gif.
			        PropertyInfo[] properties = node.Param.GetType().GetProperties();
			        object flagValue = properties[3].GetValue(node.Param, null);
			        if ((flagValue != null) && (Convert.ToInt32(flagValue) == 1))
			        {

			            object iconNumber = properties[2].GetValue(node.Param, null);
			            string s = "images/MenuIcon_" + Convert.ToInt32(iconNumber) + ".gif";
			        }
			    }
			}
			return menu;
		}

        [WebMethod]
        public IHashObject GetWarningInfo()
        {
            return new WarningInfoBLL(SessionManager.ConnectionString).GetWarningInfo();
        }

        [WebMethod]
        public int GetUserInfoRefreshTime()
        {
            // Defaults to 600 seconds, and zero or negative settings are reset to 600; the result
            // is in milliseconds, e.g. 600 becomes 600000.
            int seconds = Galbenia.Configuration.AppSettings.GetInt("UserInfoRefreshTime", 600);
            if (seconds <= 0) 
                seconds = 600;

            return seconds * 1000;
        }


        [WebMethod]
        public IHashObject UpdateAppCache()
        {
            IHashObject result = new HashObject();

            string sessionID = Session.SessionID;
            HttpContext.Current.Application.Lock();
            try
            {
            IHashObject users = (IHashObject)HttpContext.Current.Application["Users"] ?? new HashObject();
            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            
            // Refreshes only an entry already present for this session; user IDs are prefixed with
            // the ZT code, and timeflag records the current time as text.
            if (users.ContainsKey(sessionID))
            {
                IHashObject user = new HashObject();
                user[sessionID] = sessionID;
                user["userid"] = SessionManager.ZTCode + SessionManager.UserID;
                user["ztcode"] = SessionManager.ZTCode;
                user["username"] = SessionManager.UserName.ToString();
                user["timeflag"] = DateTime.Now.ToString();
                users[sessionID] = serializer.Serialize(user);
            }

            int refreshSeconds = GetUserInfoRefreshTime();
            // Keys are copied to a list first so that entries can be removed while looping.
            List<string> keys = users.Keys.ToList();            
            for (int i = 0; i < keys.Count; i++)
            {
                string userString = users[keys[i]].ToString();
                var user = serializer.Deserialize<HashObject>(userString);
                // Drops entries older than the refresh interval minus 100 ms, e.g. with 600000 ms
                // anything stamped more than 599.9 seconds ago is removed.
                if (DateTime.Parse(user["timeflag"].ToString()) < DateTime.Now.AddMilliseconds(0 - refreshSeconds + 100))
                    users.Remove(keys[i]);
            }

            HttpContext.Current.Application["Users"] = users;
            }
            finally
            {
                HttpContext.Current.Application.UnLock();
            }
            // The returned object is always empty; the call's effect is the cache update.
            return result;
        }

        [WebMethod]
        public string GetLoginUrl()
        {
            HashObject loginModel = new HashObject();
            loginModel["userid"] =SessionManager.GetLoginUser().UserId;
            // adminid is always 1, and loginfactor is the current OS_Company value.
            loginModel["adminid"] = 1;
            loginModel["username"] = SessionManager.GetLoginUser().UserName;
            loginModel["loginfactor"] = GetLoginFactor();
            return OtherHandle.GetLoginUrl(loginModel);
        }

        /// <summary>
        /// Reads LoginFactor from the first OS_Company row and gives 0 when there are no rows.
        /// </summary>
        private int GetLoginFactor()
        {
            DataTable data = new DataTable();
            using (var task = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                data = task.ExecuteSQL(@"SELECT LoginFactor FROM OS_Company");
            }
            int loginfactor = 0;
            if (data != null && data.Rows.Count > 0)
            { 
                loginfactor = Convert.ToInt32(data.Rows[0][0].ToString());
            }
            return loginfactor;
        }

        [WebMethod]
        public void IncLoginFactor()
        {
            UpdateIncLoginFactor();
        }

        public void UpdateIncLoginFactor()
        {
            // Reads the current factor and writes that value plus one, e.g. 4 becomes 5. The
            // UPDATE has no WHERE clause, so every OS_Company row gets the new value.
            int login_factor = GetLoginFactor() + 1;
            string sql = string.Format("UPDATE OS_Company SET LoginFactor = {0}", login_factor);
            using (var task = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                task.ExecuteNonQuerySQL(sql);
            }
        }

    }

    [NeedLogin]
    public class MainFrame : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            var startpage = getStartPage();
            // A missing row counts as 0.
            int value = startpage.Count > 0 ? int.Parse(startpage["CfgValue"].ToString()) : 0;
            // Start-page values 0 and 1 load "../Main.gspx"; any other value loads "Main.gspx".
            Context["MainPage"] = value == 0 || value == 1 ? "../Main.gspx" : "Main.gspx";
        }

        /// <summary>
        /// Runs the same query on row 103 as Main.getStartPage.
        /// </summary>
        private IHashObject getStartPage()
        {
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                string sql = "select top 1 CfgValue from ss_othercfg where id = 103 ";
                return db.SelectFirstRow(sql);
            }
        }
        
    }
}
