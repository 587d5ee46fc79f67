/*
 * Holds process-wide static defaults that the framework and its controls read: service
 * implementations plugged in at startup, server behaviour switches, and default values for
 * controls. Each property is a plain static value with two exceptions. The grid header alignment
 * setter also refreshes a cached HTML string, and the two client-cache dictionaries are created
 * once and can only be filled. ClientSettings puts a subset of the control defaults into a new
 * HashObject each time it is read, so the values set at startup are what the client receives.
 */
using System.Collections.Generic;
using Galbenia.Web.ORM;
using Galbenia.Web.Script.UI;
using Galbenia.Web.UI.HtmlEditor;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 框架的全局设置：应用启动时（Global.Application_Start）设置，控件以它们为默认值。
    /// 其中给客户端的部分由 <see cref="ClientSettings"/> 交给 Sys.Application.initialize。
    /// </summary>
    public static class Settings
    {
        static Settings()
        {
            // The static constructor runs before any member is used, so both dictionaries exist
            // from the start; their setters are private, so callers can add entries but cannot
            // replace the instances.
            ClientCacheProviders = new Dictionary<string, IClientCacheProvider>();
            ClientCacheVersions = new Dictionary<string, int>();
        }

        #region 服务与扩展点

        /// <summary>登录检查，默认按 Page.RegisterLoginPage 注册的登录页检查</summary>
        public static ILoginValidation ILoginChecker { get; set; } = new GalbeniaLoginChecker();
        /// <summary>
        /// Apart from ILoginChecker and HtmlEditorUploader, the services in this region have no
        /// default and read as null until something assigns them.
        /// </summary>
        public static IScriptController ScriptController { get; set; }
        public static IExceptionFriendly IExceptionFriendly { get; set; }
        public static ILanguage ILanguage { get; set; }
        public static IHelpManager HelpManager { get; set; }
        public static ICacheProvider CacheProvider { get; set; }
        /// <summary>
        /// The versions dictionary below is passed to the client through ClientSettings;
        /// ClientSettings does not include this one.
        /// </summary>
        public static IDictionary<string, IClientCacheProvider> ClientCacheProviders { get; private set; }
        public static IDictionary<string, int> ClientCacheVersions { get; private set; }
        /// <summary>
        /// These are internal, so only code in this assembly can plug in the loggers.
        /// </summary>
        internal static IClientInfoLogger ClientInfoLogger { get; set; }
        internal static IClientSpeedLogger ClientSpeedLogger { get; set; }
        public static ICustomConfigStoreProvider CustomConfigStoreProvider { get; set; }
        public static IConfigIdCreator IConfigIdCreator { get; set; }
        public static IReportInit ReportInit { get; set; }
        public static IReportConfigInit ReportConfig { get; set; }
        public static IORMTableCacheProvider ORMTableCacheProvider { get; set; }
        /// <summary>
        /// This one also gets a default instance, so the upload hook works without any startup
        /// code.
        /// </summary>
        public static IHtmlEditorUploader HtmlEditorUploader { get; set; } = new HtmlEditorUploader();

        #endregion

        #region 服务端行为

        /// <summary>WebMethod 默认是否只读会话</summary>
        public static bool DefaultReadonlySession { get; set; }
        /// <summary>是否缓存 gspx 的解析结果（并由客户端一次载入全部控件脚本）</summary>
        public static bool GspxResolveCache { get; set; }
        /// <summary>是否输出 P3P 头（让 iframe 中的页面在 IE 中可以使用 Cookie）</summary>
        public static bool AddP3PHeader { get; set; }
        /// <summary>是否记录在线用户</summary>
        public static bool OnlineUserManager { get; set; }
        /// <summary>日志模块写日志使用的数据库连接串</summary>
        public static string LogModuleConnectionString { get; set; }
        /// <summary>Session 中存放登录用户配置键的变量名</summary>
        public static string ProfileKeySessionVarName { get; set; } = "__ProfileKey";
        /// <summary>Context 中存放客户区宽度、高度的变量名</summary>
        public static string ClientWidthContextName { get; set; } = "ClientWidth";
        /// <summary>
        /// These hold names, not values: they name the Context entries for the client area's width
        /// and height.
        /// </summary>
        public static string ClientHeightContextName { get; set; } = "ClientHeight";
        /// <summary>错误页中附加的帮助 HTML</summary>
        public static string CustomHelpHTML { get; set; }
        /// <summary>导出 Excel 使用的组件（Aspose 需要付费许可，默认使用 NPOI）</summary>
        public static WebExportMode WebExportMode { get; set; } = WebExportMode.NPOI;
        /// <summary>是否使用平台的报表</summary>
        public static bool UseGalbeniaReport { get; set; }
        /// <summary>打印控件中显示的产品名</summary>
        public static string PrintProductName { get; set; }
        public static bool HtmlEditorEnableUploadImage { get; set; }
        /// <summary>
        /// Defaults to true, while DbPagerDataSourceDefaultUseMemorySort defaults to false.
        /// </summary>
        public static bool DbPagerDataSourceDefaultFildNameIgnoreCase { get; set; } = true;
        public static bool DbPagerDataSourceDefaultUseMemorySort { get; set; }
        /// <summary>汇总值是否按小数位数舍入</summary>
        public static bool DbPagerDataSourceRoundValueForSummary { get; set; } = true;

        #endregion

        #region 控件默认值

        /// <summary>
        /// The defaults fit together, 16 integer digits plus 2 decimal places giving a precision of
        /// 18; each property is set on its own, so changing one leaves the others as they were.
        /// </summary>
        public static int DecimalPrecision { get; set; } = 18;
        public static int DecimalScale { get; set; } = 2;
        public static int DecimalIntDigits { get; set; } = 16;
        public static bool DisplayThousandSeperator { get; set; }
        public static string OkButtonText { get; set; } = "确定";
        public static string CloseButtonText { get; set; } = "关闭";
        public static string CancelButtonText { get; set; } = "取消";
        public static string GotoPageButtonText { get; set; } = "转到";
        public static bool ButtonAutoWidth { get; set; }
        public static string EditFilterChars { get; set; }
        public static string DefaultSelectorValue { get; set; }
        public static bool NumberEditDefaultShowCalculator { get; set; }
        public static DropDownStyle DropDownStyle { get; set; } = DropDownStyle.DropDown;
        public static bool UseCustomScrollBar { get; set; }
        /// <summary>
        /// Defaults to 10 and reaches the client through ClientSettings as maxMDIPageCount.
        /// </summary>
        public static int MaxMDIPageCount { get; set; } = 10;
        public static int MinClientHeight { get; set; }
        public static int MinClientWidth { get; set; }
        public static int DefaultGridSpace { get; set; }
        public static int DefaultWebRequestTimeout { get; set; }
        public static bool CPrintUseClound { get; set; }
        public static string RequiredCPrintVersion { get; set; }

        public static string GridRowNoColumnCaption { get; set; } = "序号";
        /// <summary>
        /// The grid defaults from here on are not part of ClientSettings, except
        /// GridDefaultAllowSort and GridPagerDefaultMaxPageSize.
        /// </summary>
        public static int GridDefaultRowHeight { get; set; }
        public static bool GridDefaultAllowResize { get; set; }
        public static bool GridDefaultAllowSort { get; set; }
        public static bool GridDefaultAllowCopy { get; set; }
        public static bool GridDefaultAllowFilter { get; set; }
        public static bool GridDefaultAllowFrozen { get; set; }
        public static bool GridDefaultAllowPopup { get; set; }
        public static bool GridDefaultAllowConfig { get; set; }
        public static bool GridDefaultAutoPagerPageSize { get; set; }
        public static bool GridDefaultShowRowIndicator { get; set; }
        public static bool GridDefaultSavedQueryParams { get; set; }
        public static bool GridUseColumnsDisplayOrder { get; set; }
        public static bool GridMultiSelectColumnDefaultShowHeaderCheckBox { get; set; } = true;
        /// <summary>
        /// Defaults to 100 and is sent to the client as gridPagerDefaultMaxPageSize.
        /// </summary>
        public static int GridPagerDefaultMaxPageSize { get; set; } = 100;
        public static bool GridPagerDefaultShowGotoButton { get; set; }
        public static bool GridPagerDefaultShowRefreshButton { get; set; }
        public static bool GridPagerDropDownNumericButton { get; set; }

        /// <summary>
        /// This is the backing field for GridColumnDefaultHeaderAlign; the cache beside it holds
        /// the same value as HTML text and starts from the same default, so the two agree before
        /// any set.
        /// </summary>
        private static HAlign gridColumnDefaultHeaderAlign = HAlign.Default;
        private static string gridColumnDefaultHeaderAlignCache = HtmlTextWriter.HAlignToString(HAlign.Default);

        /// <summary>
        /// 表格列标题的默认对齐方式
        /// </summary>
        public static HAlign GridColumnDefaultHeaderAlign
        {
            get { return gridColumnDefaultHeaderAlign; }
            set
            {
                gridColumnDefaultHeaderAlign = value;
                // The cached text is recomputed on every set, so readers of
                // GridColumnDefaultHeaderAlignCache get the string without converting each time;
                // writing the backing field any other way would leave the two out of step.
                gridColumnDefaultHeaderAlignCache = HtmlTextWriter.HAlignToString(value);
            }
        }

        /// <summary>
        /// GridColumnDefaultHeaderAlign as the HTML align value ("center", "right", or "" for left).
        /// </summary>
        internal static string GridColumnDefaultHeaderAlignCache
        {
            get { return gridColumnDefaultHeaderAlignCache; }
        }

        #endregion

        /// <summary>
        /// 交给客户端（Sys.Application.initialize）的设置：每次取得新的对象，调用者可以再加项目。
        /// </summary>
        internal static HashObject ClientSettings
        {
            get
            {
                // A new HashObject is built on each read, so a caller adding items to one result
                // changes neither these settings nor later results.
                HashObject s = new HashObject();
                // Only these 23 settings are sent; values such as DropDownStyle,
                // NumberEditDefaultShowCalculator and most grid defaults are left out.
                s["decimalPrecision"] = DecimalPrecision;
                s["decimalScale"] = DecimalScale;
                s["decimalIntDigits"] = DecimalIntDigits;
                s["displayThousandSeperator"] = DisplayThousandSeperator;
                s["okButtonText"] = OkButtonText;
                s["closeButtonText"] = CloseButtonText;
                s["cancelButtonText"] = CancelButtonText;
                s["gotoPageButtonText"] = GotoPageButtonText;
                s["buttonAutoWidth"] = ButtonAutoWidth;
                s["editFilterChars"] = EditFilterChars;
                s["defaultSelectorValue"] = DefaultSelectorValue;
                s["maxMDIPageCount"] = MaxMDIPageCount;
                s["minClientHeight"] = MinClientHeight;
                s["minClientWidth"] = MinClientWidth;
                s["defaultGridSpace"] = DefaultGridSpace;
                s["defaultWebRequestTimeout"] = DefaultWebRequestTimeout;
                s["cPrintUseClound"] = CPrintUseClound;
                s["requiredCPrintVersion"] = RequiredCPrintVersion;
                s["useCustomScrollBar"] = UseCustomScrollBar;
                s["gridRowNoColumnCaption"] = GridRowNoColumnCaption;
                s["gridDefaultAllowSort"] = GridDefaultAllowSort;
                s["gridPagerDefaultMaxPageSize"] = GridPagerDefaultMaxPageSize;
                // The versions dictionary goes out under a single key alongside the scalar values.
                s["clientCacheVersions"] = ClientCacheVersions;
                return s;
            }
        }
    }
}
