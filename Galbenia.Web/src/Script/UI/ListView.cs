/*
 * A list control whose items are rendered client-side. InitScript hands the server properties to
 * the ListView script object. Rendering writes an outer div around the body, with optional pager
 * controls before and after it. BeginRender first computes the page size from the available width,
 * then renders the top pager; EndRender closes the div and renders the bottom pager. The pagers'
 * init scripts are registered after the list's own. Data controls added through AddControl are
 * passed to the script as create-parameter objects.
 */
using System;
using System.Collections.Generic;

using Galbenia.Collections;

namespace Galbenia.Web.Script.UI
{
    [ChildType(typeof(ListTemplate))]
    public class ListView : WebControl
    {
        public int PageSize
        {
            get { return this._pageSize; }
            set { this._pageSize = value; }
        }

        /// <summary>
        /// Hides the base Width with an integer pixel value stored on the style; 0 means not set,
        /// which DoCalculatePageSize treats as unknown.
        /// </summary>
        public new int Width
        {
            get { return base.Style.Width; }
            set { base.Style.Width = value; }
        }

        public new int Height
        {
            get { return base.Style.Height; }
            set { base.Style.Height = value; }
        }

        public int ItemWidth
        {
            get { return this._itemWidth; }
            set { this._itemWidth = value; }
        }

        public int DefaultRowCount
        {
            get { return _defaultRowCount; }
            set { _defaultRowCount = value; }
        }

        public int ItemHeight
        {
            get { return this._itemHeight; }
            set { this._itemHeight = value; }
        }

        public int ItemMargin
        {
            get { return this._itemMargin; }
            set { this._itemMargin = value; }
        }

        public PagerPosition Pager
        {
            get { return this._pagerPosition; }
            set { this._pagerPosition = value; }
        }

        public string DataKeyField
        {
            get { return this._dataKeyField; }
            set { this._dataKeyField = value; }
        }

        public object DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        public int PagerNumericButtonCount
        {
            get { return this._pagerNumericButtonCount; }
            set { this._pagerNumericButtonCount = value; }
        }
        
        public string OnChange
        {
            get { return this._onChange; }
            set { this._onChange = value; }
        }
        public string OnItemRendering
        {
            get { return this._onItemRendering; }
            set { this._onItemRendering = value; }
        }
        public string OnItemClick
        {
            get { return this._onItemClick; }
            set { this._onItemClick = value; }
        }

        public string OnAfterDataBind
        {
            get { return this._onAfterDataBind; }
            set { this._onAfterDataBind = value; }
        }

        protected override string GetCssClass()
        {
            return "UI_ListView";
        }

        protected override string GetScriptTypeName()
        {
            return "ListView";
        }

        protected override void InitScript()
        {
            Page.RegisterGalbeniaScriptResourceInclude("js/controlsEx.js");
            base.InitScript();
            AddScriptProperty("dataKeyField", DataKeyField);
            AddScriptProperty("itemMargin", ItemMargin, -1);
            AddScriptProperty("itemWidth", ItemWidth, 200);
            AddScriptProperty("itemHeight", ItemHeight, 300);
            AddScriptEvent("change", this.OnChange);
            AddScriptEvent("itemRendering", this._onItemRendering);
            AddScriptEvent("itemClick", this._onItemClick);
            AddScriptEvent("afterDataBind", this._onAfterDataBind);
            // _pager is set only by CreatePager during rendering, so it is null here when no pager
            // position was chosen or rendering has not yet created one. Without a pager the raw
            // data source is sent, and a paging source is rejected. With a pager, only its first
            // page of items is sent, along with the pager's id.
            if (_pager == null)
            {
                if (_dataSource is IPagerDataSource)
                {
                    throw new ScriptException(String.Format("只有翻页的ListView才支持 IPagerDataSource，请检查{0}数据源",ID));
                }
                AddScriptProperty("dataSource", _dataSource);
            }
            else
            {
                AddScriptProperty("pagerId", _pager.ID);
                AddScriptProperty("dataSource", _pager.GetDataSourceFirstPageItemList());
            }
            AddScriptProperty("controlScripts", this.GetControlsScripts());
        }

