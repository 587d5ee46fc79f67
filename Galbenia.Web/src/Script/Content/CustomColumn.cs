/*
 * Base for grid columns. When its tag is processed, a column looks up its parent GridView and adds
 * itself to it. The grid then calls RenderHeader for the header cell and RenderText for each row's
 * cell. Header and cell alignment fall back to overridable defaults until HeaderAlign or TextAlign
 * is assigned, which the *Setted flags record. A server-side handler can replace a cell's CSS
 * class row by row, and AssignTo copies layout settings onto another column.
 */
namespace Galbenia.Web.Script.Content
{
    using Galbenia.Web.Ajax;
    using Galbenia.Web.Html;

    public abstract class CustomColumn : ContentTag
    {
        public delegate void ColumnRenderingEventHandler(object sender, ColumnRenderingEventArgs e);
        /// <summary>
        /// Key under which OnServerRendering handlers are stored in and read from ServerEvents.
        /// </summary>
        private static readonly object EventColumnRendering = new object();

        protected GridView gridView;
        private string caption;
        private string width;
        private HAlign headerAlign = HAlign.Left;
        private HAlign textAlign = HAlign.Left;
        private VAlign textVAlign = VAlign.Middle;
        private bool noWrap;
        /// <summary>
        /// -1 means not yet computed; VisibleIndex fills it on first read and then keeps it.
        /// </summary>
        private int visibleIndex = -1;
        private string name;
        /// <summary>
        /// Becomes true once HeaderAlign is assigned, even to Left. While false, GetHeaderAlign
        /// uses the default and AssignTo skips the header alignment.
        /// </summary>
        private bool headerAlignSetted;
        private bool textAlignSetted;
        private string hintMenu;

        protected CustomColumn() { }

        internal CustomColumn(GridView gridView)
        {
            this.gridView = gridView;
        }

        public override void DoTag(HtmlTextWriter writer)
        {
            // The lookup result is used without a null check, so the column tag must sit inside a
            // GridView.
            gridView = GetParent<GridView>();
            gridView.AddColumn(this);
        }

        internal void RenderHeader(HtmlTextWriter writer, string headerCssClass)
        {
            writer.WriteBeginTd();
            // A null or empty header class falls back to GridViewHeader.
            writer.WriteClassAttribute(string.IsNullOrEmpty(headerCssClass) ?
                "GridViewHeader" : headerCssClass);
            writer.WriteWidthAttribute(width);
            writer.WriteAlignAttribute(GetHeaderAlign());

            DoRenderHeaderContent(writer);
            writer.WriteEndInlineTag();
        }

        protected virtual void DoRenderHeaderContent(HtmlTextWriter writer)
        {
            // An empty caption writes a non-breaking space so the header cell is not empty.
            writer.WriteText(string.IsNullOrEmpty(caption) ? "&nbsp;" : caption);
        }

        public event ColumnRenderingEventHandler OnServerRendering
        {
            add { ServerEvents.AddHandler(EventColumnRendering, value); }
            remove { ServerEvents.RemoveHandler(EventColumnRendering, value); }
        }

        /// <summary>
        /// 呈现单元格元素
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="renderWidth"></param>
        /// <param name="textCssClass"></param>
        internal void RenderText(HtmlTextWriter writer, object rowData, bool renderWidth, string textCssClass)
        {
            writer.WriteBeginTd();

            // The grid-supplied cell class is joined with this column's own CssClass before any
            // handler sees it.
            string cssClass = HtmlUtils.JoinCssClass(textCssClass, CssClass);

            if (HasServerEvents())
            {
                ColumnRenderingEventHandler e = ServerEvents[EventColumnRendering] as ColumnRenderingEventHandler;
                if (e != null)
                {
                    // The handler gets the row data, the grid's current row index and the joined
                    // class. Whatever it leaves in TextCssClass becomes the cell's class, even if
                    // empty.
                    ColumnRenderingEventArgs args = new ColumnRenderingEventArgs(rowData, gridView.CurRowIndex, cssClass);
                    e(this, args);
                    cssClass = args.TextCssClass;
                }
            }
            writer.WriteClassAttribute(cssClass);

            // Width is written only when the caller passes renderWidth.
            if (renderWidth)
            {
                writer.WriteWidthAttribute(this.Width);
            }
            writer.WriteAlignAttribute(GetTextAlign());
            writer.WriteVAlignAttribute(this.textVAlign);
            if (noWrap)
            {
                writer.WriteAttribute("nowrap", noWrap);
            }

            // The cell content is written after all td attributes and before the cell is closed.
            Render(writer);
            writer.WriteEndTag();
        }

        protected virtual string GetHeaderAlign()
        {
            // For example, if HeaderAlign was never assigned, this returns GetDefaultHeaderAlign,
            // which is center. After HeaderAlign = HAlign.Left it returns the string for Left,
            // even though Left is also the field's initial value.
            return headerAlignSetted ? HtmlTextWriter.HAlignToString(headerAlign) : GetDefaultHeaderAlign();
        }

        protected string GetTextAlign()
        {
            return textAlignSetted ? HtmlTextWriter.HAlignToString(textAlign) : GetDefaultTextAlign();
        }

        /// <summary>
        /// 初始化列标题 align 属性的显示
        /// </summary>
        /// <returns></returns>
        protected virtual string GetDefaultHeaderAlign()
        {
            return "center";
        }

        /// <summary>
        /// 初始化列内容 align 属性的显示
        /// </summary>
        /// <returns></returns>
        protected virtual string GetDefaultTextAlign()
        {
            // Null means no align attribute by default; CheckBoxColumn overrides this with center.
            return null;
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public string Width
        {
            get { return width; }
            set { width = value; }
        }

        public HAlign HeaderAlign
        {
            get { return headerAlign; }
            set
            {
                headerAlign = value;
                headerAlignSetted = true;
            }
        }

        public HAlign TextAlign
        {
            get { return textAlign; }
            set
            {
                textAlign = value;
                textAlignSetted = true;
            }
        }

        public VAlign TextVAlign
        {
            get { return textVAlign; }
            set { textVAlign = value; }
        }

        public bool NoWrap
        {
            get { return noWrap; }
            set { noWrap = value; }
        }

        internal void SetGridView(GridView gridView)
        {
            this.gridView = gridView;
        }

        internal int VisibleIndex
        {
            get
            {
                // The index is looked up in the grid once and then cached, so later changes to the
                // grid's columns are not reflected. gridView must already be set here.
                if (visibleIndex < 0)
                {
                    visibleIndex = gridView.VisibleIndexOf(this);
                }
                return visibleIndex;
            }
        }

        public string Name
        {
            // An unset or empty name falls back to DataField.
            get { return string.IsNullOrEmpty(name) ? DataField : name; }
            set { name = value; }
        }

        public string HintMenu
        {
            get { return hintMenu; }
            set { hintMenu = value; }
        }

        /// <summary>
        /// Copies the data field, caption, width and vertical alignment every time, but horizontal
        /// alignments only when they were assigned. Otherwise the target keeps its own defaults, so
        /// a CheckBoxColumn target stays centred. NoWrap, Name, HintMenu and CssClass are not
        /// copied.
        /// </summary>
        internal void AssignTo(CustomColumn column)
        {
            column.DataField = DataField;
            column.Caption = Caption;
            column.Width = Width;
            if (headerAlignSetted)
            {
                column.HeaderAlign = HeaderAlign;
            }
            if (textAlignSetted)
            {
                column.TextAlign = TextAlign;
            }
            column.TextVAlign = TextVAlign;
        }
     }
}
