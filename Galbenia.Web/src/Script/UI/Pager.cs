/*
 * Renders a pager whose behaviour is driven by a client-side Pager script: the server writes a div
 * and passes its settings as script properties. DataSource is resolved on first use by
 * InitDataSource, which also records a PagerInfo in session under a key built from ClientID.
 * InitScript sends the settings, the cached item count and, for pagers not created through an
 * owner, the first page of items. Several defaults come from Settings and are also passed to
 * AddScriptProperty as the default value.
 */
using Galbenia.Web.Common;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 分页器
    /// </summary>
    public class Pager : WebControl {
        private const string cPager = "Pager";
        /// <summary>
        /// Set only by the owner constructor; such pagers do not send the first page of items in
        /// InitScript.
        /// </summary>
        private bool createdByOwner;
        private bool saveQueryParams = Settings.GridDefaultSavedQueryParams;
        private bool showRefreshButton = Settings.GridPagerDefaultShowRefreshButton;
        private bool showGotoButton = Settings.GridPagerDefaultShowGotoButton;
        private int maxPageSize = Settings.GridPagerDefaultMaxPageSize;
        private int pageSize = 10;
        private object dataSourceObj;
        private IPagerDataSource dataSource;
        private string target;
        private bool showItemCount = true;
        private int numericButtonCount = 10;
        /// <summary>
        /// -1 means the count has not been fetched yet.
        /// </summary>
        private int itemCountCache = -1;
        private string summaryLabel;
        private bool hasSummary;
        private bool showAll;
        private string follow;
        private string onPageIndexChanged;
        private bool autoFocus = true;

        /// <summary>
        /// 构造函数，定义该控件的设计时初始属性。
        /// </summary>
        public Pager() {
            // The owner constructor chains here, so both constructors start with a width of 800.
            this.Width = 800;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
		public Pager(ITag owner): this() {
			Context = owner.Context;
			Root = owner.Root;
            // Marks this pager as created through an owner, which changes what InitScript sends.
            createdByOwner = true;
		}

        protected override string GetCssClass() {
            return cPager;
        }
        protected override string GetScriptTypeName() {
            return cPager;
        }

        /// <summary>
        /// Does work only while dataSource is null. Requires IPagerDataSource, else a
        /// ScriptTagException naming the type is thrown. The source gets the current request path
        /// as PageUrl, and a new PagerInfo is stored in session under "pi_" plus ClientID; if an
        /// entry was already there, its CreatedCount is added to the new one, so the count carries
        /// over between entries for the same client id.
        /// </summary>
        private void InitDataSource() {
            if (dataSource == null) {
                if (dataSourceObj != null) {
                    if (!typeof(IPagerDataSource).IsInstanceOfType(dataSourceObj)) {
                        throw new ScriptTagException(string.Format("<Pager> 的 DataSource ({0}) 没有实现 {1} 接口", dataSourceObj.GetType().Name, typeof(IPagerDataSource).Name));
                    }
                    dataSource = (IPagerDataSource)dataSourceObj;
                    dataSource.PageUrl = Context.HttpContext.Request.Path;
                    string cid = ClientID;
                    string skey = "pi_" + cid;
                    PagerInfo pi = new PagerInfo(context.Session, cid, dataSource);
                    PagerInfo ppi = (PagerInfo)context.Session[skey];
                    if (ppi != null) {
                        pi.CreatedCount += ppi.CreatedCount;
                    }
                    context.Session[skey] = pi;
                }
            }
        }
        /// <summary>
        /// Returns 0 without a data source; otherwise the count is fetched once and cached.
        /// </summary>
        internal int GetDataSourceItemCount() {
            InitDataSource();
            if (dataSource != null) {
                if (itemCountCache < 0) {
                    itemCountCache = dataSource.GetItemCount();
                }
                return itemCountCache;
            }
            return 0;
        }
        /// <summary>
        /// 获取数据
        /// </summary>
        internal object GetDataSourceFirstPageItemList() {
            return GetDataSourceFirstPageItemList(null);
        }
        /// <summary>
        /// Always invalidates the source cache first, then applies defaultDataOrder when one is
        /// given and the source implements IPagerDataSort. The number of items requested is
        /// pageSize, or with showAll -1 for sources implementing IPagerDataSourceSupportsShowAll
        /// and the full item count for others. Example: pageSize 20 without showAll calls
        /// GetItemList(0, 20).
        /// </summary>
        internal object GetDataSourceFirstPageItemList(DataOrder defaultDataOrder) {
            InitDataSource();
            if (dataSource != null) {
                dataSource.InvalidateCache();
                if (defaultDataOrder != null && dataSource is IPagerDataSort) {
                    ((IPagerDataSort)dataSource).SetOrders(new DataOrder[] { defaultDataOrder });
                }
                int pageCount = pageSize;
                if (showAll) {
                    if (dataSource is IPagerDataSourceSupportsShowAll) {
                        pageCount = -1;
                    }
                    else {
                        pageCount = GetDataSourceItemCount();
                    }
                }
                return dataSource.GetItemList(0, pageCount);
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// 初始化脚本
        /// </summary>
        protected override void InitScript() {
            base.InitScript();
            AddScriptProperty("target", target);
            AddScriptProperty("pageSize", pageSize, 10);
            AddScriptProperty("showItemCount", showItemCount, true);
            AddScriptProperty("numericButtonCount", numericButtonCount, 10);
            AddScriptProperty("showRefreshButton", showRefreshButton, Settings.GridPagerDefaultShowRefreshButton);
            AddScriptProperty("showGotoButton", showGotoButton, Settings.GridPagerDefaultShowGotoButton);
            AddScriptProperty("maxPageSize", maxPageSize, Settings.GridPagerDefaultMaxPageSize);
            AddScriptProperty("showAll", showAll, false);
            // Data properties are sent only when a DataSource was set; the item count call here
            // also runs InitDataSource and its session bookkeeping.
            if (dataSourceObj != null) {
                AddScriptProperty("itemCount", GetDataSourceItemCount(), 0);
                if (!createdByOwner) {
                    AddScriptProperty("itemList", GetDataSourceFirstPageItemList());
                }
                AddScriptProperty("hasSummary", hasSummary, false);
                AddScriptProperty("hasDataSource", true);
            }
            // Requires a source implementing IPagerDataSourceGetQueryParams, else a
            // ScriptException naming its type is thrown; a null result is sent as an empty
            // HashObject.
            if (saveQueryParams) {
                if (!(dataSourceObj is IPagerDataSourceGetQueryParams)) {
                    throw new ScriptException(dataSourceObj.GetType().Name + " 不支持 PagerSaveQueryParams=true");
                }
                object queryParams = ((IPagerDataSourceGetQueryParams)dataSourceObj).GetQueryParams();
                AddScriptProperty("queryParams", queryParams ?? new HashObject());
            }
            AddScriptProperty("summaryLabel", summaryLabel);
            AddScriptProperty("follow", follow);
            AddScriptProperty("autoFocus", autoFocus, true);
            AddScriptEvent("pageIndexChanged", onPageIndexChanged);
        }

        /// <summary>
        /// Write-only and internal; it only feeds the hasSummary script property, which is sent
        /// only together with a data source.
        /// </summary>
        internal bool HasSummary {
            set {
                this.hasSummary = value;
            }
        }
        /// <summary>
        /// 开始渲染
        /// </summary>
        protected override void BeginRender(HtmlTextWriter writer) {
            base.BeginRender(writer);
            // This div is closed in EndRender after the base end step.
            writer.WriteBeginDiv();
        }
        /// <summary>
        /// 结束渲染
        /// </summary>
        protected override void EndRender(HtmlTextWriter writer) {
            base.EndRender(writer);
            writer.WriteEndTag();
        }

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width {
            get { return this.Style.Width; }
            set { this.Style.Width = value; }
        }
        /// <summary>
        /// 每页显示行数
        /// </summary>
        public int PageSize {
            get { return pageSize; }
            set {
                pageSize = value;
            }
        }
        /// <summary>
        /// 数据源
        /// </summary>
        public object DataSource {
            get { return dataSourceObj; }
            set {
                // Only stored here; it is checked on first use by InitDataSource, and a new value
                // set after that does not replace the already resolved dataSource.
                dataSourceObj = value;
            }
        }
        /// <summary>
        /// 绑定对象。默认为当前父控件，如果父控件不是数据库的话
        /// </summary>
        public string Target {
            get { return target; }
            set {
                target = value;
            }
        }
        /// <summary>
        /// 显示条目总数。默认为真
        /// </summary>
        public bool ShowItemCount {
            get { return showItemCount; }
            set {
                showItemCount = value;
            }
        }

		/// <summary>
		/// NumericButtonCount
		/// </summary>
		public int NumericButtonCount {
			get { return numericButtonCount; }
			set {
                numericButtonCount = value;
			}
		}
        public bool ShowRefreshButton {
            get { return showRefreshButton; }
            set {
                showRefreshButton = value;
            }
        }
        public bool ShowGotoButton {
            get { return showGotoButton; }
            set {
                showGotoButton = value;
            }
        }
        public int MaxPageSize {
            get { return maxPageSize; }
            set {
                maxPageSize = value;
            }
        }
        public bool ShowAll {
            get { return showAll; }
            set { showAll = value; }
        }
        public bool SaveQueryParams {
            get { return saveQueryParams; }
            set {
                saveQueryParams = value;
            }
        }
        public bool AutoFocus {
            get { return autoFocus; }
            set {
                autoFocus = value;
            }
        }
        /// <summary>
        /// 概要标签
        /// </summary>
        public string SummaryLabel {
            get { return summaryLabel; }
            set {
                summaryLabel = value;
            }
        }
        /// <summary>
        /// 跟随者
        /// </summary>
        public string Follow {
            get { return follow; }
            set {
                follow = value;
            }
        }
        /// <summary>
        /// XXOnIndexChanged
        /// </summary>
        public string OnPageIndexChanged {
            get { return onPageIndexChanged; }
            set {
                onPageIndexChanged = value;
            }
        }
    }
}
