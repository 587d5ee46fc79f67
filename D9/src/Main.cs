/*
 * Serves the main page shown after login and the web methods it calls. Initialize fills Context
 * with the values the page template reads: menus, user and account info, the start-page choice,
 * the stylesheet URL, hashed and encrypted identifiers, the dealer phone, the master-server URL
 * and the print mode. It also pushes refresh timings to the client context. Settings live in
 * ss_othercfg rows; row 103 is read by Initialize and written by setStartPage, and row 111 holds
 * the print mode. LoginOut and UpdateAppCache share Application["Users"], a map from session ID to
 * JSON user info stamped with "timeflag". Both change that map only while holding the application
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Script.Serialization;
using Galbenia.Web.Script;
using D9.BLL.Login;
using D9.Common;
using Galbenia.Web.Common;
using D9.BLL.Bill;
using Galbenia.Web.Ajax;
using D9.BLL;
using D9.BLL.Menu;
using D9.BLL.SysSet;
using System.Configuration;
using D9.Model;
using D9.BLL.OSMgt;
namespace D9
{
    [NeedLogin]
    public class Main : Page
    {
        public override void Initialize()
        {
            // Skins are loaded before base initialization, and the default style is refreshed
            // after it.
            SkinManager.GetSkins();
            base.Initialize();
            CommonMain.RefreshMainInitialize();//初始化时下载默认样式

            Context["menus"] = AddMenuIcon(Menus.GetMenuData());
            Context["userName"] = SessionManager.UserName;
            Context["ZTName"] = SessionManager.ZTName;
            Context["ZTCode"] = SessionManager.ZTCode;
            D9ZTInfoModel ztInfo = GetZTInfo.ZtInfo();
            string alluser = ztInfo.UserCount.ToString();
            string time = ztInfo.Exprtime.ToString();
            Context["ztusercount"] = alluser;
            Context["tryMessage"] = "";
            Context["UserID"] = SessionManager.UserID;


            var input = getStartPage();
            // No row gives 0, which selects NewStart.gspx; any other stored value, such as "1",
            // selects Start.gspx.
            int result = input.Count > 0 ? int.Parse(input["CfgValue"].ToString()) : 0;
            Context["StartPage"] = result == 0 ? "NewStart.gspx" : "Start.gspx";
            string cssurl = new ScriptContext().PageInfo.GetAssemblyScriptResourceUrl("D9.Skin", "default/newskin.css");
            Context["cssurl"] = cssurl;

            Context["ModifyFirstPwd"] = false;


            // Drops the leading slash of the virtual path; for example "/D9" becomes "D9", and a
            // root path "/" becomes "".
            Context["SoltaVel"] = System.Web.HttpRuntime.AppDomainAppVirtualPath.Substring(1);
            // The user ID and database name are trimmed and MD5-hashed before being exposed to the
            // page.
            Context["md5UserID"] = StringHelper.MD5Encoding((SessionManager.UserID.ToString() ?? "").ToString().Trim());
            Context["DbName"] = StringHelper.MD5Encoding((SessionManager.DBName.ToString() ?? "").ToString().Trim());
            Context["Key"] = StringHelper.MD5Encoding("YOUR_CLIENT_KEY");
            // Builds text such as "{UserID:5,DbName:abc}" and passes it encrypted to the page.
            string value = "{UserID:" + SessionManager.UserID.ToString() + ",DbName:" + SessionManager.DBName.ToString() + "}";
            Context["d9phoneValue"] = GarveVio.AppUtils.posOmEncrypt(value, "YOUR_CLIENT_KEY");

            SessionManager.GetLoginUser();
            Context["IsShowTel"] = Context.Browser.IsPC;
            var rs = MyManagerPage.getStartPage();
            // Falls back to the default hotline text when there is no dealer row or its
            // DealerPhoneNum is empty.
            Context["buytel"] = rs == null || rs.Count == 0 || rs["DealerPhoneNum"].ToString() == "" ? "购买热线：400-000-0000" : rs["DealerPhoneNum"];
            string serverLoad = Request.Url.ToString();
            Context["ImagePath"] = serverLoad.Replace("Main.gspx", "images/Logonobg.png");
            AgentSet();
            object isLimited = new AboutSoftBLL().getOtherCfg(SessionManager.ConnectionString).Select("CfgName='IsShowUserNum'");
            // When an IsShowUserNum row exists, the flag is true only when its CfgValue is 1; when
            // no row exists, the flag is true.
            Context["IsShowUserNum"] = ((DataRow[])isLimited).Length != 0 ? int.Parse(((DataRow[])isLimited)[0]["CfgValue"].ToString()) == 1 ? true : false : true;

            //主服务器地址
            string masterServUrl = Request.Url.AbsoluteUri.Replace("Main.gspx", "");
            // A server that is part of a multi-server setup but is not the master uses the
            // configured master URL; every other case keeps this request's URL without
            // "Main.gspx".
            if (ConfigurationManager.AppSettings["IsMultiServer"].ToString() == "1" && ConfigurationManager.AppSettings["IsMasterServer"].ToString() == "0")
            {
                masterServUrl = ConfigurationManager.AppSettings["MasterServerURL"].ToString();
            }

            Context["MasterServerURL"] = masterServUrl;

            var sd = LoginHelper.GetD9ZtInfo(SessionManager.ConnectionString);
            //版本（1:大师版（批发属性）2：标准版（零售属性）3：工程版）
            Context["IsBaseVersion"] = int.Parse(sd.VersionCategory) > 0;
            //添加上下文对象值
            AddClientContext("timerOut", GetUserInfoRefreshTime(), true);
            //cache multiusr check  param 
            AddClientContext("AllowConcurrent", SessionManager.AllowConcurrent, true);
            AddClientContext("OnlineUserCheck", SessionManager.OnlineUserCheck, true);
            AddClientContext("Version", D9Version.InternalVersion, true);
            Context["PrintMode"] = getPrintMode();
        }
        [WebMethod]
        public bool GetBillLimit(int menuID)
        {
            // User ID 1 is allowed every bill without a limit lookup.
            if (SessionManager.GetLoginUser().UserId == 1)
                return true;
            var d = OperatorLimit.GetLimit(OperatorLimit.LimitKey.MenuID, new int[] { menuID });
            var keys = d.Keys.ToArray();
            // Grants access when any limit key reads "10" from character 5 onward, for example a
            // key ending in "10" after a five-character prefix.
            foreach (var key in keys)
            {
                if (key.Substring(5) == "10")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets fixed logo, product-name, service and phone values in Context for the page
        /// template.
        /// </summary>
        private void AgentSet()
        {
            string QQUrl = "";
            string logocss = "images/Logonobg.png";
            string productName = "ellerel  D9";
            bool isServiceOnline = false;
            string tel ="";
            bool isEnt = false;
            Context["logocss"] = logocss;
            Context["productName"] = productName;
            Context["isServiceOnline"] = isServiceOnline;
            Context["QQUrl"] = QQUrl;
            Context["tel"] = tel;
            Context["isEnt"] = isEnt;
        }

        //服务器配置
        private IHashObject getServiceInfo()
        {
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                string strSQL = @"SELECT IsServiceOnline,QQType,QQ,ServiceTel FROM dbo.D9AgentCustomInfo ";
                return db.SelectFirstRow(strSQL);
            }
        }

        private IHashObject getStartPage()
        {
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                // Row 103 holds the start-page choice; setStartPage writes to the same row.
                string strSQL = @"select top 1 CfgValue from ss_othercfg where id = 103 ";
                return db.SelectFirstRow(strSQL);
            }
            
        }
        private string getPrintMode()
        {
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                string strSQL = @"select top 1 CfgValue from ss_othercfg where id = 111 ";
                var dr = db.SelectFirstRow(strSQL);
                // Returns "0" when row 111 is missing or empty.
                return dr != null && dr.Count > 0 ? dr["CfgValue"].ToString() : "0";
            }
        }

        [WebMethod]
        public bool setStartPage(int value)
        {
            bool flag = false;
            using (DbHelper db = new DbHelper(SessionManager.ConnectionString))
            {
                // Only updates an existing row 103, so the call returns false when that row is
                // absent, because nothing is inserted.
                string strSQL = string.Format(@" update ss_othercfg set CfgValue={0} where id = 103 ", value);
                if (db.ExecuteNonQuerySQL(strSQL) > 0)
                {
                    flag = true;
                }
               
            }

            return flag;
        }

        [WebMethod]
        public void ChangeSkin(string skinName)
        {
            // The chosen skin name is kept only in the session, so it lasts for this session
            // alone.
            Session[SessionManager.UserSkinKey] = skinName;
        }

        [WebMethod]
        public void ChangeColor()
        {
            // Derives the skin folder by removing the ajax handler's path segment from the
            // physical path, then points at userdefault\skin.css.
            string filePath = base.Request.PhysicalPath.Replace("D9\\D9\\D9.Main.ajax", "") + "\\D9.Skin\\userdefault\\skin.css";
            // FileMode.Truncate needs the file to exist and empties it; the file is on disk and
            // shared, not per session.
            System.IO.FileStream stream = new
            System.IO.FileStream(filePath, System.IO.FileMode.Truncate, System.IO.FileAccess.ReadWrite);
            System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);
            string css = "\n .Button {color:#ff6a00!important} \n";
            writer.Write(css);
            writer.Flush();
            writer.Close();
            // Switches this session to the D9_UserSet skin, which reads the file just written.
            Session[SessionManager.UserSkinKey] = "D9_UserSet";
        }
            

        /// <summary>
        /// 退出系统
        /// </summary>
        [WebMethod]
        public void LoginOut()
        {
            // The session ID is still readable after Abandon within this request, so it can be
            // used as the map key below.
            Session.Abandon();
            Session.Clear();
            string key = System.Web.HttpContext.Current.Session.SessionID.ToString();
            HttpContext.Current.Application.Lock();
            try
            {
            // Takes the lock first because other sessions read and write the same map; a missing
            // map becomes empty.
            IHashObject cs = (IHashObject)System.Web.HttpContext.Current.Application["Users"] ?? new HashObject();
            cs.Remove(key);
            HttpContext.Current.Application["Users"] = cs;
            }
            finally
            {
                HttpContext.Current.Application.UnLock();
            }
        }

        private static RootMenuNode AddMenuIcon(RootMenuNode menu)
        {
            Assembly rm = null;
            // The resource assembly is looked up only when the menu has top-level children.
            if (menu.ChildNodes.Count > 0)
            {
                rm = SkinManager.GetRescourceAssembly("D9");
            }

            if (rm != null)
            {
                foreach (MenuNode node in menu.ChildNodes)
                {
                    Type type = node.Param.GetType();
                    // Properties are picked by their position in GetProperties, so changing the
                    // property order of the Param type changes which values are read.
                    PropertyInfo[] ps = type.GetProperties();
                    var iconPropery = ps[3];
                    var modelID = iconPropery.GetValue(node.Param, null);
                    if (modelID != null && Convert.ToInt32(modelID) == 1)
                    {
                        var iconID = ps[2].GetValue(node.Param, null);//功能图标ID
                        // For a node whose index-3 value is 1, the key is built from its icon ID,
                        // for example 7 gives "images/MenuIcon_7.gif".
                        var iconKey = "images/MenuIcon_" + Convert.ToInt32(iconID) + ".gif";
                    }
                }
            }
            // Returns the same menu object it was given.
            return menu;
        }

        [WebMethod]
        public IHashObject GetWarningInfo()
        {
            IHashObject testInfo = new HashObject();
            WarningInfoBLL _bll = new WarningInfoBLL(SessionManager.ConnectionString);
            return _bll.GetWarningInfo();
        }

        [WebMethod]
        public int GetUserInfoRefreshTime()
        {
            // Reads the setting in seconds with a default of 600; zero or negative values also
            // become 600.
            int time = Galbenia.Configuration.AppSettings.GetInt("UserInfoRefreshTime", 600);
            if (time <= 0)
            {
                time = 600;
            }
            //页面设置的一般为秒数 要转换为毫秒数
            return time * 1000;
        }

        [WebMethod]
        public IHashObject UpdateAppCache()
        {
            var result = new HashObject();
            var currSessionID = Session.SessionID;
            HttpContext.Current.Application.Lock();
            try
            {
            IHashObject cs = (IHashObject)System.Web.HttpContext.Current.Application["Users"] ?? new HashObject();
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // Only refreshes sessions already present in the map; this method never adds a new
            // session.
            if (cs.ContainsKey(currSessionID))
            {
                var newUser = new HashObject();
                newUser[currSessionID] = currSessionID;
                newUser["userid"] = SessionManager.ZTCode + SessionManager.UserID;
                newUser["ztcode"] = SessionManager.ZTCode;
                newUser["username"] = SessionManager.UserName.ToString();
                // The timestamp is stored as text and parsed back below, so writing and reading
                // rely on the same culture format.
                newUser["timeflag"] = DateTime.Now.ToString();
                var jstr = serializer.Serialize(newUser);
                cs[currSessionID] = jstr;
            }

            int userInfoCacheTime = GetUserInfoRefreshTime();//页面设置的一般为秒数 要转换为毫秒数
            // Keys are copied into a list first so entries can be removed while looping.
            var keyList = cs.Keys.ToList();
            for(int i=0;i<keyList.Count;i++)
            {
                string sessionDetail = cs[keyList[i]].ToString();
                var userDetail = serializer.Deserialize<HashObject>(sessionDetail);
                DateTime updateTime = DateTime.Parse(userDetail["timeflag"].ToString());
                // With the default 600000 ms, an entry is dropped once its timeflag is more than
                // 599.9 seconds old.
                if (updateTime < DateTime.Now.AddMilliseconds(-userInfoCacheTime + 100))
                {
                    cs.Remove(keyList[i]);
                }
            }

            HttpContext.Current.Application["Users"] = cs;
            }
            finally
            {
                HttpContext.Current.Application.UnLock();
            }
            // Always returns an empty object; the effect is the refreshed and pruned user map.
            return result;
        }


        [WebMethod]
        public string GetLoginUrl()
        {
            HashObject data = new HashObject();
            data["userid"] = SessionManager.GetLoginUser().UserId;
            // adminid is fixed at 1; the other values come from the current login user and
            // OS_Company.
            data["adminid"] = 1;
            data["username"] = SessionManager.GetLoginUser().UserName;
            data["loginfactor"] = GetLoginFactor();

            return MyGJP.SDK.InterfaceHandle.OtherHandle.GetLoginUrl(data);
        }

        private int GetLoginFactor()
        {
            DataTable dt = new DataTable();
            using (Galbenia.Task.Task task = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                dt = task.ExecuteSQL("SELECT LoginFactor FROM OS_Company");
            }

            int LoginFactor = 0;
            if (dt != null && dt.Rows.Count > 0)
            {
                // Takes the first row's value; with no rows the factor stays 0.
                LoginFactor = Convert.ToInt32(dt.Rows[0][0].ToString());
            }

            return LoginFactor;
        }

        [WebMethod]
        public void IncLoginFactor()
        {
            UpdateIncLoginFactor();
        }
        public void UpdateIncLoginFactor()
        {
            // Reads the current factor and writes back that value plus one, for example 4 becomes
            // 5.
            int LoginFactor = GetLoginFactor() + 1;//+1
            // The UPDATE has no WHERE clause, so every OS_Company row gets the new value.
            string strSQL = String.Format("UPDATE OS_Company SET LoginFactor = {0}", LoginFactor);

            using (Galbenia.Task.Task db = new Galbenia.Task.Task(SessionManager.ConnectionString))
            {
                db.ExecuteNonQuerySQL(strSQL);
            }
        }
    }
}
