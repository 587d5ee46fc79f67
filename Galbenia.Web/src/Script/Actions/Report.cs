/*
 * Configures a client-side "ReportPlatform" action bound to an enclosing control. It carries the
 * report identity, window size and URLs, print and export flags, and the names of client-side
 * callbacks. Nested MasterFields and DetailFields tags append ReportField entries to the two
 * lists. InitScript checks that a report name or number is given and appends master values from
 * the configured IReportInit as hidden fields. It then converts both lists into _ScriptReportField
 * arrays and adds everything as script properties and events, together with the session cookie
 * string built by GetInitData.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Common;
using Galbenia.Web.Script.UI;
using System.Web.SessionState;
using System.Web;

namespace Galbenia.Web.Script.Actions
{
    /// <summary>报表窗口设计控件
    /// <para>FormUrl : 报表窗口的URL</para>
    /// <para>FormWidth : 报表窗口的宽度</para>
    /// <para>FormHeight : 报表窗口的高度</para>
    /// <para>Grid : 数据窗口的名称</para>
    /// <para>ReportName : 报表名称</para>
    /// <para>ReportMode : 报表模式（Default：根据是否启用国泰报表确定，GTReport：使用国泰报表，Microsoft：使用微软报表）</para>
    /// <para>ReportNumber : 报表用户号</para>
    /// <para>SetupUrl : 参数设置的URL</para>
    /// <para>ProductName : 报表服务器名称（默认：资源参数 Print_ProductName）</para>
    /// <para>ShowMasterFields : 是否显示主数据区</para>
    /// <para>ShowModal : 是否模式显示窗口</para>
    /// <para>AllowPrint : 是否允许打印</para>
    /// <para>AllowExport : 是否允许导出</para>
    /// <para>DefaultUseNewDesignForm : 默认是否使用新设计器样式</para>
    /// <para>CreateReport : 是否直接调用 CreateReport 方法生成报表，而不是调用 pPrint。默认 false</para>
    /// <para>DirectPrint : 是否调用 pDirectPrint 方法直接打印</para>
    /// <para>AjaxMode : 是否作为异步回调报表，CreateReport 模式下有效，用于报表展示（浏览）</para>
    /// <para>OnGetMasterData : 当自动填充表头时的服务器端回调事件</para>
    /// <para>OnError : 当有错误发生时回调客户端方法</para>
    /// <para>MasterDetailKeyFields : 主从关系的键段列表，用逗号分隔，主从表的字段名必须相同，可选</para>
    /// <para>OnGetDetailData : 当从表数据准备时的服务器端回调事件</para>
    /// <para>RowNoExpr : 行号表达式，默认为 @RowNo</para>
    /// <para>OnInitDetailData : 当从表数据初始化时的服务器端回调事件</para>
    /// <para>OnInitDetailList : 当从表列表初始化时的服务器端回调事件</para>
    /// <para>OnInterceptorBeforePrint : 为报表打印增加拦截器，只有当 ReportMode 为 Tee 时有效</para>
    /// <para>MasterFields : 服务器端报表主数据</para>
    /// <para>DetailFields : 服务器端报表从数据，只有在 ReportMode 为 Tee 时才有效</para>
    /// </summary>
    [ChildType(typeof(ReportFieldCollectionTag))]
    public class Report : ControlAction
    {
        /// <summary>
        /// Filled by nested MasterFields tags while the body runs, then extended in InitScript with
        /// entries from GetInitData. The order is fields declared in markup first, then the
        /// configured init values.
        /// </summary>
        private List<ReportField> masterFields = new List<ReportField>();
        /// <summary>
        /// Filled only by nested DetailFields tags; InitScript adds nothing here.
        /// </summary>
        private List<ReportField> detailFields = new List<ReportField>();
        private string formUrl;
        private int formWidth;
        private int formHeight;
        /// <summary>
        /// Modal by default. The same true is passed as the third argument when "showModal" is
        /// added.
        /// </summary>
        private bool showModal = true;
        private string grid;
        private string reportName;
        private string productName;
        /// <summary>
        /// Zero means no number is set. InitScript accepts zero only when reportName is non-empty.
        /// </summary>
        private int reportNumber;
        private string onGetMasterData;
        private string onGetDetailData;
        private string onInitDetailData;
        private string onInitDetailList;
        private string onInterceptorBeforePrint;
        private string onError;
        private string setupUrl;
        /// <summary>
        /// On by default, matching the true passed with "showMasterFields" in InitScript.
        /// </summary>
        private bool showMasterFields = true;
        private bool createReport;
        private bool directPrint;
        private bool ajaxMode;
        private ReportMode reportMode;
        private string rowNoExpr;
        private string masterDetailKeyFields;
        /// <summary>
        /// Print and export stay off unless set on the tag, while defaultUseNewDesignForm starts
        /// on.
        /// </summary>
        private bool allowPrint = false;
        private bool allowExport = false;
        private bool defaultUseNewDesignForm = true;

        /// <summary>
        /// Points both windows at pages under PageTag.SysUIRootPath and takes the product name from
        /// Settings.PrintProductName, so tag attributes only need to override these. The URLs are
        /// stored unconverted and go through context.ConvertUrl in InitScript.
        /// </summary>
        public Report()
        {
            FormUrl = PageTag.SysUIRootPath + "Report/Report.gspx";
            SetupUrl = PageTag.SysUIRootPath + "Report/Setup.gspx";
            productName = Settings.PrintProductName;
        }

        /// <summary>主数据
        /// <remarks>有两种情况：
        /// <para>一是模式情况下，提供的参数会显示在报表的主数据区中；</para>
        /// <para>二是非模式情况下触发 OnGetMasterData 时由服务端控制添加参数值，确定的参数不需要填写</para>
        /// </remarks>
        /// </summary>
        public List<ReportField> MasterFields
        {
            // Returns the live list and has no setter, so callers add to it directly, as the
            // MasterFields tag does.
            get { return masterFields; }
        }

        /// <summary>从数据（仅仅用于 ReportMode 为 Tee 时）
        /// <para>一是模式情况下，提供的参数会显示在报表的从数据中；</para>
        /// <para>二是非模式情况下触发 OnGetDetailData 时由服务端控制添加参数值，确定的参数不需要填写</para>
        /// </summary>
        public List<ReportField> DetailFields
        {
            // Same live-list pattern as MasterFields; the DetailFields tag appends here.
            get { return detailFields; }
        }

        protected override string GetScriptTypeName()
        {
            return "ReportPlatform";
        }

        /// <summary>窗口的url地址
        /// </summary>
        public string FormUrl
        {
            get { return formUrl; }
            set { formUrl = value; }
        }

        /// <summary>窗口的宽度
        /// </summary>
        public int FormWidth
        {
            get { return formWidth; }
            set { formWidth = value; }
        }

        /// <summary>窗口的高度
        /// </summary>
        public int FormHeight
        {
            get { return formHeight; }
            set { formHeight = value; }
        }

        /// <summary>是否模式窗口
        /// </summary>
        public bool ShowModal
        {
            get { return showModal; }
            set { showModal = value; }
        }

        protected override void InitScript()
        {
            // The base step runs first, so the binding, include and common properties come before
            // the report-specific ones. It also throws when the tag is not inside a control.
            base.InitScript();
            // Either identifier is enough. ReportName "sys.myReport" with ReportNumber 0 passes,
            // and so does a null name with ReportNumber 12. A null or empty name together with 0
            // throws.
            if (String.IsNullOrEmpty(reportName) && reportNumber == 0)
            {
                throw new MissingAttributeException("ReportName 或 ReportNumber");
            }
            AddScriptProperty("formUrl", context.ConvertUrl(formUrl));
            AddScriptProperty("formWidth", formWidth, 0);
            AddScriptProperty("formHeight", formHeight, 0);
            AddScriptProperty("showModal", showModal, true);

            AddScriptProperty("gridId", grid);
            AddScriptProperty("reportName", reportName);
            AddScriptProperty("reportNumber", reportNumber, 0);
            // Built on every render from the current session. masterFields is null when no
            // IReportInit is configured, which skips the loop below.
            _ScriptInitData initData = GetInitData(context.Session);
            if (initData.masterFields != null)
            {
                ReportField field;
                foreach (KeyValuePair<string, object> item in initData.masterFields)
                {
                    // Each configured key/value becomes a hidden field with no size or data field,
                    // appended after the markup fields. For example, key "Dept" with value 3 adds
                    // Name "Dept", Value 3, Visible false, which reaches the script as hidden
                    // true.
                    field = new ReportField();
                    field.Name = item.Key;
                    field.Value = item.Value;
                    field.Visible = false;
                    masterFields.Add(field);
                }
            }
            // Both lists are always sent. Each is an array, empty when no fields were declared.
            AddScriptProperty("masterFields", GetScriptFields(masterFields));
            AddScriptProperty("detailFields", GetScriptFields(detailFields));
            AddScriptProperty("showMasterFields", showMasterFields, true);
            AddScriptProperty("createReport", createReport, false);
            AddScriptProperty("directPrint", directPrint, false);
            AddScriptProperty("ajaxMode", ajaxMode, false);
            AddScriptProperty("reportMode", reportMode, ReportMode.Default);
            AddScriptProperty("masterDetailKeyFields", masterDetailKeyFields);
            // These three flags are added without a default argument, unlike the flags just above.
            AddScriptProperty("allowPrint", allowPrint);
            AddScriptProperty("allowExport", allowExport);
            AddScriptProperty("defaultUseNewDesignForm", defaultUseNewDesignForm);
            // Sends the string built in GetInitData; for session ID "abc123" it is
            // "ASP.NET_SessionId=abc123".
            AddScriptProperty("cookie", initData.cookie);
            AddScriptProperty("setupUrl", context.ConvertUrl(setupUrl));
            AddScriptProperty("rowNoExpr", rowNoExpr);
            // Uses the property, so the Settings.PrintProductName default from the constructor
            // applies unless the tag overrides it.
            AddScriptProperty("productName", ProductName);
            AddScriptEvent("error", onError);
            AddScriptEvent("getMasterData", onGetMasterData);
            AddScriptEvent("initDetailData", onInitDetailData);
            AddScriptEvent("initDetailList", onInitDetailList);
            AddScriptEvent("interceptorBeforePrint", onInterceptorBeforePrint);
            AddScriptEvent("getDetailData", onGetDetailData);
        }

        /// <summary>
        /// masterFields stays null when no IReportInit is configured. quickPrint is set only when
        /// Settings.UseGalbeniaReport is on. cookie is always set.
        /// </summary>
        internal static _ScriptInitData GetInitData(HttpSessionState session)
        {
            _ScriptInitData data = new _ScriptInitData();
            // Read from settings on every call; nothing here is kept between requests.
            IReportInit init = Settings.ReportInit;
            if (init != null)
            {
                // The hash object is created here and handed to the init hook to fill. If the hook
                // adds nothing, masterFields is still non-null and empty.
                data.masterFields = new HashObject();
                init.AddMasterFields(data.masterFields);
                if (Settings.UseGalbeniaReport)
                {
                    // Only QuickPrint is read back from the parameters the init hook fills.
                    ReportParams reportParams = new ReportParams();
                    init.SetReportParams(reportParams);
                    data.quickPrint = reportParams.QuickPrint;
                }
            }
            // session must be non-null, since its SessionID is read here.
            data.cookie = "ASP.NET_SessionId=" + session.SessionID;
            return data;
        }


        /// <summary>数据展示窗口
        /// </summary>
        public string Grid
        {
            get { return grid; }
            set { grid = value; }
        }

        /// <summary>报表名称，遵循命名空间命名方式，如 sys.myReport
        /// </summary>
        public string ReportName
        {
            get { return reportName; }
            set { reportName = value; }
        }

        /// <summary>主从表键段，可选，用于 tee 報表的主从关系
        /// </summary>
        public string MasterDetailKeyFields
        {
            get { return masterDetailKeyFields; }
            set { masterDetailKeyFields = value; }
        }

        /// <summary>报表用户号
        /// </summary>
        public int ReportNumber
        {
            get { return reportNumber; }
            set { reportNumber = value; }
        }

        /// <summary>报表参数设置窗口的 url
        /// </summary>
        public string SetupUrl
        {
            get { return setupUrl; }
            set { setupUrl = value; }
        }

        /// <summary>当前报表是主数据报表，如要提供主数据，需要设置 OnGetMasterData
        /// <para><code>function OnGetMasterData(sender, args)</code></para>
        /// <para><code>参数说明：</code></para>
        /// <para><code>sender : 组件</code></para>
        /// <para><code>args.dataRow : 当前数据行，不能为空</code></para>
        /// <para><code>args.masterFields : 报表主数据区域键值对，您可以利用该方法组织自己的主数据，如果未赋值，将使用 MasterFields 的数据</code></para>
        /// <para><code>args.cancel : 是否取消本次打印</code></para>
        /// </summary>
        public string OnGetMasterData
        {
            get { return onGetMasterData; }
            set { onGetMasterData = value; }
        }

        /// <summary>当前报表是主从报表，如需要提供从数据，需设置 OnGetDetailData
        /// <para><code>function OnGetDetailData(sender, args)</code></para>
        /// <para><code>参数说明：</code></para>
        /// <para><code>sender : 组件</code></para>
        /// <para><code>args.dataRow : 当前数据行，不能为空</code></para>
        /// <para><code>args.detailData : 从数据列表，每个从数据的结构见 script/data/SingleColumnData.js </code></para>
        /// <para><code>args.cancel : 是否取消本次打印</code></para>
        /// </summary>
        public string OnGetDetailData
        {
            get { return onGetDetailData; }
            set { onGetDetailData = value; }
        }

        /// <summary>当打印报表发生错误时，触发此事件
        /// <code>function OnError(sender, args)</code>
        /// <para><code>参数说明：</code></para>
        /// <para><code>args.description : 错误描述</code></para>
        /// </summary>
        public string OnError
        {
            get { return onError; }
            set { onError = value; }
        }

        /// <summary>(tee 報表专用) 当主报表的一行数据打印完成时，触发此方法，可以在该方法中继续打印从报表，以实现《一对多》的情况
        /// <para><code>function OnInitDetailData(sender, args)</code></para>
        /// <para><code>参数说明：</code></para>
        /// <para><code>args.detail : 当前从表组件</code></para>
        /// <para><code>args.masterData : 当前主数据区数据集</code></para>
        /// </summary>
        public string OnInitDetailData
        {
            get { return onInitDetailData; }
            set { onInitDetailData = value; }
        }

        /// <summary>(tee 報表專用) 当从报表初始化时，触发此方法，可以不利用 Galbenia 组件封装的 GetDetailData，由 ReportDetail 自己封装数据
        /// <code>function OnInitDetailList(sender, args) </code>
        /// <para><code>參數說明：</code></para>
        /// <para><code>args.detail : 當前報表從數據</code></para>
        /// </summary>
        public string OnInitDetailList
        {
            get { return onInitDetailList; }
            set { onInitDetailList = value; }
        }

        /// <summary>在檢查關聯關係以及填充主從報表之後，打印之前被回調的方法，如果取消本次打印，設置 cancel 為 true；
        /// <para><code>function OnInterceptorBeforePrint(sender, args) </code></para>
        /// <para><code>参数说明： </code></para>
        /// <para><code>sender : 当前组件</code></para>
        /// <para><code>args.detail : 当前报表从数据</code></para>
        /// <para><code>args.cancel : 是否取消打印</code></para>
        /// </summary>
        public string OnInterceptorBeforePrint
        {
            get { return onInterceptorBeforePrint; }
            set { onInterceptorBeforePrint = value; }
        }

        /// <summary>(tee 報表專用) 是否显示主字段
        /// </summary>
        public bool ShowMasterFields
        {
            get { return showMasterFields; }
            set { showMasterFields = value; }
        }

        /// <summary>是否直接调用 CreateReport 方法生成报表，而不是调用 pPrint。默认 false
        /// </summary>
        public bool CreateReport
        {
            get { return createReport; }
            set { createReport = value; }
        }

        /// <summary>是否直接调用 pDirectPrint 方法生成报表并直接打印，而不是调用 pPrint
        /// </summary>
        public bool DirectPrint
        {
            get { return directPrint; }
            set { directPrint = value; }
        }

        /// <summary>是否使用异步回调方式生成报表，用于报表展示（浏览）
        /// </summary>
        public bool AjaxMode
        {
            get { return ajaxMode; }
            set { ajaxMode = value; }
        }

        /// <summary>报表模式（Default：根据是否启用国泰报表确定，GTReport：使用国泰报表，Microsoft：使用微软报表）
        /// </summary>
        public ReportMode ReportMode
        {
            get { return reportMode; }
            set { reportMode = value; }
        }

        /// <summary>在当前数据集操作中的行号用哪个 js 表达式表示，如果未指定，使用服务器上的资源配置表达式
        /// </summary>
        public string RowNoExpr
        {
            get { return rowNoExpr; }
            set { rowNoExpr = value; }
        }

        /// <summary>报表服务器名称，默认使用资源参数 Print_ProductName
        /// </summary>
        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        /// <summary>是否允许打印，仅仅用于国泰报表
        /// </summary>
        public bool AllowPrint
        {
            get { return allowPrint; }
            set { allowPrint = value; }
        }

        /// <summary>是否允许导出，仅仅用于国泰报表
        /// </summary>
        public bool AllowExport
        {
            get { return allowExport; }
            set { allowExport = value; }
        }

        /// <summary>报表设计的表达式是否默认使用新样式
        /// </summary>
        public bool DefaultUseNewDesignForm
        {
            get { return defaultUseNewDesignForm; }
            set { defaultUseNewDesignForm = value; }
        }

        /// <summary>
        /// Flat copy of one ReportField handed to the script as a field descriptor. Values are
        /// copied when it is constructed, so later changes to the tag do not reach it. hidden is
        /// the inverse of Visible, so Visible true gives hidden false.
        /// </summary>
        public class _ScriptReportField
        {
            public string name;
            public int size;
            public string dataField;
            public object value;
            public bool hidden;
            public string after;
            public bool isFooter;
            public string columnType;

            public _ScriptReportField(ReportField field)
            {
                name = field.Name;
                size = field.Size;
                dataField = field.DataField;
                value = field.Value;
                hidden = (!field.Visible);
                after = field.After;
                isFooter = field.IsFooter;
                columnType = field.Type;
            }
        }

        /// <summary>
        /// Result of GetInitData: the cookie string, the optional master values and the quick-print
        /// flag.
        /// </summary>
        public sealed class _ScriptInitData
        {
            public string cookie;
            public IHashObject masterFields;
            public bool quickPrint;
        }

        /// <summary>
        /// Converts each field in list order into a _ScriptReportField. An empty list gives a
        /// zero-length array, never null.
        /// </summary>
        private static object[] GetScriptFields(List<ReportField> fields)
        {
            int length = fields.Count;
            object[] scriptFields = new object[length];
            for (int i = 0; i < length; i++)
            {
                scriptFields[i] = new _ScriptReportField(fields[i]);
            }
            return scriptFields;
        }
    }
}
