/*
 * Configures the web application once at startup. It loads the session key names, turns on caching
 * and fills the shared StructureMap container, then registers the login page and the theme. Next
 * it sets the grid, edit, decimal and button defaults. Finally it plugs in the custom tags, the
 * report provider, grid-config storage, SDK security, the payment-config callback, the cloud-print
 * handler and the API services. The payment callback builds its configuration from the current
 * user's stored settings and caches it under the current profile. An hourly timer routine is also
 * defined; on each tick it walks the account databases and runs an online check against each one.
 */
using System;
using System.Configuration;
using System.Web;
using Galbenia.Web;
using Galbenia;
using Galbenia.Web.Script;
using System.Text;
using System.IO;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;
using D9.BLL.Login;
using D9.Common;
using D9.Interface;
using D9.Model;
using StructureMap;
using D9.BLL;
using MyGJP.SDK;
using MyGJP.SDK.Interface;
using MyGJP.SDK.Model;
using System.Timers;
using System.Threading;
using MyGJP.SDK.InterfaceHandle;
using WeiXinGraspSdk;
using Fleck;
using NPOI.OpenDocFormats;
using GarveVio;
using D9.Api;
namespace D9
{
    
    public class Global : System.Web.HttpApplication
    {
        
        protected void Application_Start(object sender, EventArgs e)
        {
            //停止显式文件夹访问 防止IIS报“HTTP 400.无效的路径 文件扩展名被拒绝”这个错误
            WebUtils.StopMonitorDataDirs();
            //系统启动时加载配置项
            WriteConfigToAppSettings();
            // Switches caching on both in the settings flag and in the cache manager itself.
            D9.Common.D9Settings.EnableCache = true;
            D9.Common.D9Settings.LabelStyle = SkinManager.OperateStyle("background-image: url(\"images/necItem.gif\");background-repeat: no-repeat;background-position:left center;padding-left:12px;");
            D9.Cache.CacheManager.EnableCache(true, true);
            // Scans the D9 assemblies into the shared ObjectFactory container; see
            // StructureMapBootrstrapper.
            StructureMapBootrstrapper.Bootstrap(ObjectFactory.Container);
            //设置登录界面和会话校验相关事宜
            Page.RegisterLoginPage("~/Login.gspx", SessionManager.LoginUserKey, new LoginBeforeCheck(),new BusinessLoginValidate());
            SkinManager.RegisterTheme();

            Settings.LogModuleConnectionString = LoadDataAccess.LogConnectionString;
            // Decimal editing allows 18 digits in total, 8 of them after the point, which leaves
            // 10 integer digits (10 + 8 = 18).
            Settings.DecimalPrecision = 18;
            Settings.DecimalScale = 8;
            Settings.DecimalIntDigits = 10;
            Settings.GridRowNoColumnCaption = "No.";
            Settings.GridColumnDefaultHeaderAlign = HAlign.Center;

           
            Settings.OkButtonText = "确定";
            Settings.CloseButtonText = "关闭";
            Settings.CancelButtonText = "取消";
            Settings.GotoPageButtonText = "转到";
            Settings.ButtonAutoWidth = true;
            // Characters in this string are filtered out of edit input, including quotes,
            // backslash, angle brackets and ampersand.
            Settings.EditFilterChars = "'\"\\<>×&";
            Settings.DefaultSelectorValue = string.Empty;
            Settings.GridPagerDefaultShowRefreshButton = true;
            Settings.GridDefaultAllowResize = true;//用户可以调整表格列大小
            Settings.MaxMDIPageCount = 15;
            Settings.CPrintUseClound = false;//微软商店强制使用本地打印
            Settings.GridDefaultAutoPagerPageSize = true;
            Settings.NumberEditDefaultShowCalculator = true;
            //设置表格数据默认显示行指示列
            Settings.GridDefaultShowRowIndicator = true;
            // Together with the next line, this gives a minimum client area of 1003 x 555.
            Settings.MinClientHeight = 555; //配合winform的版本的D9 最小显示要改为该大小
            Settings.MinClientWidth = 1003;
            Settings.GridDefaultRowHeight = 32;
            Settings.DefaultGridSpace = 2;
            //默认当前视图显示复制菜单
            Settings.GridDefaultAllowCopy = true;
            Settings.GridDefaultAllowSort = true;
            Settings.DbPagerDataSourceDefaultUseMemorySort = true;
            //设置打印请求超时时间
            var timeout = Galbenia.Configuration.AppSettings.GetString("Galbenia.DefaultWebRequestTimeout");
            // The configured timeout is applied only when present; int.Parse throws on a
            // non-numeric value, which would stop Application_Start here.
            if (!string.IsNullOrEmpty(timeout))
            {
                Settings.DefaultWebRequestTimeout = int.Parse(timeout);
            }

            // Merges DelayTreeView, D9PrintButton and D9ReportAction into the Galbenia.UI tag
            // library.
            CustomTagLibrary.Register();//注册新的标记事件给客户端
            //注册打印控件的版本信息
            Settings.RequiredCPrintVersion = "10.3.0.76";
            //D9 报表
            Settings.ReportInit = new ReportProvider();
            
            //表格查询用户配置自定义缓存
            Galbenia.Web.Script.UI.GridConfig.RegisterStoreProvider(new D9.BLL.GridConfig.GridCustomConfig());
            //接口SDK
            APISettings.AppSecurity = new SDKSecurity();
            APISettings.SDKVer = SDKVersion.D9;
            Settings.UseCustomScrollBar = false;
            Cuid.HiMode = CuidHiMode.BrowserSessionOnly;
            Settings.GridPagerDefaultMaxPageSize = 500;
            Settings.GridPagerDefaultShowGotoButton = true;
            //受信计算微信支付签名的引用事件
            WxPayConfigSettings.WeiXinConfigEvent += new WeiXinConfigEventHandler(WxPayConfigSettings_WeiXinConfigEvent);
            //站点设置云打印自定义接口
            CloundPrinter.RegisterWebMethodHandler(new PrinterWebHandlerProvider());
            //注册API服务
            ApiConfig.RegisterConfig();
          
            
        }

