/*
 * Abstract base for list-style content controls that render rows from a data source, with an
 * optional top pager, bottom pager or both. A body render goes through RenderBody: the subclass
 * computes the page size, pagers are created from Pager, PageIndex is set, and DoRenderBody writes
 * the rows. GetPageDataSource and DoRowRendering are helpers for that step. GetPageDataSource
 * fetches the current page; DoRowRendering advances the row index, publishes rowData and rowIndex
 * into the context, and lets a server handler choose the row's CSS class. Row edits arriving
 * through IListView become calls on a DataAdapter, either the assigned instance or one created
 * from DataAdapterType.
 */
namespace Galbenia.Web.Script.Content
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Html;
    using Galbenia.Web.Script.UI;

    /// <summary>
    /// 定制型列表视图抽象类。
    /// </summary>
    public abstract class CustomListView : ContentControl, IUpdatePanel, IRowContainer, IListView, ICustomView
    {
        private string borderCssClass;
        private object dataSource;
        private DataAdapter dataAdapter;
        private Type dataAdapterType;
        private string dataKeyField;
        private bool readOnly;
        private string onRowModify;
        private string onRowDelete;
        private string onRowCommand;
        private string onChange;
        private string onRowChange;
        private PagerPosition pagerPosition = PagerPosition.None;

        
        
        
        /// <summary>
        /// A value of zero or less leaves each pager's own page size unchanged; see CreatePager.
        /// </summary>
        private int pagerPageSize;
        
        
        private bool pagerShowAll;
            
            

            private HAlign pagerAlign;
            private bool pagerAlignSetted;
            private bool pagerShowLink;
            /// <summary>
            /// Copied into each created pager as its numeric button count; defaults to 10.
            /// </summary>
            private int pagerNumericButtonCount = 10;

            /// <summary>
            /// pager1 is the bottom pager and pager2 the top one. pager refers to whichever
            /// CreatePager built last, which is the bottom one when both exist, because RenderBody
            /// creates the top pager first. That pager is used for paging data and for the client
            /// pagerId.
            /// </summary>
            private ContentPager pager1;
            private ContentPager pager2;
            private ContentPager pager;

        /// <summary>
        /// Query parameters from the last UpdatePage call; GetPageDataSource passes them to the
        /// pager when it fetches a page.
        /// </summary>
        private IHashObject queryParams;

        /// <summary>
        /// Filled by the pager's page fetch in GetPageDataSource and handed back to the caller by
        /// UpdatePage.
        /// </summary>
        private object pagerDataSummary;
        private int pageIndex;

        /// <summary>
        /// Set only by the Width setter, so CreatePager copies a width to the pagers only when one
        /// was explicitly given.
        /// </summary>
        private bool hasWidth;
        private static readonly object EventRowRendering = new object();

        protected string curRowCssClass;
        /// <summary>
        /// -1 before the first row. DoRowRendering increments it before use, so the first row sees
        /// 0.
        /// </summary>
        protected int curRowIndex = -1;

        /// <summary>
        /// 当更新页面时创建并由子类渲染行元素。行元素是必须包含 rowData 数据的最基本单位，是指
        /// <code>
        /// [
        ///     {
        ///         // 列1
        ///     },
        ///     {
        ///         // 列2
        ///     }
        /// ]
        ///     
        ///     或
        ///     
        /// [
        ///     [
        ///         // 列1
        ///     ],
        ///     [
        ///         // 列1
        ///     ]
        /// ]
        /// </code>
        /// 数组中的每一个“列对象”，或者说，数组中每一个元素被称为一行。
        /// 即，每一行对象都包含了 rowData 数据，由调用者根据相应的属性获取
        /// </summary>
        /// <param name="writer">用于输出 HTML 的 writer</param>
        /// <param name="rowData">行数据，每一行数据。该参数可能为 null</param>
        protected abstract void DoRenderRow(HtmlTextWriter writer, IHashObject rowData);

        /// <summary>
        /// 当更新页面时创建列表主体 HTML 或附加页面功能的 JS 脚本。
        /// </summary>
        /// <param name="writer"></param>
        protected abstract void DoRenderBody(HtmlTextWriter writer);

        /// <summary>
        /// 当需要列表数据显示分页器时需要首先计算页大小
        /// </summary>
        protected abstract void DoCalculatePageSize();

        /// <summary>
        /// The border CSS class serves as the control's CSS class.
        /// </summary>
        protected override string GetCssClass()
        {
            return borderCssClass;
        }

        protected override void InitScript()
        {
            base.InitScript();
            // Passes the client event handler names and the key field to the client script.
            // pagerId is added only if a pager already exists when this runs.
            AddScriptEvent("rowModify", onRowModify);
            AddScriptEvent("rowDelete", onRowDelete);
            AddScriptEvent("rowCommand", onRowCommand);
            AddScriptEvent("change", onChange);
            AddScriptEvent("rowChange", onRowChange);
            AddScriptProperty("dataKeyField", dataKeyField);
            if (pager != null)
            {
                AddScriptProperty("pagerId", pager.ID);
            }
        }

        /// <summary>
        /// Uses the assigned DataAdapter instance if there is one; otherwise each call creates a
        /// new instance from DataAdapterType. The adapter is initialised with a parameter converter
        /// named rowData and the control's context, then given the row data. Null comes back when
        /// neither is set, and every caller then does nothing.
        /// </summary>
        private DataAdapter GetDataAdapter(IHashObject rowData)
        {
            DataAdapter dataAdapter = null;

            if (this.dataAdapter != null)
            {
                dataAdapter = this.dataAdapter;
            }
            else if (dataAdapterType != null)
            {
                // A type that does not derive from DataAdapter is rejected before construction.
                // Activator.CreateInstance also needs a public parameterless constructor.
                if (!dataAdapterType.IsSubclassOf(typeof(DataAdapter)))
                {
                    throw new InvalidOperationException(dataAdapterType.Name + " 没有从 DataEntity 继承");
                }

                dataAdapter = (DataAdapter)Activator.CreateInstance(dataAdapterType);
            }

            if (dataAdapter != null)
            {
                JavaScriptSerializer serializer = JavaScriptSerializer.CreateInstance();
                dataAdapter.Init(new ParamsConverter(serializer, "rowData"), context);
                dataAdapter.SetData(rowData);
            }

            return dataAdapter;
        }

        #region IListView 成员

        void IListView.AddRow(IHashObject rowData)
        {
            DataAdapter dataAdapter = GetDataAdapter(rowData);
            if (dataAdapter != null)
            {
                dataAdapter.Insert();
            }
        }

        void IListView.RenderRow(HtmlTextWriter writer, IHashObject rowData)
        {
            // Runs the same sequence as one row of a body render: InvokeBody, then DoRowRendering
            // to advance the index and publish the context, then the subclass's row output.
            InvokeBody(writer);
            DoRowRendering(rowData);
            DoRenderRow(writer, rowData);
        }

        void IListView.ModifyRow(IHashObject rowData)
        {
            DataAdapter dataAdapter = GetDataAdapter(rowData);
            if (dataAdapter != null)
            {
                dataAdapter.Update();
            }
        }

        void IListView.ExecuteRowCommand(object keyValue, string command, IHashObject rowData)
        {
            // A missing row payload becomes an empty hash so the key can still be stored. Any
            // value already under DataKeyField is overwritten with keyValue.
            if (rowData == null)
            {
                rowData = new HashObject();
            }
            rowData[dataKeyField] = keyValue;

            DataAdapter dataAdapter = GetDataAdapter(rowData);
            if (dataAdapter != null)
            {
                dataAdapter.ExecuteCommand(command);
            }
        }

        void IListView.DeleteRow(object keyValue, IHashObject otherParams)
        {
            // The caller's otherParams hash is reused as the row data, so the key value is written
            // into it.
            IHashObject rowData = otherParams ?? new HashObject();
            rowData[dataKeyField] = keyValue;

            DataAdapter dataAdapter = GetDataAdapter(rowData);
            if (dataAdapter != null)
            {
                dataAdapter.Delete();
            }
        }

        void IListView.UpdatePage(HtmlTextWriter listViewWriter, HtmlTextWriter pagerWriter,
            IHashObject queryParams, int pageIndex, out object pagerDataSummary)
        {
            // The query parameters must be stored before RenderBody, because GetPageDataSource
            // reads them when the pager fetches the page.
            this.queryParams = queryParams;
            RenderBody(listViewWriter, pageIndex);
            // Read after RenderBody, because the page fetch during rendering is what sets the
            // summary.
            pagerDataSummary = this.pagerDataSummary;

            if (pager != null)
            {
                // The pager is rendered into its own writer with the same page index as the list.
                pager.RenderBody(pagerWriter, pageIndex);
            }
        }
        #endregion

        #region ICustomView 成员

        void ICustomView.RenderBody(HtmlTextWriter writer)
        {
            // A plain body render always starts at page 0.
            RenderBody(writer, 0);
        }

        public bool HasPager
        {
            get { return pagerPosition != PagerPosition.None; }
        }

        #endregion

        private void RenderBody(HtmlTextWriter writer, int pageIndex)
        {
            // Order matters. A page size set by DoCalculatePageSize reaches the pagers only
            // because they are created afterwards. The pagers and PageIndex must be in place
            // before DoRenderBody, because GetPageDataSource pages through them.
            DoCalculatePageSize();
            InvokeBody(writer);
            CreateTopPagger();
            CreateBottomPagger();
            this.PageIndex = pageIndex;
            DoRenderBody(writer);
        }

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// Returns the rows to render. Without a pager this is the whole DataSource; with one, it
        /// is the page the pager returns for the stored query parameters and page index. A
        /// DataTable is unwrapped to its Rows; any other value must be an ICollection, or a
        /// ScriptException is thrown. A null DataSource returns null with a row count of 0.
        /// </summary>
        protected ICollection GetPageDataSource()
        {
            object dataSource = this.dataSource;
            ICollection ic = null;
            int rowCount = 0;

            if (this.dataSource != null)
            {
                if (pager != null)
                {
                    dataSource = pager.GetDataSourcePageItemList(queryParams, pager.GetPageIndex(pageIndex), out this.pagerDataSummary);
                }

                if (dataSource is System.Data.DataTable)
                {
                    dataSource = ((System.Data.DataTable)dataSource).Rows;
                }
                else if (!(dataSource is ICollection))
                {
                    // A value that is a pager data source but not a collection gets a message
                    // asking for Pager="Bottom"; any other type gets the ICollection message.
                    string message = (dataSource is IPagerDataSource) ?
                        "DataSource 类型“{0}”是分页器的数据源，请指定 Pager=\"Bottom\"" :
                        "DataSource 的值类型“{0}”没有实现 ICollection";

                    throw new ScriptException(string.Format(message, dataSource.GetType().Name));
                }

                ic = (ICollection)dataSource;
                rowCount = ic.Count;
            }

            // With a pager, rowCount counts only the rows of the fetched page, not the whole
            // source.
            Context["rowCount"] = rowCount;
            return ic;
        }

        public DataAdapter DataAdapter
        {
            get { return dataAdapter; }
            set { dataAdapter = value; }
        }

        public Type DataAdapterType
        {
            get { return dataAdapterType; }
            set { dataAdapterType = value; }
        }

        public string DataKeyField
        {
            get { return dataKeyField; }
            set { dataKeyField = value; }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        internal bool NeedClientScript
        {
            // A read-only list needs no client script, so it reports a null ClientID.
            get { return !readOnly; }
        }

        public override string ClientID
        {
            get { return NeedClientScript ? base.ClientID : null; }
        }

        public string Width
        {
            get { return Style.WidthWithUnit; }
            set
            {
                // Recorded so CreatePager knows a width was explicitly set and can copy it to the
                // pager.
                hasWidth = true;
                Style.WidthWithUnit = value;
            }
        }

        public string Height
        {
            get { return Style.HeightWithUnit; }
            set { Style.HeightWithUnit = value; }
        }

        public string BorderCssClass
        {
            get { return borderCssClass; }
            set { borderCssClass = value; }
        }

        public ScrollBars ScrollBars
        {
            // Write-only: reading throws, and setting maps the value onto CSS overflow styles.
            get { throw new InvalidOperationException("ScrollBars 只读"); }
            set
            {
                // Values other than these three cases leave the existing overflow styles
                // untouched.
                switch (value)
                {
                    case ScrollBars.Vertical:
                        Style["overflow-y"] = "auto";
                        break;
                    case ScrollBars.Horizontal:
                        Style["overflow-x"] = "auto";
                        break;
                    case ScrollBars.Both:
                        Style.Overflow = "auto";
                        break;
                }
            }
        }

        public string OnRowModify
        {
            get { return onRowModify; }
            set { onRowModify = value; }
        }

        public string OnRowDelete
        {
            get { return onRowDelete; }
            set { onRowDelete = value; }
        }

        public string OnRowCommand
        {
            get { return onRowCommand; }
            set { onRowCommand = value; }
        }

        #region IRowContainer 成员

        object IRowContainer.CurRowIndex
        {
            get { return curRowIndex; }
        }

        object IRowContainer.CurRowData
        {
            get { return curRowData; }
        }
        private object curRowData;

        private void InitContext(object rowData)
        {
            // The row is kept in curRowData for IRowContainer and wrapped as context rowData
            // alongside rowIndex, so later lookups through the context see the current row.
            this.curRowData  = rowData;
            context["rowData"] = new ContextRowData(rowData);
            context["rowIndex"] = this.curRowIndex;
        }
        #endregion

        protected void DoRowRendering(object rowData)
        {
            // Incrementing before publishing makes the first row's index 0. Nothing here resets
            // the counter, so it keeps counting across calls on the same instance.
            curRowIndex++;
            InitContext(rowData);

            // Cleared for each row so a class chosen by the handler for one row does not carry
            // into the next.
            curRowCssClass = null;

            // curRowIndex 从 0 开始    
            if (HasServerEvents())
            {
                RowRenderingEventHandler e = ServerEvents[EventRowRendering] as RowRenderingEventHandler;
                if (e != null)
                {
                    RowRenderingEventArgs args = new RowRenderingEventArgs(rowData, curRowIndex);
                    e(this, args);
                    // A non-empty RowTextCssClass from the handler takes precedence over the odd
                    // and even classes in GetRowCssClass.
                    curRowCssClass = args.RowTextCssClass;
                }
            }
        }

        public event RowRenderingEventHandler OnServerRowRendering
        {
            add { ServerEvents.AddHandler(EventRowRendering, value); }
            remove { ServerEvents.RemoveHandler(EventRowRendering, value); }
        }

        public PagerPosition Pager
        {
            get { return pagerPosition; }
            set { pagerPosition = value; }
        }

        public int PagerPageSize
        {
            get { return pagerPageSize; }
            set { pagerPageSize = value; }
        }

        public bool PagerShowAll
        {
            get { return pagerShowAll; }
            set
            {
                // Turning ShowAll off again does not set Pager back to None.
                if (value && pagerPosition == PagerPosition.None)
                {
                    // 显示全部数据时必须添加分页器控件
                    pagerPosition = PagerPosition.Bottom;
                }
                pagerShowAll = value;
            }
        }

        public bool PagerShowLink
        {
            get { return pagerShowLink; }
            set { pagerShowLink = value; }
        }

        public int PagerNumericButtonCount
        {
            get { return pagerNumericButtonCount; }
            set { pagerNumericButtonCount = value; }
        }

        public HAlign PagerAlign
        {
            get { return pagerAlign; }
            set
            {
                // Recorded so CreatePager only overrides the pager's own alignment when PagerAlign
                // was assigned.
                pagerAlignSetted = true;
                pagerAlign = value;
            }
        }

        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        protected ContentPager CreateTopPagger()
        {
            // Top, TopAndBottom and LeftAndRight each get a top pager. Each call builds a new
            // pager and replaces both pager2 and pager.
            if (pagerPosition == PagerPosition.Top ||
                pagerPosition == PagerPosition.TopAndBottom ||
                pagerPosition == PagerPosition.LeftAndRight)
            {
                pager2 = CreatePager("ContentPagerTop", "pager2");
            }
            return pager2;
        }

        protected void CreateThenRenderTopPagger(HtmlTextWriter writer)
        {
            CreateTopPagger();
            if (pager2 != null)
            {
                // Only the markup is written here; the pager's init script is emitted later by
                // RegisterInitScript.
                this.pager2.RenderTagWithoutScript(writer);
            }
        }

        protected ContentPager CreateBottomPagger()
        {
            // Bottom, TopAndBottom and LeftAndRight each get a bottom pager. Each call builds a
            // new pager and replaces both pager1 and pager.
            if (pagerPosition == PagerPosition.Bottom ||
                pagerPosition == PagerPosition.TopAndBottom ||
                pagerPosition == PagerPosition.LeftAndRight)
            {
                pager1 = CreatePager("ContentPagerBottom", "pager1");
            }
            return pager1;
        }

        protected void RenderBottomPagger(HtmlTextWriter writer)
        {
            if (pager1 != null)
            {
                this.pager1.RenderTagWithoutScript(writer);
            }
        }

        private ContentPager CreatePager(string cssClass, string id)
        {
            this.pager = new ContentPager(this);
            this.pager.CssClass = cssClass;
            // IDs derive from the list's ID: for example, a list with ID Grid1 gets Grid1_pager1
            // for the bottom pager and Grid1_pager2 for the top. Target points the pager back at
            // the list.
            this.pager.ID = ID + "_" + id;
            this.pager.DataSource = DataSource;
            this.pager.Target = ID;

            if (hasWidth)
            {
                string width = Width;
                if (width != "100%")
                {
                    //  当列表的宽度是“100%”时不需要设置分页器
                    this.pager.Style.WidthWithUnit = width;
                }
            }

            // A page size of zero or less keeps the pager's own default.
            if (this.pagerPageSize > 0)
            {
                this.pager.PageSize = this.pagerPageSize;
            }

            // ShowLink, NumericButtonCount and ShowAll are always copied, whether or not they were
            // assigned.
            this.pager.ShowAll = this.pagerShowAll;
            this.pager.ShowLink = this.pagerShowLink;
            this.pager.NumericButtonCount = this.pagerNumericButtonCount;

            if (pagerAlignSetted)
            {
                this.pager.Align = this.pagerAlign;
            }

            if (pagerShowAll)
            {
                // 显示全部数据时不需要分页器
                this.pager.Visible = false;
            }

            return pager;
        }

        public override void RegisterInitScript(HtmlTextWriter writer)
        {
            // After the list's own init script, the top pager's script is registered before the
            // bottom pager's.
            base.RegisterInitScript(writer);

            if (pager2 != null)
            {
                pager2.RegisterInitScript(writer);
            }

            if (pager1 != null)
            {
                pager1.RegisterInitScript(writer);
            }
        }

        protected void RenderRowDataKeyValue(HtmlTextWriter writer, object rowData)
        {
            // _isRow marks the element as a row. _key carries the row's key text and is written
            // only when DataKeyField is set.
            writer.WriteAttribute("_isRow", true);

            if (!string.IsNullOrEmpty(DataKeyField))
            {
                string rowDataKeyValue = ContentTag.GetRowDataText(rowData, DataKeyField);
                writer.WriteAttribute("_key", rowDataKeyValue);
            }
        }

        protected string GetRowCssClass(string defaultCssClass, string evenRowCssClass)
        {
            if (!string.IsNullOrEmpty(curRowCssClass))
            {
                return curRowCssClass;
            }

            // Indexes 1, 3, 5 and so on count as even because rows are numbered from 0. For
            // example, curRowIndex 3 is the fourth row and gets evenRowCssClass when that class is
            // non-empty; otherwise defaultCssClass is used.
            bool isEvenRow = (this.curRowIndex % 2) == 1;
            return isEvenRow && !string.IsNullOrEmpty(evenRowCssClass) ?
                evenRowCssClass : defaultCssClass;
        }

        public int CurRowIndex
        {
            get { return curRowIndex; }
        }

        public string OnChange
        {
            get { return onChange; }
            set { onChange = value; }
        }

        public string OnRowChange
        {
            get { return onRowChange; }
            set { onRowChange = value; }
        }
    }
}