        private void DoCalculatePageSize()
        {

            // A zero row count or item width switches automatic sizing off, and PageSize keeps its
            // value.
            if (DefaultRowCount == 0 || ItemWidth == 0) return;

            int clientWidth = Width;
            if (clientWidth == 0)
            {
                // Falls back to the client width stored in the request context; text that does not
                // parse leaves 0, and sizing is skipped.
                int.TryParse(Context[Settings.ClientWidthContextName].ToString(), out clientWidth);
            }

            if (clientWidth == 0) return;


            // Items per row times rows, using integer division. Width 1000, ItemWidth 200 and the
            // default ItemMargin -1 give 1000 / 200 = 5 per row, and DefaultRowCount 2 makes
            // PageSize 10.
            PageSize = DefaultRowCount * (clientWidth / (ItemWidth + ItemMargin + 1));
        }

        public override void RegisterInitScript(HtmlTextWriter writer)
        {
            base.RegisterInitScript(writer);
            // Top pager first, then bottom; each is null when its position was not rendered.
            if (_pager2 != null)
            {
                _pager2.RegisterInitScript(writer);
            }
            if (_pager1 != null)
            {
                _pager1.RegisterInitScript(writer);
            }
        }
        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);

            // Computed before the top pager is created, so that pager receives the new PageSize.
            this.DoCalculatePageSize();

            // LeftAndRight is handled like TopAndBottom, producing a pager both above and below.
            if (_pagerPosition == PagerPosition.Top || _pagerPosition == PagerPosition.TopAndBottom
                || _pagerPosition == PagerPosition.LeftAndRight)
            {
                CreatePager(writer, "ListTopPager", "pager2");
                // CreatePager leaves the new pager in _pager; copying it out keeps the top one
                // after the bottom pager replaces _pager.
                _pager2 = _pager;
            }
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            // The body is rendered inside the div opened in BeginRender, and the bottom pager goes
            // after the div closes.
            this.InvokeBody(writer);
            writer.WriteEndTag();

            if (_pagerPosition == PagerPosition.Bottom || _pagerPosition == PagerPosition.TopAndBottom
                 || _pagerPosition == PagerPosition.LeftAndRight)
            {
                this.CreatePager(writer, "ListBottomPager", "pager1");
                _pager1 = _pager;
            }
        }

        public void AddControl(DataControl control)
        {
            this._controls.Add(control);
        }

        private object GetControlsScripts()
        {
            System.Collections.IList controlScripts = new System.Collections.ArrayList();
            IHashObject o;
            foreach (DataControl control in this._controls)
            {
                o = control.GetCreateParams();
                controlScripts.Add(o);
            }

            return controlScripts;
        }
        private void CreatePager(HtmlTextWriter writer, string cssClass, string id)
        {
            
            this._pager = CreatePager(this);
            this._pager.CssClass = cssClass;
            // Ids derive from the list's ID: list1 gives list1_pager2 for the top pager and
            // list1_pager1 for the bottom.
            this._pager.ID = ID + "_" + id;
            this._pager.DataSource = DataSource;
            this._pager.Target = ClientID;
            this._pager.PageSize = PageSize;
            this._pager.NumericButtonCount = PagerNumericButtonCount;
            // Rendered without its script; that script is registered later through
            // RegisterInitScript.
            this._pager.RenderTagWithoutScript(writer);
        }

        /// <summary>
        /// Subclasses can override this to supply a different pager type.
        /// </summary>
        protected virtual ListPager CreatePager(ListView view)
        {
            return new ListPager(view);
        }
        #region Fields

        private int _itemWidth = 200;

        private int _itemHeight = 300;

        private int _itemMargin = -1;

        private int _pagerNumericButtonCount = 10;

        private int _pageSize = 10;

        private PagerPosition _pagerPosition = PagerPosition.None;

        private readonly IList<DataControl> _controls = new List<DataControl>();

        private string _dataKeyField;

        private object _dataSource;

        private string _onChange;

        private string _onItemRendering;

        private string _onItemClick;

        private string _onAfterDataBind;

        private int _defaultRowCount;
        
        private ListPager _pager1;

        private ListPager _pager2;

        private ListPager _pager;

        #endregion

    }
}