        /// <summary>
        /// 根据当前用户账套 获取微信接口
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        WxPayConfig WxPayConfigSettings_WeiXinConfigEvent(WeiXinConfigEventArgs args)
        {
            // Reads the current login user's payment settings; missing keys fall back to empty
            // strings below.
            WXPayDBConfig _dbBll = new WXPayDBConfig();
            IHashObject result = _dbBll.QueryWXPaySetDataForCache(SessionManager.GetLoginUser());


            WxPayConfig config = new WxPayConfig();

            var profile= SessionManager.GetProfile();

            // AppID, notify URL and merchant IDs come from the stored settings, the log and report
            // levels from app settings, and the certificate path resolves to
            // WXRefund\apiclient_cert.p12 under the application base directory.
            WxPayConfig configCache = new WxPayConfig
            {
                AppID = result.GetValue<string>("AppID", string.Empty),
                AppSecret = "YOUR_WX_APP_SECRET",
                Log_Level = Galbenia.Configuration.AppSettings.GetInt("WXLog_Level"),
                Notity_URL = result.GetValue<string>("Notity_URL", string.Empty),
                Report_Level = Galbenia.Configuration.AppSettings.GetInt("WXReport_Level"),
                ServerKey = "",
                ServerMCHID = result.GetValue<string>("MchID", string.Empty),
                SSLCert_Password = "YOUR_SSL_CERT_PASSWORD",
                SSLCert_Path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,"WXRefund\\apiclient_cert.p12"),
                Sub_MCHID = result.GetValue<string>("SubMchID", string.Empty),
            }; ;
            config = configCache;
            // Caches the built configuration under the current profile before handing it back to
            // the caller.
            WxPayConfigSettings.SetValue(profile, configCache);
            return config;

        }

        /// <summary>
        /// 将配置文件中所有值加载到AppSettings类中
        /// </summary>
        static readonly object lockConfig = new object();
        static void WriteConfigToAppSettings()
        {
            // Reads, under a lock, the config names of the session variables that hold the login
            // key and the connection string.
            lock (lockConfig)
            {
                SessionManager.GetLoginKey(Galbenia.Configuration.AppSettings.GetString("LogModule.LogSessionVar"));
                SessionManager.ConnStringKey = Galbenia.Configuration.AppSettings.GetString("LogModule.ConnectionStringSessionVar");
            }
        }

        protected void Session_Start(object sender, EventArgs e)
        {
        }

        protected void Application_End(object sender, EventArgs e)
        {

        }
        void Application_Error(object sender, EventArgs e)
        {
        }

        void WebDogSync() {
            // 1 * 60 * 60 * 1000 = 3,600,000 ms, so the timer fires once an hour.
            System.Timers.Timer t = new System.Timers.Timer(1 * 60 * 60 * 1000);//实例化Timer类，设置间隔时间为1小时；   
            t.Elapsed += new System.Timers.ElapsedEventHandler(DogSyncElapsed); //到达时间的时候执行事件；   
            t.Start(); //启动定时器    
        }
        void DogSyncElapsed(object source, System.Timers.ElapsedEventArgs e) {            
            // Each tick starts a new thread, so the timer callback returns at once and the checks
            // run off the timer thread.
            Thread th = new Thread(DogSyncThread);
            th.Start();
        }

        void DogSyncThread(object data) {
            // When DebugWsd is set and not blank, a fixed value is used; otherwise the value comes
            // from openDocFormats.getAd().
            string gjxVersion = System.Configuration.ConfigurationManager.AppSettings["DebugWsd"] != null && !string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["DebugWsd"].ToString().Trim()) ? "00000000-0000-0000-0000-000000000000" : openDocFormats.getAd();
            // Every database name returned here gets its own online check, each against the master
            // connection and that database's connection.
            var datas = GetZTInfo.GetRandomDbName();
            foreach (IHashObject item in datas)
            {
                string dbname = item.GetValue<string>("dbname");
                //获取系统配置
                IHashObject syncDoglog = GetZTInfo.GetSysInfo(dbname, "writedoglog");
                // The "writedoglog" system setting is passed on as a flag; when subvalue is
                // missing it defaults to "1".
                GarveVio.GarveVio.syncOnlineCheck("D9", LoadDataAccess.GetConnection("D9Master"),
                    LoadDataAccess.GetConnection(dbname), syncDoglog.GetValue<string>("subvalue", "1"), gjxVersion,0);
            }
        }
    }   
}
