/*
 * Renders a server-side numeric pager for content lists and serves page slices from a pluggable
 * data source. DataSource is resolved on first use by InitDataSource into an IPagerDataSource
 * switched to server-binding mode, and both the item count and the page-slice query go through it.
 * On a full request EndRender reads a 1-based page number from a query-string key built from
 * Target, then draws the previous, numeric and next buttons. GetDataSourcePageItemList returns one
 * page of items plus an optional summary. The item count is fetched once per instance and cached,
 * so later changes in the source are not counted again.
 */
using System;
using System.Collections.Generic;

using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.Content {
    /// <summary>
    /// 分页器
    /// </summary>
    public class ContentPager : ContentControl {
        private const string cContentPager = "ContentPager";
        private const string cButtonCssClass = "ContentPagerButton";
        private int pageSize = 10;
        private object dataSourceObj;
        private IPagerDataSource dataSource;
        private string target;
        private bool showItemCount = true;
        private bool showAll;
        private bool showLink;
        /// <summary>
        /// -1 marks the count as not yet fetched; any non-negative value is reused by
        /// GetDataSourceItemCount.
        /// </summary>
        private int itemCountCache = -1;
        /// <summary>
        /// Size of the numeric button window; the NumericButtonCount setter keeps it at 2 or more.
        /// </summary>
        private int numericButtonCount = 10;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ContentPager() { }
        /// <summary>
        /// Takes Context and Root from the owning tag, so the pager works in the owner's request
        /// and page tree.
        /// </summary>
        internal ContentPager(ITag owner)
            : this() {
            Context = owner.Context;
            Root = owner.Root;
        }

        protected override string GetCssClass() {
            return cContentPager;
        }
        protected override string GetScriptTypeName() {
            return cContentPager;
        }

        /// <summary>
        /// Does work only while dataSource is null, so after the first successful call it returns
        /// at once. The raw object must implement both IPagerDataSource and
        /// IPagerDataSourceServerBinding, otherwise a ScriptTagException naming its type is thrown;
        /// on success server binding is switched on. A null DataSource leaves dataSource null,
        /// which the callers treat as no data.
        /// </summary>
        private void InitDataSource() {
            if (dataSource == null) {
                if (dataSourceObj != null) {
                    if (!(dataSourceObj is IPagerDataSource) || !(dataSourceObj is IPagerDataSourceServerBinding)) {
                        throw new ScriptTagException(
                            string.Format("<Pager> 的 DataSource ({0}) 必须实现 IPagerDataSource 及 IPagerDataSourceModeSetter 接口",
                                dataSourceObj.GetType().Name)
                        );
                    }
                    dataSource = (IPagerDataSource)dataSourceObj;
                    ((IPagerDataSourceServerBinding)dataSource).SetServerBinding(true);
                }
            }
        }
        /// <summary>
        /// Returns 0 when there is no data source; otherwise the source is asked for its count only
        /// on the first call.
        /// </summary>
        private int GetDataSourceItemCount() {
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
        /// pageIndex is 0-based. For a PagerDataSource a params converter and the optional query
        /// parameters are applied before fetching. Page 0 invalidates the source cache, so going
        /// back to the first page re-reads the data. Example: pageIndex 3 with pageSize 10 asks for
        /// up to 10 items starting at offset 30. summary stays null unless the source implements
        /// ISqlPagerDataGetSummary.
        /// </summary>
        internal object GetDataSourcePageItemList(IHashObject queryParams, int pageIndex, out object summary) {
            InitDataSource();
            summary = null;
            if (dataSource != null) {
                if (dataSource is PagerDataSource) {
                    PagerDataSource pagerDataSource = (PagerDataSource)dataSource;
                    //设置转换器（可以传递自定义对象）
                    JavaScriptSerializer jser = JavaScriptSerializer.CreateInstance();
                    pagerDataSource.SetObjectConverter(new ParamsConverter(jser, "queryParams"));
                    if (queryParams != null) { //设置检索条件
                        pagerDataSource.SetQueryParams(queryParams);
                    }
                }
                if (dataSource is IPagerDataSourceServerBinding) {
                    ((IPagerDataSourceServerBinding)dataSource).SetShowAll(showAll);
                }

                if (pageIndex == 0) {
                    dataSource.InvalidateCache();
                }
                object itemList = dataSource.GetItemList(pageIndex * pageSize, pageSize);
                if (dataSource is ISqlPagerDataGetSummary) {
                    summary = ((ISqlPagerDataGetSummary)dataSource).GetSummary();
                }
                return itemList;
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
            // The target id is turned into its client id for the script side.
            AddScriptProperty("target", GetClientID(target));
            // dataSource is set only by InitDataSource, so this branch depends on a count or page
            // fetch having run earlier on this instance.
            if(dataSource is IPagerDataSourceServerBinding) {
                AddScriptProperty("queryParams", ((IPagerDataSourceServerBinding)dataSource).GetQueryParams());
            }
        }
        /// <summary>
        /// 开始渲染
        /// </summary>
        protected override void BeginRender(HtmlTextWriter writer) {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }
        /// <summary>
        /// Reads the page only on full requests; the query-string value is 1-based and is converted
        /// to 0-based. Example: "__Page_list=3" gives 2. Missing, non-numeric, zero or negative
        /// values fall back to defaultValue.
        /// </summary>
        internal int GetPageIndex(int defaultValue) {
            if (context.IsFullRequest) {
                string qsName = GetPageQueryStringName();
                string qs = context.Request.QueryString[qsName];
                int pi;
                if (qs != null && int.TryParse(qs, out pi) && pi >= 1) {
                    return pi - 1;
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// 结束渲染
        /// </summary>
        protected override void EndRender(HtmlTextWriter writer) {
            base.EndRender(writer);
            // The body is written after the base end step and before the div opened in BeginRender
            // is closed.
            RenderBody(writer, GetPageIndex(0));
            writer.WriteEndTag();
        }
        internal void RenderBody(HtmlTextWriter writer, int pageIndex) {
            int itemCount = GetDataSourceItemCount();
            // pageCount is ceiling(itemCount / pageSize), or 1 when showAll is on; with one page
            // or fewer nothing is written at all. Example: 95 items and pageSize 10 give 10 pages.
            int pageCount = !showAll ? (int)Math.Ceiling((decimal)itemCount / (decimal)pageSize) : 1;
            if (pageCount <= 1) {
                return;
            }
            if (showItemCount) {
                writer.WriteBeginSpan();
                writer.WriteClassAttribute(cContentPager + "ItemCount");
                writer.WriteText("共" + itemCount + "条");
                writer.WriteEndTag();
            }
            // Previous is enabled only above the first page, and next only below the last.
            RenderPrevNext(writer, "&lt;&lt;", "上一页", pageIndex - 1, pageIndex > 0);
            // Integer division snaps the window to a block of numericButtonCount pages. Example:
            // pageIndex 13 with numericButtonCount 10 gives r = 10, so buttons [11] to [20] are
            // drawn, capped at pageCount; the current page is drawn as a disabled span with the
            // LinkCurr class.
            int r = pageIndex / numericButtonCount * numericButtonCount;
            int end = Math.Min(r + numericButtonCount, pageCount);
            for (int i = r; i < end; i++) {
                RenderButton(writer, "[" + (i + 1) + "]", null, i, i != pageIndex, cContentPager + "LinkCurr");
            }
            RenderPrevNext(writer, "&gt;&gt;", "下一页", pageIndex + 1, pageIndex < pageCount - 1);
        }
        private void RenderPrevNext(HtmlTextWriter writer, string text, string hint, int pageIndex, bool canDo) {
            RenderButton(writer, text, hint, pageIndex, canDo, cContentPager + "LinkDisabled");
        }
        /// <summary>
        /// An enabled button becomes an anchor carrying its target page in a _pageIndex attribute;
        /// a disabled one becomes a span with both the button class and disabledCssClass.
        /// </summary>
        private void RenderButton(HtmlTextWriter writer, string text, string hint, int pageIndex, bool canDo, string disabledCssClass) {
            if (canDo) {
                A a = new A(GetPageLink(pageIndex), text, null, hint, cButtonCssClass);
                a["_pageIndex"] = pageIndex.ToString();
                a.Render(writer);
            }
            else {
                writer.WriteBeginSpan();
                writer.WriteClassAttribute(cButtonCssClass + " " + disabledCssClass);
                writer.WriteText(text);
                writer.WriteEndTag();
            }
        }
        /// <summary>
        /// Example: target "list" gives "__Page_list", while target "grid" gives just "__Page".
        /// GetPageIndex and GetPageLink both use this key, so the links and the reader stay in
        /// step.
        /// </summary>
        private string GetPageQueryStringName() {
            return "__Page" + (target == "grid" ? null : "_" + target);
        }
        /// <summary>
        /// Without ShowLink the href is the no-op "javascript:;". Otherwise the link keeps the
        /// current request parameters, or the query string when RequestParams is null, and sets
        /// this pager's key to pageIndex + 1, the 1-based form GetPageIndex reads.
        /// </summary>
        private string GetPageLink(int pageIndex) {
            if(!showLink) {
                return "javascript:;";
            }
            IDictionary<string, object> dict = context.RequestParams;
            if (dict == null) {
                dict = new Dictionary<string, object>();
                System.Collections.Specialized.NameValueCollection qs = context.Request.QueryString;
                foreach (string key in qs) {
                    dict[key] = qs[key];
                }
            }
            dict[GetPageQueryStringName()] = pageIndex + 1;
            return '?' + InternalUtils.DictionaryToQueryString(dict);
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
        /// 一页显示所有。默认为假
        /// </summary>
        public bool ShowAll {
            get { return showAll; }
            set { showAll = value; }
        }
        /// <summary>
        /// 生成链接。默认为假
        /// </summary>
        public bool ShowLink {
            get { return showLink; }
            set { showLink = value; }
        }
        /// <summary>
        /// 数字按钮数
        /// </summary>
        public int NumericButtonCount {
            get { return numericButtonCount; }
            set {
                // Values below 2 are rejected with a ScriptException.
                if (value < 2) {
                    throw new ScriptException("值必须 >= 2");
                }
                this.numericButtonCount = value;
            }
        }
        /// <summary>
        /// 水平对齐
        /// </summary>
        public HAlign Align {
            // Align maps straight onto the style's text alignment.
            get { return this.Style.TextAlign; }
            set { this.Style.TextAlign = value; }
        }
    }
}
