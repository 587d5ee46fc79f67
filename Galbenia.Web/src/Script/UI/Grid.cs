/*
 * Server-side grid control that writes the static HTML frame of a data grid (a header table, an
 * empty scrollable body div, an optional footer table and optional top and bottom pagers) and
 * hands the rest to a client script through script properties and event names. BeginRender chooses
 * a pager position, loads the saved grid configuration keyed by GUID and ConfigID, and writes the
 * top pager. EndRender lets columns be configured, reorders and indexes them, derives body width
 * and height, then writes the body and the bottom pager. The loaded configuration overrides column
 * captions, visibility, widths, display order and page size through the internal Get* helpers.
 * InitScript reads state that rendering computes, such as allColumnWidth, bands, pager and
 * showHScrollBar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galbenia.Web.Validation;
using Galbenia.Web.Validation.Validators;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Enumerating columns yields band columns (those with children) as well as leaf columns, which
    /// is why rendering, width sums and script parameters filter on HasChildren and Level.
    /// </summary>
    [ChildType( typeof(Column), TypeName = "Column")]
    public class Grid : WebControl
    {
        /// <summary>
        /// Used both as the CSS class and as the client script type name.
        /// </summary>
        private const string cGrid = "Grid";
        /// <summary>
        /// Pixel sizes added into the layout sums below; the vertical scroll bar width goes into
        /// GetAllColumnWidth and is taken back out of the allColumnWidth script property.
        /// </summary>
        private const int cFooterHeight = 21;
        private const int cVScrollBarWidth = 17;
        private const int cHScrollBarHeight = 17;
        /// <summary>
        /// Fallback page size when neither the row counts nor pagerPageSize give a usable value,
        /// and the default passed with defaultRowCount.
        /// </summary>
        private const int cDefaultPageSize = 10;
        private const int cDefaultRowNoColumnWidth = 40;
        private const int cDefaultGridHeaderHeight = 20;
        /// <summary>
        /// Default for mouseHoverTime and the default value passed with it to the script.
        /// </summary>
        private static int cDefaultMouseHoverTime = 200;

        /// <summary>
        /// When greater than zero, replaces defaultRowCount in the derived body height and in the
        /// pageSize script property.
        /// </summary>
        private int displayRowCount;
        private int configID;
        private int pagerPageSize;
        /// <summary>
        /// Sum of real column widths plus the row-number and scroll bar columns, set in EndRender
        /// before the body width is derived, because GetPixelWidth compares the available width
        /// against it.
        /// </summary>
        private int allColumnWidth;
        private int frozenColumnCount;
        private bool showFooter;
        private bool hideSelection;
        private bool allowSort;
        /// <summary>
        /// Reset to false at the start of EndRender and set true by GetPixelWidth when a Width is
        /// given, or when resizing is allowed; once true it adds the scroll bar height to
        /// NonBodyHeight and clips the header and footer bars.
        /// </summary>
        private bool showHScrollBar;
        private bool modifyOnly;
        private bool pagerShowAll;
        private bool pagerHasSummary;
        private bool needRowIndex;
        private bool autoWidth;
        private bool required;
        private bool useCustomRendering;
        private bool allowSubtotal;
        private bool allowCollection;
        /// <summary>
        /// Set by InitColumns when any column or band child has a name; when set, an automatic
        /// width is no longer capped at the columns' total width.
        /// </summary>
        private bool foundColumnExpand;
        private string onDrop;
        private string textColor;
        private string popupMenu;
        private string summaryText;
        private string pagerSummaryLabel;
        private string onSelectionBeforeChanged;
        private string onSelectionColumnChanged;
        private string onSelectionChanged;
        private string onBeforeDataBind;
        private string onAfterDataBind;
        private string onRowClick;
        private string onRowDblClick;
        private string onRowEnterPress;
        private string onRowKeyDown;
        private string onRowMouseHover;
        private string onBodyMouseOut;
        private string onChange;
        private string onGetRowNo;
        private string onGetLoadedItems;
        private string onCellBeginEdit;
        private string onRowRendering;
        private string onCellRendering;
        private string onNewRecord;
        private string onRowDeleting;
        private string onRowDeleted;
        private string onPagerPageBeforeChanged;
        private string onPagerBeforeSort;
        private string onNoPagerAfterSort;
        private string onFocusedColumnChanged;
        private string onSummaryLoaded;
        private string onSummaryChanged;
        private string onFocus;
        private string onContextMenu;
        private string onMultiSelecting;
        private string onMultiSelected;
        private string onPopuping;
        private string onAfterResetConfig;
        private string pagerInnerBlockID;
        private string primaryKey;
        private string dragField;
        /// <summary>
        /// Default sort built from the single column whose SortOrder is set; passed to the pager
        /// when fetching the first page of data.
        /// </summary>
        private DataOrder defultDataOrder;
        /// <summary>
        /// Stays null unless SaveConfig is true when BeginRender runs; every Get* helper falls back
        /// to declared values when it is null.
        /// </summary>
        private GridConfigData configData;
        /// <summary>
        /// pager1 is the bottom pager and pager2 the top one; pager holds whichever CreatePager
        /// made last, and AddDataSourceScript uses it to choose between paged and whole data.
        /// </summary>
        private Pager pager1;
        private Pager pager2;
        private Pager pager;
        /// <summary>
        /// Leaf column names in declared order, captured before sorting and sent to the script.
        /// </summary>
        private IList designColumnsDisplayOrder;
        /// <summary>
        /// List of _ScriptGridBand entries built by InitColumns and sent to the script.
        /// </summary>
        private object bands;
        /// <summary>
        /// Set by the ColumnExpand property as a one-element array and sent to the script.
        /// </summary>
        private object columnExpands;
        private object dataSource;
        private bool lazyPageItem;
        /// <summary>
        /// Read from Settings once per instance; values of 2 or less also serve as the margin that
        /// GetMarginSpace returns.
        /// </summary>
        private readonly int cGridSpace;
        private int defaultRowCount = 10;
        private int defaultRowHeight = Settings.GridDefaultRowHeight;
        private int minHeight = 50;
        /// <summary>
        /// -1 is the value passed as the default alongside maxRowCount.
        /// </summary>
        private int maxRowCount = -1;
        /// <summary>
        /// Zero or negative values read back as the 40-pixel default through RowNoColumnWidth; the
        /// script property is written only when a positive width was set.
        /// </summary>
        private int rowNoColumnWidth = -1;
        private int defaultColumnWidth = 85;
        private int maxPageSize = Settings.GridPagerDefaultMaxPageSize;
        private int pagerNumericButtonCount = 10;
        private int mouseHoverTime = cDefaultMouseHoverTime;
        /// <summary>
        /// Starts at one and is only raised, through SetMaxLevel; above one the header uses a
        /// colgroup and one row per level.
        /// </summary>
        private int maxHeaderLevel = 1;
        private bool autoHeight = false;
        private bool showHeader = true;
        private bool showRowNo = true;
        private bool showLines = true;
        private bool allowFilter = Settings.GridDefaultAllowFilter;
        private bool allowPopup = Settings.GridDefaultAllowPopup;
        private bool allowConfig = Settings.GridDefaultAllowConfig;
        private bool saveConfig = true;
        private bool allowFrozen = Settings.GridDefaultAllowFrozen;
        private bool allowResize = Settings.GridDefaultAllowResize;
        private bool showRowIndicator = Settings.GridDefaultShowRowIndicator;
        private bool allowCopy = Settings.GridDefaultAllowCopy;
        private bool allowDrag = false;
        private bool useCustomScrollBar = Settings.UseCustomScrollBar;
        private bool showPrintSummaryText = true;
        private bool showScrollBar = true;
        /// <summary>
        /// While true, any RowDeleteColumn is hidden during width summing and modifyOnly is not
        /// sent to the script.
        /// </summary>
        private bool readOnly = true;
        private bool autoPagerPageSize = Settings.GridDefaultAutoPagerPageSize;
        private bool autoDefaultRowCount = false;
        private bool pagerSaveQueryParams = Settings.GridDefaultSavedQueryParams;
        private bool pagerShowItemCount = true;
        private bool pagerShowGotoButton = Settings.GridPagerDefaultShowGotoButton;
        private bool pagerShowRefreshButton = Settings.GridPagerDefaultShowRefreshButton;
        private bool pagerDropDownNumericButton = Settings.GridPagerDropDownNumericButton;
        private bool gridUseColumnsDisplayOrder = Settings.GridUseColumnsDisplayOrder;
        private bool pagerAutoFocus = true;
        private bool strongFocus = true;
        private bool wordWrap = true;
        private bool useEvenRowColor = true;
        private bool useHoverRowColor = true;
        private bool useEvenHeaderColor = false;
        private string hoverRowColor = null;
        private string rowNoColumnCaption = Settings.GridRowNoColumnCaption;
        private string columnsDisplayOrder = null;
        /// <summary>
        /// None is turned into Bottom in BeginRender when the data source is an IPagerDataSource.
        /// </summary>
        private PagerPosition pagerPosition = PagerPosition.None;
        private ColumnCollection columns = new ColumnCollection();

        /// <summary>
        /// The grid spacing is read once here; cGridSpace is readonly, so every width and pager
        /// step of this instance sees the same value.
        /// </summary>
        public Grid()
        {
            cGridSpace = Settings.DefaultGridSpace;
        }

        #region 属性

        /// <summary>
        /// Combined with GUID as the key GridConfig loads the saved configuration under, so grids
        /// sharing a GUID keep separate settings per ConfigID; also sent to the script.
        /// </summary>
        public int ConfigID
        {
            get
            {
                return configID;
            }
            set
            {
                configID = value;
            }
        }
        
        /// <summary>
        /// Sent to the script as lazyPageItem.
        /// </summary>
        public bool LazyPageItem
        {
            get { return lazyPageItem; }
            set { lazyPageItem = value; }
        }
        #endregion

        /// <summary>
        /// Null until BeginRender loads it with SaveConfig on.
        /// </summary>
        internal GridConfigData ConfigData
        {
            get
            {
                return configData;
            }
        }

        /// <summary>
        /// Empty hook run in EndRender after the body is invoked and before display ordering,
        /// indexing and width summing, so columns a subclass adds or changes here take part in all
        /// three.
        /// </summary>
        protected virtual void DoConfigColumns()
        {
        }

        #region 渲染

        /// <summary>
        /// Order matters: the configuration must be loaded before the top pager is created, because
        /// CreatePager asks GetPagerPageSize, which prefers the saved page size.
        /// </summary>
        protected override void BeginRender(HtmlTextWriter writer)
        {
            // A pageable data source gets a bottom pager unless a position was chosen.
            if (pagerPosition == PagerPosition.None && dataSource is IPagerDataSource)
            {
                pagerPosition = PagerPosition.Bottom;
            }
            if (SaveConfig)
            {
                configData = GridConfig.LoadData(GUID + "_" + configID);
            }
            // The top pager is written before base.BeginRender and before EndRender derives the
            // body width, so its width comes from the Width declared on the control.
            if (pagerPosition == PagerPosition.Top || pagerPosition == PagerPosition.TopAndBottom || pagerPosition == PagerPosition.LeftAndRight)
            {
                pager2 = CreatePager(writer, "PagerTop", "pager2");
            }
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        /// <summary>
        /// Order matters: columns are finalized, reordered and indexed before widths are summed,
        /// and showHScrollBar is settled before Height, because NonBodyHeight counts the horizontal
        /// scroll bar.
        /// </summary>
        protected override void EndRender(HtmlTextWriter writer)
        {
            InvokeBody(writer);
            // Runs after InvokeBody so columns added by the hook join the declared ones before
            // ordering.
            DoConfigColumns();
            // Reorders before InitColumns so leaf and band indexes follow the final display order.
            HandleColumnsDisplayOrder();
            InitColumns();

            // Real widths include saved widths; this sum must exist before GetDisplayBodyWidth,
            // whose GetPixelWidth caps the client width against it.
            allColumnWidth = GetAllColumnWidth(false);
            showHScrollBar = false;
            Width = GetDisplayBodyWidth();
            // Resizing needs the scroll bar: without it resizing is turned off, which also changes
            // the allowResize script property and the saved-width lookup; with it horizontal
            // scrolling is forced on even when Width was zero.
            if (allowResize)
            {
                if (!showScrollBar)
                {
                    allowResize = false;
                }
                if (allowResize)
                {
                    showHScrollBar = true;
                }
            }
            // Computed after showHScrollBar is final; base.EndRender then sees the derived Width
            // and Height.
            Height = GetDisplayBodyHeight();
            base.EndRender(writer);
            // The margin taken off in GetDisplayBodyWidth is added back after base.EndRender, so
            // the body style and the bottom pager use the wider value; e.g. 796 with cGridSpace 2
            // becomes 798.
            Width += GetMarginSpace();
            DoRenderGridBody(writer);
            writer.WriteEndTag();

            // The bottom pager is written after the body.
            if (pagerPosition == PagerPosition.Bottom || pagerPosition == PagerPosition.TopAndBottom || pagerPosition == PagerPosition.LeftAndRight)
            {
                pager1 = CreatePager(writer, "PagerBottom", "pager1");
            }
        }

        /// <summary>
        /// Writes header, body and footer; with horizontal scrolling on, the header and footer bars
        /// are clipped to the body width while their tables keep the full column width.
        /// </summary>
        private void DoRenderGridBody(HtmlTextWriter writer)
        {
            // e.g. Width 500 and allColumnWidth 900 give bars styled "width:500px;overflow:hidden"
            // holding tables that start with "width:900px;".
            string headerFooterBarStyle = showHScrollBar ? "width:" + Width + "px;overflow:hidden" : null;
            string headerFooterWidth = showHScrollBar ? "width:" + allColumnWidth + "px;" : null;
            // Collects the header and footer heights to subtract from Height for the body div;
            // e.g. Height 300 with both shown gives a body of 300 - 20 - 21 = 259 pixels.
            int height = 0;
            if (showHeader)
            {
                DoRenderGridHeader(writer, headerFooterBarStyle, headerFooterWidth);
                height += cDefaultGridHeaderHeight;
            }

            if (showFooter)
            {
                height += cFooterHeight;
            }

            // Body
            writer.WriteBeginDiv();
            if (showScrollBar)
            {
                // With a scroll bar the body scrolls itself; its width is the pixel Width when
                // horizontal scrolling is on and 100% otherwise.
                writer.WriteClassAttribute("GridBody ScrollBar");
                writer.WriteStyleAttribute(string.Format("width:{0};height:{1}px;overflow:auto;",
                    (showHScrollBar ? (int?)Width + "px" : "100%"), Height - height));
            }
            else
            {
                writer.WriteClassAttribute("GridBody");
                writer.WriteStyleAttribute(string.Format("width:100%;height:{0}px;", Height - height));
            }
            // The body div is closed right away with no content.
            writer.WriteEndTag();

            // Footer
            if (showFooter)
            {
                DoRenderGridFooter(writer, headerFooterBarStyle, headerFooterWidth);
                writer.WriteEndTag();
            }
        }

        /// <summary>
        /// Wraps the header table in a GridHeaderBar div, styled only when horizontal scrolling is
        /// on.
        /// </summary>
        private void DoRenderGridHeader(HtmlTextWriter writer, string headerFooterBarStyle, string headerFooterWidth)
        {
            writer.WriteBeginDiv();
            writer.WriteClassAttribute("GridHeaderBar");
            if (showHScrollBar)
            {
                writer.WriteStyleAttribute(headerFooterBarStyle);
            }
            RenderHeader(writer, headerFooterWidth);
            writer.WriteEndTag();
        }

        /// <summary>
        /// Opens the footer bar div and writes the footer table inside it without closing the div;
        /// DoRenderGridBody closes it.
        /// </summary>
        private void DoRenderGridFooter(HtmlTextWriter writer, string headerFooterBarStyle, string headerFooterWidth)
        {
            writer.WriteBeginDiv();
            if (showHScrollBar)
            {
                writer.WriteStyleAttribute(headerFooterBarStyle);
            }
            RenderFooter(writer, headerFooterWidth);
        }

        /// <summary>
        /// With no Width set, the body is as wide as the design widths, ignoring saved widths;
        /// otherwise it is the pixel width less grid spacing. The margin is then removed; e.g.
        /// Width 800 and cGridSpace 2 give 800 - 2 - 2 = 796. Only the second branch calls
        /// GetPixelWidth, so only it turns horizontal scrolling on.
        /// </summary>
        private int GetDisplayBodyWidth()
        {
            int displayBodyWidth;
            if (Width == 0)
            {
                displayBodyWidth = GetAllColumnWidth(true);
            }
            else
            {
                int pixelWidth = GetPixelWidth();
                displayBodyWidth = pixelWidth - cGridSpace;
            }
            return displayBodyWidth - GetMarginSpace();
        }

        /// <summary>
        /// Returns cGridSpace when it is 2 or less and 0 otherwise; e.g. 2 gives 2, 5 gives 0.
        /// </summary>
        private int GetMarginSpace()
        {
            return cGridSpace > 2 ? 0 : cGridSpace;
        }

        /// <summary>
        /// With no Height set, the height is the non-body parts plus the row area; e.g.
        /// displayRowCount 0, defaultRowCount 10, row height 24 and header only give 20 + (10 * 24
        /// + 1) = 261. A set Height loses the grid spacing instead. Results not above minHeight
        /// become minHeight. It reads the defaultRowCount field, not DefaultRowCount, so
        /// AutoDefaultRowCount has no effect here.
        /// </summary>
        private int GetDisplayBodyHeight()
        {
            int displayBodyHeight = Height;
            if (displayBodyHeight == 0)
            {
                displayBodyHeight = NonBodyHeight
                    + ((displayRowCount > 0 ? displayRowCount : defaultRowCount) * defaultRowHeight + 1);
            }
            else
            {
                displayBodyHeight -= cGridSpace;
            }
            return displayBodyHeight > minHeight ? displayBodyHeight : minHeight;
        }

        /// <summary>
        /// Sets showHScrollBar as a side effect. With autoWidth and a positive client width from
        /// the context, that width replaces Width; when no column expansion is possible it is
        /// capped at the column total plus spacing, e.g. client 1200, allColumnWidth 700 and
        /// spacing 2 give 702.
        /// </summary>
        private int GetPixelWidth()
        {
            int pixelWidth = Width;
            showHScrollBar = true;
            // Expansion is possible when the data source implements either expand interface or a
            // column has a name; then the client width is used uncapped.
            bool isShowHScrollBar = !(dataSource is IPagerDataColumnExpand) && !(dataSource is IPagerDataColumnExpands) && !foundColumnExpand ;
            int bodyWidth = allColumnWidth + cGridSpace;
            if (autoWidth)
            {
                int autoWidth = context.GetGalbeniaClientWidth();
                if (autoWidth > 0)
                {
                    if (autoWidth > bodyWidth && isShowHScrollBar)
                    {
                        autoWidth = bodyWidth;
                    }
                    pixelWidth = autoWidth;
                }
            }
            return pixelWidth;
        }

        /// <summary>
        /// Header plus the optional horizontal scroll bar and footer; with all three shown 20 + 17
        /// + 21 = 58.
        /// </summary>
        private int NonBodyHeight
        {
            get
            {
                return cDefaultGridHeaderHeight
                    + (showHScrollBar ? cHScrollBarHeight : 0)
                    + (showFooter ? cFooterHeight : 0);
            }
        }

        /// <summary>
        /// Writes a col element carrying only a width, used in the multi-level header colgroup.
        /// </summary>
        private static void WriteColWidth(HtmlTextWriter writer, int width)
        {
            writer.WriteBeginTag("col");
            writer.WriteWidthAttribute(width);
            writer.WriteEndTag();
        }

        /// <summary>
        /// A single-level header is one row in which each column renders its own cell. A
        /// multi-level header first fixes leaf widths in a colgroup, because band cells span
        /// several leaves, then writes one row per level with that level's columns; the row-number
        /// and scroll bar cells sit in the first row spanning every level.
        /// </summary>
        private void RenderHeader(HtmlTextWriter writer, string width)
        {
            bool isSingleLevel = maxHeaderLevel == 1;
            writer.WriteBeginTable();
            writer.WriteClassAttribute("GridHeader");
            writer.WriteTableAttribute(0, 1, 0);
            // width is either null or ends with a semicolon, so the style is the column width plus
            // fixed layout, or fixed layout alone.
            writer.WriteStyleAttribute(width + "table-layout:fixed");

            if (isSingleLevel)
            {
                writer.WriteBeginTr();
                writer.WriteClassAttribute("GridHeaderRow");
                if (showRowNo)
                {
                    RenderRowNoHeader(writer, 1);
                }

                foreach (Column column in columns)
                {
                    column.RenderTag(writer);
                }

                if (showScrollBar)
                {
                    RenderScrollBarHeader(writer, 1);
                }
                writer.WriteEndTag();
            }
            else
            {
                writer.WriteBeginTag("colgroup");
                writer.WriteIdAttribute(ClientID + "_colgroup");
                if(showRowNo)
                {
                    WriteColWidth(writer, RowNoColumnWidth);
                }

                foreach (Column column in columns)
                {
                    // Hidden leaves and bands get no col entry.
                    if (!column.HasChildren && column.RealVisible)
                    {
                        WriteColWidth(writer, column.RealWidth);
                    }
                }

                if (showScrollBar)
                {
                    WriteColWidth(writer, GetScrollBarColumnWidth());
                }

                writer.WriteEndTag();

                // e.g. maxHeaderLevel 2: the first row holds the row-number cell with rowspan 2,
                // the level-1 columns and the scroll bar cell; the second row holds the level-2
                // columns.
                for (int level = 1; level <= maxHeaderLevel; level++)
                {
                    writer.WriteBeginTr();
                    writer.WriteClassAttribute("GridHeaderRow");
                    if (level == 1 && showRowNo)
                    {
                        RenderRowNoHeader(writer, maxHeaderLevel);
                    }

                    foreach (Column column in columns)
                    {
                        if (column.Level == level)
                        {
                            column.RenderTag(writer);
                        }
                    }

                    if (level == 1 && showScrollBar)
                    {
                        RenderScrollBarHeader(writer, maxHeaderLevel);
                    }

                    writer.WriteEndTag();
                }
            }

            writer.WriteEndTag();
        }

        /// <summary>
        /// Zero or negative stored values read back as 40.
        /// </summary>
        public int RowNoColumnWidth
        {
            get
            {
                return rowNoColumnWidth > 0 ? rowNoColumnWidth : cDefaultRowNoColumnWidth;
            }
            set
            {
                rowNoColumnWidth = value;
            }
        }

        public string RowNoColumnCaption
        {
            get
            {
                return rowNoColumnCaption;
            }
            set
            {
                rowNoColumnCaption = value;
            }
        }
        public bool AllowSubtotal
        {
            get { return allowSubtotal; }
            set { allowSubtotal = value; }
        }

        public string PrimaryKey
        {
            get
            {
                return primaryKey;
            }
            set
            {
                primaryKey = value;
            }
        }

        public string DragField
        {
            get
            {
                return dragField;
            }
            set
            {
                dragField = value;
            }
        }

        /// <summary>
        /// Takes effect only together with the request flag read in AddCollectionScript.
        /// </summary>
        public bool AllowCollection
        {
            get { return allowCollection; }
            set { allowCollection = value; }
        }

        /// <summary>
        /// Width of the scroll bar filler cells in header and footer and of its colgroup entry;
        /// GetAllColumnWidth adds cVScrollBarWidth, which is 17, instead.
        /// </summary>
        private static int GetScrollBarColumnWidth()
        {
            return 16;
        }

        /// <summary>
        /// Row-number header cell with no owning column, centered, spanning rowSpan header rows.
        /// </summary>
        private void RenderRowNoHeader(HtmlTextWriter writer, int rowSpan)
        {
            Column.DoRenderHeader(writer, null, true, RowNoColumnWidth, "center", RowNoColumnCaption, rowSpan, 1);
        }

        /// <summary>
        /// Captionless filler cell above the vertical scroll bar.
        /// </summary>
        private void RenderScrollBarHeader(HtmlTextWriter writer, int rowSpan)
        {
            Column.DoRenderHeader(writer, null, true, GetScrollBarColumnWidth(), "center", null, rowSpan, 1);
        }

        /// <summary>
        /// One footer row: the row-number cell, a cell for every leaf column including hidden ones
        /// (hidden through the visible attribute), and a scroll bar filler; the two end tags close
        /// the row and then the table.
        /// </summary>
        private void RenderFooter(HtmlTextWriter writer, string width)
        {
            writer.WriteBeginTable();
            writer.WriteClassAttribute("GridFooter");
            writer.WriteTableAttribute(0, 1, 0);
            writer.WriteStyleAttribute(width + "table-layout:fixed");

            writer.WriteBeginTr();
            writer.WriteClassAttribute("GridFooterRow");

            if (showRowNo)
            {
                // The row-number cell gets content only when SummaryText is not empty.
                DoRenderFooter(writer, true, RowNoColumnWidth, !string.IsNullOrEmpty(summaryText), summaryText, null);
            }

            foreach (Column column in columns)
            {
                if (!column.HasChildren)
                {
                    // Delete columns get a footer cell with no content.
                    bool hasText = !(column is RowDeleteColumn);
                    DoRenderFooter(writer, column.RealVisible, column.RealWidth, hasText, null, column);
                }
            }

            if (showScrollBar)
            {
                DoRenderFooter(writer, true, GetScrollBarColumnWidth(), false, null, null);
            }
            writer.WriteEndTag();
            writer.WriteEndTag();
        }

        /// <summary>
        /// Writes one footer cell; with no column the static helper writes text, otherwise the
        /// column writes its own content, and the loop in RenderFooter passes null text for
        /// columns.
        /// </summary>
        private static void DoRenderFooter(HtmlTextWriter writer,
            bool visible, int width, bool hasText, string text, Column column)
        {
            writer.WriteBeginTd();
            writer.WriteClassAttribute("GridFooterCell");
            writer.WriteVisibleAttribute(visible);
            writer.WriteWidthAttribute(width);
            if (hasText)
            {
                if (column == null)
                {
                    Column.DoRenderFooterContent(writer, text);
                }
                else
                {
                    column.InternalRenderFooterContent(writer, text);
                }
            }

            writer.WriteEndInlineTag();
        }

        /// <summary>
        /// Also stores the new pager in the pager field, which AddDataSourceScript checks later.
        /// The width follows the grid: e.g. Style.Width 798, cGridSpace 2 and margin 2 give 798 + 2
        /// - 2 - 2 = 796. Only markup is written here; the pager's script is added in
        /// RegisterInitScript.
        /// </summary>
        private Pager CreatePager(HtmlTextWriter writer, string cssClass, string id)
        {
            pager = CreatePager(this);
            pager.CssClass = cssClass;
            pager.Width = this.Style.Width + cGridSpace - 2 - GetMarginSpace();
            pager.ID = string.Format("{0}_{1}", ID, id);
            pager.DataSource = DataSource;
            pager.Target = ID;
            // The pager carries a summary when the grid shows a footer or PagerHasSummary is set.
            pager.HasSummary = ShowFooter || PagerHasSummary;
            int pageSize = GetPagerPageSize();
            // A size of zero or less leaves the pager's own page size.
            if (pageSize > 0)
            {
                pager.PageSize = pageSize;
            }
            pager.ShowAll = PagerShowAll;
            pager.SaveQueryParams = PagerSaveQueryParams;
            pager.ShowItemCount = PagerShowItemCount;
            pager.NumericButtonCount = PagerNumericButtonCount;
            pager.ShowRefreshButton = PagerShowRefreshButton;
            pager.ShowGotoButton = PagerShowGotoButton;
            pager.MaxPageSize = MaxPageSize;
            pager.AutoFocus = PagerAutoFocus;
            pager.SummaryLabel = PagerSummaryLabel;
            pager.RenderTagWithoutScript(writer);
            return pager;
        }

        /// <summary>
        /// Factory for the pager; a derived grid can return its own pager type.
        /// </summary>
        protected virtual Pager CreatePager(Grid grid)
        {
            return new Pager(grid);
        }

        /// <summary>
        /// The saved page size wins, then a size derived from Height when either auto flag is set,
        /// then pagerPageSize. e.g. Height 400, header only, filter on, row height 24: 400 - 20 - 1
        /// - 17 = 362, minus 30 gives 332, and (332 + 1) / 24 = 13 rows. Derived counts of one or
        /// less become 2.
        /// </summary>
        private int GetPagerPageSize()
        {
            if (configData != null && configData.PageSize > 0)
            {
                return configData.PageSize;
            }
            if (AutoPagerPageSize || AutoDefaultRowCount)
            {
                // When called from BeginRender this is still the declared height; after EndRender
                // it is the derived one. A zero Height skips the derivation.
                int height = Height;
                if (height > 0)
                {
                    int displayHeight = height - NonBodyHeight - 1 - 17;
                    if (AllowFilter)
                        displayHeight -= 30;
                    int rowCount = (displayHeight + 1) / defaultRowHeight;
                    return rowCount > 1 ? rowCount : 2;
                }
            }

            return pagerPageSize;
        }

        /// <summary>
        /// The grid's own script comes first, then the top and bottom pagers', each only if that
        /// pager was rendered.
        /// </summary>
        public override void RegisterInitScript(HtmlTextWriter writer)
        {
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

        /// <summary>
        /// Starts at 1 and adds each visible leaf's width plus one, then the row-number width plus
        /// one and 17 for the vertical scroll bar; e.g. row number 40 and leaves 100 and 80 give 41
        /// + (1 + 101 + 81) + 17 = 241. Bands are skipped because their children are counted.
        /// </summary>
        private int GetAllColumnWidth(bool isDesignWidth)
        {
            int columnsWidth = 1;
            foreach (Column column in columns)
            {
                // Side effect: read-only grids hide delete columns here, so later header and
                // footer rendering sees them hidden.
                if (readOnly && column is RowDeleteColumn)
                {
                    column.Visible = false;
                }
                if (column.RealVisible && !column.HasChildren)
                {
                    columnsWidth += (isDesignWidth ? column.DesignWidth : column.RealWidth) + 1;
                }
            }
            return (showRowNo ? RowNoColumnWidth + 1 : 0) + columnsWidth + (showScrollBar ? cVScrollBarWidth : 0);
        }

        #endregion
        #region 初始化
        /// <summary>
        /// Same name as the script type.
        /// </summary>
        protected override string GetCssClass()
        {
            return cGrid;
        }
        protected override string GetScriptTypeName()
        {
            return cGrid;
        }

        /// <summary>
        /// Reads values produced during rendering (configData, pager, bands, allColumnWidth,
        /// showHScrollBar and the resolved allowResize), so its output reflects rendering only when
        /// it runs after EndRender.
        /// </summary>
        protected override void InitScript()
        {
            base.InitScript();
            Page.RegisterGalbeniaScriptResourceInclude("js/grid.js");
            Page.RegisterGalbeniaScriptResourceInclude("js/controlsEx.js");
            AddScriptProperty("visible", Visible, true);
            AddScriptProperty("guid", GUID);
            AddScriptProperty("configID", configID, 0);
            AddScriptProperty("readOnly", readOnly, true);
            AddScriptProperty("dragField", dragField);
            AddScriptProperty("primaryKey", primaryKey);
            // modifyOnly is sent only for editable grids.
            if (!readOnly)
            {
                AddScriptProperty("modifyOnly", modifyOnly, false);
            }
            if (rowNoColumnWidth > 0)
            {
                AddScriptProperty("rowNoColumnWidth", rowNoColumnWidth);
            }
            AddScriptProperty("rowNoColumnCaption", rowNoColumnCaption);
            AddScriptProperty("minHeight", minHeight);
            AddScriptProperty("autoHeight", autoHeight);
            AddScriptProperty("useCustomScrollBar", useCustomScrollBar);
            // Strong focus is switched off whenever autoHeight is on.
            AddScriptProperty("strongFocus", strongFocus && !autoHeight, true);
            AddScriptProperty("showHeader", showHeader, true);
            AddScriptProperty("maxHeaderLevel", maxHeaderLevel, 1);
            AddScriptProperty("showFooter", showFooter, false);
            AddScriptProperty("showRowNo", showRowNo, true);
            AddScriptProperty("showLines", showLines, true);
            AddScriptProperty("hideSelection", hideSelection, false);
            AddScriptProperty("frozenColumnCount", frozenColumnCount, 0);
            AddScriptProperty("allowSort", allowSort, false);
            AddScriptProperty("allowConfig", allowConfig, Settings.GridDefaultAllowConfig);
            AddScriptProperty("allowPopup", allowPopup);
            AddScriptProperty("allowFrozen", allowFrozen);
            AddScriptProperty("allowCopy", allowCopy, Settings.GridDefaultAllowCopy);
            AddScriptProperty("allowFilter", allowFilter, Settings.GridDefaultAllowFilter);
            AddScriptProperty("allowDrag", allowDrag);
            AddScriptProperty("allowResize", allowResize, Settings.GridDefaultAllowResize);
            AddScriptProperty("dropDownNumericButton", pagerDropDownNumericButton, false);
            AddCollectionScript();
            AddScriptProperty("showRowIndicator", showRowIndicator, Settings.GridDefaultShowRowIndicator);
            AddScriptProperty("showScrollBar", showScrollBar, true);
            AddScriptProperty("showHScrollBar", showHScrollBar, false);
            // The client gets the column total without the vertical scroll bar width; e.g. 241
            // becomes 224.
            AddScriptProperty("allColumnWidth", allColumnWidth - (showScrollBar ? cVScrollBarWidth : 0), 0);
            AddScriptProperty("showPrintSummaryText", showPrintSummaryText, true);
            AddScriptProperty("pagerInnerBlockID", pagerInnerBlockID);
            AddPageSizeScript();
            // DefaultRowCount may be derived from Height when AutoDefaultRowCount is on.
            AddScriptProperty("defaultRowCount", DefaultRowCount, cDefaultPageSize);
            AddScriptProperty("maxRowCount", maxRowCount, -1);
            AddScriptProperty("bands", bands);
            AddColumnsScript();
            AddDataSourceScript();
            AddScriptProperty("lazyPageItem", lazyPageItem, 0);
            AddScriptProperty("configData", configData);
            AddScriptProperty("designColumnsDisplayOrder", designColumnsDisplayOrder);
            AddScriptProperty("textColor", textColor);
            AddScriptProperty("popupMenu", popupMenu);
            AddScriptProperty("needRowIndex", needRowIndex, false);
            AddScriptProperty("wordWrap", wordWrap, true);
            AddScriptProperty("useCustomRendering", useCustomRendering, false);
            AddScriptProperty("useEvenRowColor", useEvenRowColor, true);
            AddScriptProperty("useEvenHeaderColor", useEvenHeaderColor, false);
            AddScriptProperty("useHoverRowColor", useHoverRowColor, true);
            AddScriptProperty("hoverRowColor", hoverRowColor, "");
            AddScriptProperty("allowSubtotal", allowSubtotal, false);
            AddScriptEvent("drop", onDrop);
            AddScriptEvent("selectionBeforeChanged", onSelectionBeforeChanged);
            AddScriptEvent("selectionColumnChanged", onSelectionColumnChanged);
            AddScriptEvent("selectionChanged", onSelectionChanged);
            AddScriptEvent("beforeDataBind", onBeforeDataBind);
            AddScriptEvent("afterDataBind", onAfterDataBind);
            AddScriptEvent("rowEnterPress", onRowEnterPress);
            AddScriptEvent("rowKeyDown", onRowKeyDown);
            AddScriptEvent("rowClick", onRowClick);
            AddScriptEvent("rowDblClick", onRowDblClick);
            AddScriptEvent("rowMouseHover", onRowMouseHover);
            AddScriptProperty("mouseHoverTime", mouseHoverTime, cDefaultMouseHoverTime);
            AddScriptEvent("bodyMouseOut", onBodyMouseOut);
            AddScriptEvent("change", onChange);
            AddScriptEvent("focus", onFocus);
            AddScriptEvent("getRowNo", onGetRowNo);
            AddScriptEvent("cellBeginEdit", onCellBeginEdit);
            AddScriptEvent("rowRendering", onRowRendering);
            AddScriptEvent("cellRendering", onCellRendering);
            AddScriptEvent("newRecord", onNewRecord);
            AddScriptEvent("rowDeleting", onRowDeleting);
            AddScriptEvent("rowDeleted", onRowDeleted);
            AddScriptEvent("pagerPageBeforeChanged", onPagerPageBeforeChanged);
            AddScriptEvent("noPagerAfterSort", onNoPagerAfterSort);
            AddScriptEvent("pagerBeforeSort", onPagerBeforeSort);
            AddScriptEvent("focusedColumnChanged", onFocusedColumnChanged);
            AddScriptEvent("summaryLoaded", onSummaryLoaded);
            AddScriptEvent("summaryChanged", onSummaryChanged);
            AddScriptEvent("getLoadedItems", onGetLoadedItems);
            AddScriptEvent("contextMenu", onContextMenu);
            AddScriptEvent("multiSelecting", onMultiSelecting);
            AddScriptEvent("multiSelected", onMultiSelected);
            AddScriptEvent("popuping", onPopuping);
            AddScriptEvent("afterResetConfig", onAfterResetConfig);
            AddScriptProperty("columnExpands", columnExpands);
        }

        /// <summary>
        /// Reads the __gridDataCollection context item: a missing item becomes an empty string,
        /// which fails to parse and leaves false; only a value parsing as true, combined with
        /// AllowCollection, enables collection.
        /// </summary>
        private void AddCollectionScript()
        {
            bool result = false;
            bool.TryParse(Context["__gridDataCollection"] == null ? "": Context["__gridDataCollection"].ToString() , out result);
            AddScriptProperty("allowCollection", result && allowCollection, false);
        }


        /// <summary>
        /// Page size for the client is displayRowCount, else DefaultRowCount; a result of 1 or less
        /// falls back to pagerPageSize, else 10. e.g. displayRowCount 0, DefaultRowCount 0 and
        /// pagerPageSize 0 give 10.
        /// </summary>
        private void AddPageSizeScript()
        {
            int pageSize = displayRowCount > 0 ? displayRowCount : DefaultRowCount;
            if (pageSize <= 1)
            {
                pageSize = pagerPageSize > 0 ? pagerPageSize : cDefaultPageSize;
            }
            AddScriptProperty("pageSize", pageSize);
        }

        /// <summary>
        /// Without a pager the whole data source is sent, and editable grids also register its
        /// runtime type for validation. With a pager only the first page, ordered by the column
        /// sort, is sent together with the pager ID and the column expansions.
        /// </summary>
        protected virtual void AddDataSourceScript()
        {
            if (pager == null)
            {
                AddScriptProperty("dataSource", dataSource);
                if (!readOnly && dataSource != null)
                {
                    AddValidationType(dataSource.GetType());
                }
            }
            else
            {
                AddScriptProperty("pagerId", pager.ID);
                AddScriptProperty("dataSource", pager.GetDataSourceFirstPageItemList(defultDataOrder));
                AddScriptProperty("columnExpands", PagerInfo.GetDataSourceColumnExpands(dataSource));
                if (dataSource is IPagerDataCellMerge)
                {
                    // Cell merging works for read-only grids only; an editable grid with such a
                    // source throws ScriptException during script setup.
                    if (!ReadOnly)
                    {
                        throw new ScriptException("只有只读的Grid才支持 IPagerDataCellMerge");
                    }

                    AddScriptProperty("cellMergeItems", PagerInfo.GetDataSourceCellMergeItems(dataSource));
                }
            }
        }

        /// <summary>
        /// When Required is set and the grid has a DataField, a not-empty rule is registered for
        /// that field and offered to every leaf column. Only leaves are sent as column parameters;
        /// bands go separately in the bands property.
        /// </summary>
        private void AddColumnsScript()
        {
            ValidationRule notEmptyAttribute = null;
            if (required && !string.IsNullOrEmpty(DataField))
            {
                notEmptyAttribute = context.SetValidation(DataField, new NotEmptyAttribute());
            }
            int columnCount = columns.Count;
            ArrayList columnsParams = new ArrayList(columnCount);
            for (int i = 0; i < columnCount; i++)
            {
                Column column = columns[i];
                if (!column.HasChildren)
                {
                    columnsParams.Add(column.GetCreateParams());
                    if (notEmptyAttribute != null)
                    {
                        column.CheckAddValidation(notEmptyAttribute);
                    }
                }
            }
            AddScriptProperty("columnsParams", columnsParams);
        }

        /// <summary>
        /// Leaf columns and bands are numbered in two separate sequences in collection order, and
        /// each band's children get the band's number as BandIndex. e.g. A, band B with children C
        /// and D, then C, D give A index 0, B band 0, C index 1 and D index 2, both with BandIndex
        /// 0. A band's parentBandIndex reads its parent's Index, so a parent must come before its
        /// child bands.
        /// </summary>
        private void InitColumns()
        {
            int columnCount = columns.Count;
            ArrayList bandParams = new ArrayList(columnCount);
            int columnIndex = 0;
            int bandIndex = 0;
            for (int i = 0; i < columnCount; i++)
            {
                Column column = columns[i];
                if (column.SortOrder != ColumnSortOrder.None
                    && !string.IsNullOrEmpty(column.DataField))
                {
                    // A second column with a sort order throws InvalidOperationException; only one
                    // default sort column is allowed.
                    if (defultDataOrder != null)
                    {
                        throw new InvalidOperationException("只支持在一个列设置 SortOrder 属性");
                    }
                    defultDataOrder = new DataOrder(column.DataField, column.SortOrder == ColumnSortOrder.Ascending);
                }
                // A named column enables column expansion, which changes how GetPixelWidth caps an
                // automatic width.
                if (column.HasName)
                {
                    foundColumnExpand = true;
                }
                if (column.HasChildren)
                {
                    _ScriptGridBand bandInfo = new _ScriptGridBand();
                    bandInfo.index = bandIndex;
                    bandInfo.name = column.Name;
                    bandInfo.caption = column.Caption;
                    bandInfo.reportField = column.ReportField;
                    if(column.ParentColumn!=null)
                    {
                        bandInfo.parentBandIndex = column.ParentColumn.Index;
                    }
                    bandParams.Add(bandInfo);
                    foreach (Column childColumn in column.Children)
                    {
                        childColumn.BandIndex = bandIndex;
                        if (childColumn.HasName)
                        {
                            foundColumnExpand = true;
                        }
                    }
                    column.Index = bandIndex;

                    bandIndex++;
                }
                else
                {
                    column.Index = columnIndex;
                    columnIndex++;
                }
            }
            bands = bandParams;
        }
        #endregion

        /// <summary>
        /// Band description serialized to the client in the bands property; parentBandIndex stays
        /// -1 for a top-level band.
        /// </summary>
        public class _ScriptGridBand
        {
            public int index;
            public string name;
            public string caption;
            public string reportField;
            public int parentBandIndex = -1;
        }
        #region 属性

        /// <summary>
        /// Creates a column already bound to this grid and appends it.
        /// </summary>
        public Column AddColumn()
        {
            Column column = new Column(this);
            AddColumn(column);
            return column;
        }

        /// <summary>
        /// SetGrid runs before the add, so the column is bound to this grid when it enters the
        /// collection.
        /// </summary>
        public void AddColumn(Column column)
        {
            column.SetGrid(this);
            columns.Add(column);
        }

        /// <summary>
        /// Same binding as AddColumn, inserted at index; display ordering in EndRender may still
        /// move it.
        /// </summary>
        public void InsertColumn(int index, Column column)
        {
            column.SetGrid(this);
            columns.Insert(index, column);
        }

        internal int MaxLevel
        {
            get
            {
                return maxHeaderLevel;
            }
        }

        /// <summary>
        /// Only raises the level; e.g. calls with 2 then 1 leave it at 2.
        /// </summary>
        internal void SetMaxLevel(int level)
        {
            if (maxHeaderLevel < level)
            {
                maxHeaderLevel = level;
            }
        }

        /// <summary>
        /// Stored on Style; EndRender overwrites it with the derived body width.
        /// </summary>
        public int Width
        {
            get
            {
                return this.Style.Width;
            }
            set
            {
                this.Style.Width = value;
            }
        }

        /// <summary>
        /// Stored on Style; EndRender overwrites it with the derived height, which later
        /// GetPagerPageSize calls read.
        /// </summary>
        public int Height
        {
            get
            {
                return this.Style.Height;
            }
            set
            {
                this.Style.Height = value;
            }
        }

        public string PagerInnerBlockID
        {
            get
            {
                return pagerInnerBlockID;
            }
            set
            {
                pagerInnerBlockID = value;
            }
        }

        /// <summary>
        /// Lower bound for the derived height, also sent to the client.
        /// </summary>
        public int MinHeight
        {
            get
            {
                return minHeight;
            }
            set
            {
                minHeight = value;
            }
        }

        /// <summary>
        /// Sent to the client; true also turns strongFocus off there.
        /// </summary>
        public bool AutoHeight
        {
            get
            {
                return autoHeight;
            }
            set
            {
                autoHeight = value;
            }
        }

        public bool UseCustomScrollBar
        {
            get
            {
                return useCustomScrollBar;
            }
            set
            {
                useCustomScrollBar = value;
            }
        }

        /// <summary>
        /// Row height used for derived body heights and auto page sizes.
        /// </summary>
        public int DefaultRowHeight
        {
            get
            {
                return defaultRowHeight;
            }
            set
            {
                defaultRowHeight = value;
            }
        }

        /// <summary>
        /// Defaults to true; false sends modifyOnly, stops hiding delete columns and, without a
        /// pager, registers the data source's type for validation.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                readOnly = value;
            }
        }

        public bool ModifyOnly
        {
            get
            {
                return modifyOnly;
            }
            set
            {
                modifyOnly = value;
            }
        }

        public bool ShowHeader
        {
            get
            {
                return showHeader;
            }
            set
            {
                showHeader = value;
            }
        }

        public bool ShowFooter
        {
            get
            {
                return showFooter;
            }
            set
            {
                showFooter = value;
            }
        }

        public bool ShowRowNo
        {
            get
            {
                return showRowNo;
            }
            set
            {
                showRowNo = value;
            }
        }

        public bool ShowScrollBar
        {
            get
            {
                return showScrollBar;
            }
            set
            {
                showScrollBar = value;
            }
        }

        public bool ShowLines
        {
            get
            {
                return showLines;
            }
            set
            {
                showLines = value;
            }
        }

        /// <summary>
        /// Positive values override DefaultRowCount for the body height and the client page size.
        /// </summary>
        public int DisplayRowCount
        {
            get
            {
                return displayRowCount;
            }
            set
            {
                displayRowCount = value;
            }
        }

        /// <summary>
        /// With AutoDefaultRowCount the getter returns the derived page size and ignores the stored
        /// value; e.g. with Height 0 and no saved size it returns pagerPageSize.
        /// </summary>
        public int DefaultRowCount
        {
            get
            {
                return AutoDefaultRowCount ? GetPagerPageSize() : defaultRowCount;
            }
            set
            {
                defaultRowCount = value;
            }
        }

        public int MaxRowCount
        {
            get
            {
                return maxRowCount;
            }
            set
            {
                maxRowCount = value;
            }
        }

        public bool HideSelection
        {
            get
            {
                return hideSelection;
            }
            set
            {
                hideSelection = value;
            }
        }

        public bool AllowSort
        {
            get
            {
                return allowSort;
            }
            set
            {
                allowSort = value;
            }
        }

        /// <summary>
        /// Also takes 30 pixels off the height used to derive the page size.
        /// </summary>
        public bool AllowFilter
        {
            get
            {
                return allowFilter;
            }
            set
            {
                allowFilter = value;
            }
        }

        public bool AllowCopy
        {
            get
            {
                return allowCopy;
            }
            set
            {
                allowCopy = value;
            }
        }

        public bool AllowDrag
        {
            get
            {
                return allowDrag;
            }
            set
            {
                allowDrag = value;
            }
        }

        public bool AllowConfig
        {
            get
            {
                return allowConfig;
            }
            set
            {
                allowConfig = value;
            }
        }

        /// <summary>
        /// Read in BeginRender, so it must be set before rendering starts.
        /// </summary>
        public bool SaveConfig
        {
            get
            {
                return saveConfig;
            }
            set
            {
                saveConfig = value;
            }
        }

        public bool AllowFrozen
        {
            get
            {
                return allowFrozen;
            }
            set
            {
                allowFrozen = value;
            }
        }

        public bool AllowPopup
        {
            get
            {
                return allowPopup;
            }
            set
            {
                allowPopup = value;
            }
        }

        /// <summary>
        /// Switched off during EndRender when ShowScrollBar is false; saved column widths apply
        /// only while it is on.
        /// </summary>
        public bool AllowResize
        {
            get
            {
                return allowResize;
            }
            set
            {
                allowResize = value;
            }
        }

        public bool ShowRowIndicator
        {
            get
            {
                return showRowIndicator;
            }
            set
            {
                showRowIndicator = value;
            }
        }

        public bool ShowPrintSummaryText
        {
            get
            {
                return showPrintSummaryText;
            }
            set
            {
                showPrintSummaryText = value;
            }
        }

        public string TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                textColor = value;
            }
        }

        public string PopupMenu
        {
            get
            {
                return popupMenu;
            }
            set
            {
                popupMenu = value;
            }
        }

        public bool NeedRowIndex
        {
            get
            {
                return needRowIndex;
            }
            set
            {
                needRowIndex = value;
            }
        }

        public bool WordWrap
        {
            get
            {
                return wordWrap;
            }
            set
            {
                wordWrap = value;
            }
        }

        /// <summary>
        /// Shown in the footer's row-number cell when not empty.
        /// </summary>
        public string SummaryText
        {
            get
            {
                return summaryText;
            }
            set
            {
                summaryText = value;
            }
        }

        /// <summary>
        /// Lets GetPixelWidth replace Width with the client width from the context.
        /// </summary>
        public bool AutoWidth
        {
            get
            {
                return autoWidth;
            }
            set
            {
                autoWidth = value;
            }
        }

        /// <summary>
        /// Adds a not-empty rule on DataField for leaf columns when scripts are set up.
        /// </summary>
        public bool Required
        {
            get
            {
                return required;
            }
            set
            {
                required = value;
            }
        }

        public int DefaultColumnWidth
        {
            get
            {
                return defaultColumnWidth;
            }
            set
            {
                defaultColumnWidth = value;
            }
        }

        public bool UseCustomRendering
        {
            get
            {
                return useCustomRendering;
            }
            set
            {
                useCustomRendering = value;
            }
        }

        public bool UseEvenRowColor
        {
            get { return useEvenRowColor; }
            set { useEvenRowColor = value; }
        }

        public bool UseEvenHeaderColor
        {
            get { return useEvenHeaderColor; }
            set { useEvenHeaderColor = value; }
        }

        public bool UseHoverRowColor
        {
            get { return useHoverRowColor; }
            set { useHoverRowColor = value; }
        }

        public string HoverRowColor
        {
            get { return hoverRowColor; }
            set { hoverRowColor = value; }
        }

        /// <summary>
        /// Accepts only a ColumnExpandInfo with a non-empty Name and throws
        /// InvalidOperationException otherwise, null included; each set replaces the previous value
        /// with a new one-element array.
        /// </summary>
        public object ColumnExpand
        {
            get
            {
                return columnExpands;
            }
            set
            {
                if (!(value is ColumnExpandInfo))
                {
                    throw new InvalidOperationException();
                }

                ColumnExpandInfo other = (ColumnExpandInfo)value;
                if (string.IsNullOrEmpty(other.Name))
                {
                    throw new InvalidOperationException();
                }

                _ScriptColumnExpandInfo columnExpand = new _ScriptColumnExpandInfo(other);
                this.columnExpands = new object[] { columnExpand };
            }
        }

        public ColumnCollection Columns
        {
            get
            {
                return columns;
            }
        }

        public object DataSource
        {
            get
            {
                return dataSource;
            }
            set
            {
                SetDataSource(value);
            }
        }

        /// <summary>
        /// DataTable values are converted to an object list through DbHelper and anything else is
        /// kept as given, so the interface checks during rendering look at the converted value.
        /// </summary>
        protected virtual void SetDataSource(object value)
        {
            if (value is System.Data.DataTable)
            {
                dataSource = DbHelper.DataTableToObjectList((System.Data.DataTable)value);
            }
            else
            {
                dataSource = value;
            }
        }

        /// <summary>
        /// Holds the pager position despite its name; BeginRender may change None to Bottom.
        /// </summary>
        public PagerPosition Pager
        {
            get
            {
                return pagerPosition;
            }
            set
            {
                pagerPosition = value;
            }
        }

        /// <summary>
        /// Last fallback for the pager page size and for the client page size.
        /// </summary>
        public int PagerPageSize
        {
            get
            {
                return pagerPageSize;
            }
            set
            {
                pagerPageSize = value;
            }
        }

        /// <summary>
        /// 是否根据表格高度自动计算分页行数
        /// </summary>
        public bool AutoPagerPageSize
        {
            get
            {
                return autoPagerPageSize;
            }
            set
            {
                autoPagerPageSize = value;
            }
        }

        /// <summary>
        /// Makes DefaultRowCount derive from Height the same way AutoPagerPageSize derives the
        /// pager size.
        /// </summary>
        public bool AutoDefaultRowCount
        {
            get
            {
                return autoDefaultRowCount;
            }
            set
            {
                autoDefaultRowCount = value;
            }
        }

        public bool PagerShowAll
        {
            get
            {
                return pagerShowAll;
            }
            set
            {
                pagerShowAll = value;
            }
        }

        public bool PagerSaveQueryParams
        {
            get
            {
                return pagerSaveQueryParams;
            }
            set
            {
                pagerSaveQueryParams = value;
            }
        }

        public bool PagerShowItemCount
        {
            get
            {
                return pagerShowItemCount;
            }
            set
            {
                pagerShowItemCount = value;
            }
        }

        /// <summary>
        /// Passed to each pager as MaxPageSize.
        /// </summary>
        public int MaxPageSize
        {
            get
            {
                return maxPageSize;
            }
            set
            {
                maxPageSize = value;
            }
        }

        public int PagerNumericButtonCount
        {
            get
            {
                return pagerNumericButtonCount;
            }
            set
            {
                pagerNumericButtonCount = value;
            }
        }

        public bool PagerShowGotoButton
        {
            get
            {
                return pagerShowGotoButton;
            }
            set
            {
                pagerShowGotoButton = value;
            }
        }

        public bool PagerShowRefreshButton
        {
            get
            {
                return pagerShowRefreshButton;
            }
            set
            {
                pagerShowRefreshButton = value;
            }
        }

        public bool PagerAutoFocus
        {
            get
            {
                return pagerAutoFocus;
            }
            set
            {
                pagerAutoFocus = value;
            }
        }

        public bool StrongFocus
        {
            get
            {
                return strongFocus;
            }
            set
            {
                strongFocus = value;
            }
        }

        public bool PagerHasSummary
        {
            get
            {
                return pagerHasSummary;
            }
            set
            {
                pagerHasSummary = value;
            }
        }

        public string PagerSummaryLabel
        {
            get
            {
                return pagerSummaryLabel;
            }
            set
            {
                pagerSummaryLabel = value;
            }
        }

        /// <summary>
        /// Each On* value is kept as given and handed to AddScriptEvent in InitScript under the
        /// matching event name, e.g. OnRowClick as rowClick.
        /// </summary>
        public string OnSelectionBeforeChanged
        {
            get
            {
                return onSelectionBeforeChanged;
            }
            set
            {
                onSelectionBeforeChanged = value;
            }
        }

        public string OnSelectionColumnChanged
        {
            get
            {
                return onSelectionColumnChanged;
            }
            set
            {
                onSelectionColumnChanged = value;
            }
        }

        public string OnDrop
        {
            get
            {
                return onDrop;
            }
            set
            {
                onDrop = value;
            }
        }

        public string OnSelectionChanged
        {
            get
            {
                return onSelectionChanged;
            }
            set
            {
                onSelectionChanged = value;
            }
        }

        public string OnBeforeDataBind
        {
            get
            {
                return onBeforeDataBind;
            }
            set
            {
                onBeforeDataBind = value;
            }
        }

        public string OnAfterDataBind
        {
            get
            {
                return onAfterDataBind;
            }
            set
            {
                onAfterDataBind = value;
            }
        }

        public string OnRowEnterPress
        {
            get
            {
                return onRowEnterPress;
            }
            set
            {
                onRowEnterPress = value;
            }
        }

        public string OnRowKeyDown
        {
            get
            {
                return onRowKeyDown;
            }
            set
            {
                onRowKeyDown = value;
            }
        }

        public string OnRowClick
        {
            get
            {
                return onRowClick;
            }
            set
            {
                onRowClick = value;
            }
        }

        public string OnRowDblClick
        {
            get
            {
                return onRowDblClick;
            }
            set
            {
                onRowDblClick = value;
            }
        }

        public string OnRowMouseHover
        {
            get
            {
                return onRowMouseHover;
            }
            set
            {
                onRowMouseHover = value;
            }
        }

        /// <summary>
        /// Sent alongside the rowMouseHover event; defaults to 200.
        /// </summary>
        public int MouseHoverTime
        {
            get
            {
                return mouseHoverTime;
            }
            set
            {
                mouseHoverTime = value;
            }
        }

        public string OnBodyMouseOut
        {
            get
            {
                return onBodyMouseOut;
            }
            set
            {
                onBodyMouseOut = value;
            }
        }

        public string OnChange
        {
            get
            {
                return onChange;
            }
            set
            {
                onChange = value;
            }
        }

        public string OnGetRowNo
        {
            get
            {
                return onGetRowNo;
            }
            set
            {
                onGetRowNo = value;
            }
        }

        public string OnCellBeginEdit
        {
            get
            {
                return onCellBeginEdit;
            }
            set
            {
                onCellBeginEdit = value;
            }
        }

        public string OnRowRendering
        {
            get
            {
                return onRowRendering;
            }
            set
            {
                onRowRendering = value;
            }
        }

        public string OnCellRendering
        {
            get
            {
                return onCellRendering;
            }
            set
            {
                onCellRendering = value;
            }
        }

        public string OnNewRecord
        {
            get
            {
                return onNewRecord;
            }
            set
            {
                onNewRecord = value;
            }
        }

        public string OnRowDeleting
        {
            get
            {
                return onRowDeleting;
            }
            set
            {
                onRowDeleting = value;
            }
        }

        public string OnRowDeleted
        {
            get
            {
                return onRowDeleted;
            }
            set
            {
                onRowDeleted = value;
            }
        }

        public string OnGetLoadedItems
        {
            get
            {
                return onGetLoadedItems;
            }
            set
            {
                onGetLoadedItems = value;
            }
        }

        public string OnPagerPageBeforeChanged
        {
            get
            {
                return onPagerPageBeforeChanged;
            }
            set
            {
                onPagerPageBeforeChanged = value;
            }
        }

        public string OnNoPagerAfterSort
        {
            get
            {
                return onNoPagerAfterSort;
            }
            set
            {
                onNoPagerAfterSort = value;
            }
        }

        public string OnPagerBeforeSort
        {
            get
            {
                return onPagerBeforeSort;
            }
            set
            {
                onPagerBeforeSort = value;
            }
        }

        public string OnFocusedColumnChanged
        {
            get
            {
                return onFocusedColumnChanged;
            }
            set
            {
                onFocusedColumnChanged = value;
            }
        }

        public string OnSummaryChanged
        {
            get
            {
                return onSummaryChanged;
            }
            set
            {
                onSummaryChanged = value;
            }
        }

        public string OnSummaryLoaded
        {
            get
            {
                return onSummaryLoaded;
            }
            set
            {
                onSummaryLoaded = value;
            }
        }

        public string OnFocus
        {
            get
            {
                return onFocus;
            }
            set
            {
                onFocus = value;
            }
        }

        public string OnContextMenu
        {
            get
            {
                return onContextMenu;
            }
            set
            {
                onContextMenu = value;
            }
        }

        public string OnMultiSelecting
        {
            get
            {
                return onMultiSelecting;
            }
            set
            {
                onMultiSelecting = value;
            }
        }

        public string OnMultiSelected
        {
            get
            {
                return onMultiSelected;
            }
            set
            {
                onMultiSelected = value;
            }
        }

        public string OnPopuping
        {
            get
            {
                return onPopuping;
            }
            set
            {
                onPopuping = value;
            }
        }

        public string OnAfterResetConfig
        {
            get
            {
                return onAfterResetConfig;
            }
            set
            {
                onAfterResetConfig = value;
            }
        }

        // 属性
        public int FrozenColumnCount
        {
            // Sent to the client as frozenColumnCount.
            get
            {
                return frozenColumnCount;
            }
            set
            {
                frozenColumnCount = value;
            }
        }

        /// <summary>
        /// Comma-separated leaf column names; empty entries are dropped, names are not trimmed, and
        /// it is used only when the GridUseColumnsDisplayOrder setting is on.
        /// </summary>
        public string ColumnsDisplayOrder
        {
            get
            {
                return columnsDisplayOrder;
            }
            set
            {
                columnsDisplayOrder = value;
            }
        }
        #endregion
        #region 内部方法

        /// <summary>
        /// A saved caption wins when present and non-empty; a null name or missing configuration
        /// returns the declared caption.
        /// </summary>
        internal string GetColumnCaption(string name, string caption)
        {
            var columnsCaption = configData != null ? configData.ColumnsCaption : null;
            if (columnsCaption != null && name != null)
            {
                if (columnsCaption.ContainsKey(name))
                {
                    string value = (string)columnsCaption[name];
                    if (!string.IsNullOrEmpty(value))
                    {
                        return value;
                    }
                }
            }

            return caption;
        }

        /// <summary>
        /// For a saved entry, if the column may not be configured, the saved value is overwritten
        /// with the declared one, changing configData that is later sent to the client, and the
        /// declared value is returned; otherwise the saved value wins. With no entry the declared
        /// value is returned.
        /// </summary>
        internal bool GetColumnVisible(string name, bool visible, bool allowConfig)
        {
            var columnsVisible = configData != null ? configData.ColumnsVisible : null;

            if (columnsVisible != null && name != null)
            {
                if (columnsVisible.ContainsKey(name))
                {
                    if (!allowConfig)
                    {
                        ((IDictionary<string, object>)columnsVisible)[name] = visible;
                        return visible;
                    }
                    return (bool)columnsVisible[name];
                }
            }

            return visible;
        }

        /// <summary>
        /// Saved widths apply only while resizing is allowed and when positive; e.g. a saved 0
        /// keeps the declared width.
        /// </summary>
        internal int GetColumnWidth(string name, int width)
        {
            var columnsWidth = configData != null ? configData.ColumnsWidth : null;
            if (allowResize && columnsWidth != null && name != null)
            {
                if (columnsWidth.ContainsKey(name))
                {
                    int value = columnsWidth.GetValue<int>(name);
                    if (value > 0)
                    {
                        return value;
                    }
                }
            }

            return width;
        }

        #endregion
        #region 用户列显示顺序对象

        /// <summary>
        /// Sorts columns by an order number built from the saved order, the ColumnsDisplayOrder
        /// property or both; bands go first and leaves follow by order number, with names lacking a
        /// number counting as 0. When the feature is off, any saved order is cleared so it is not
        /// sent to the client.
        /// </summary>
        private void HandleColumnsDisplayOrder()
        {
            if (!gridUseColumnsDisplayOrder)
            {
                if (configData != null)
                {
                    configData.ClearColumnsDisplayOrder();
                }
                return;
            }

            // Records the declared leaf order and a name map; Hashtable rejects a null key, so
            // each leaf column needs a non-null Name here.
            designColumnsDisplayOrder = new List<string>(columns.Count);
            Hashtable columnsMap = new Hashtable();
            foreach (Column column in columns)
            {
                if (column.HasChildren)
                {
                    continue;
                }
                string columnName = column.Name;
                designColumnsDisplayOrder.Add(columnName);
                columnsMap[columnName] = column;
            }

            IList specifiedColumnsOrder = null;
            if (!string.IsNullOrEmpty(columnsDisplayOrder))
            {
                specifiedColumnsOrder = new List<string>(columnsDisplayOrder.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries));
            }
            var list = configData != null ? configData.ColumnsDisplayOrder : null;
            bool hasConfigData = list != null && list.Count != 0;
            bool hasSpecifiedColumnsOrder = specifiedColumnsOrder != null && specifiedColumnsOrder.Count != 0;
            IDictionary<string, int> displayOrders = null;
            // With neither source the declared order stays.
            if (!hasConfigData && !hasSpecifiedColumnsOrder)
            {
                return;
            }
            else if (hasConfigData && !hasSpecifiedColumnsOrder)
            {
                displayOrders = GetConfigColumnDisplayOrders(list, columnsMap);

                if (displayOrders.Count == 0)
                {
                    configData.ClearColumnsDisplayOrder();
                    return;
                }
            }
            else if (!hasConfigData && hasSpecifiedColumnsOrder)
            {
                displayOrders = GetSpecifiedDisplayOrders(specifiedColumnsOrder, columnsMap);
                if (displayOrders == null) return;
            }
            else
            {
                displayOrders = GetMergedDisplayOrders(specifiedColumnsOrder, configData, columnsMap) ;
                if (displayOrders == null) return;
            }
            // Bands sort before leaves, and leaves compare by order number; e.g. numbers C 0, A 1,
            // B 1 put C first and tie A with B.
            columns.Sort((column1, column2) =>
                {
                    if (column1.HasChildren && !column2.HasChildren) return -1;
                    if (column1.HasChildren && column2.HasChildren) return 0;
                    if (!column1.HasChildren && column2.HasChildren) return 1;
                    int displayOrder1;
                    if (!displayOrders.TryGetValue(column1.Name, out displayOrder1))
                    {
                        displayOrder1 = 0;
                    }
                    int displayOrder2;
                    if (!displayOrders.TryGetValue(column2.Name, out displayOrder2))
                    {
                        displayOrder2 = 0;
                    }

                    return displayOrder1 - displayOrder2;
                });
        }

        /// <summary>
        /// Saved names still present get 0, 1, 2 in saved order and stale names are skipped; when
        /// the design has more leaves than saved names, leaves still missing take their design
        /// position. e.g. design A, B, C and saved C, A give C 0, A 1, B 1.
        /// </summary>
        private IDictionary<string, int> GetConfigColumnDisplayOrders(IList columnsOrderList, Hashtable columnsMap)
        {
            IDictionary<string, int> displayOrders = new Dictionary<string, int>();
            int index = 0;

            foreach (string columnName in columnsOrderList)
            {
                if (columnsMap[columnName] == null)
                {
                    continue;
                }
                displayOrders[columnName] = index;
                index++;
            }

            if (designColumnsDisplayOrder.Count > columnsOrderList.Count)
            {
                index = 0;
                foreach (string columnName in designColumnsDisplayOrder)
                {
                    if (!displayOrders.Keys.Contains(columnName))
                    {
                        displayOrders[columnName] = index;
                    }
                    index++;
                }
            }

            return displayOrders;
        }

        /// <summary>
        /// Listed names still present get consecutive numbers; unlisted columns get no entry and
        /// sort as 0, e.g. "B,C" with columns A, B, C gives B 0, C 1 and A counted as 0.
        /// </summary>
        private IDictionary<string, int> GetColumnDisplayOrders(IList columnsOrderList, Hashtable columnsMap)
        {
            IDictionary<string, int> displayOrders = new Dictionary<string, int>();
            int index = 0;
            foreach (string columnName in columnsOrderList)
            {
                if (columnsMap[columnName] == null)
                {
                    continue;
                }
                displayOrders[columnName] = index;
                index++;
            }

            return displayOrders;
        }

        /// <summary>
        /// A list longer than the column count, bands included, gives null.
        /// </summary>
        private IDictionary<string, int> GetSpecifiedDisplayOrders(IList specifiedColumnsOrder, Hashtable columnsMap)
        {
            if (specifiedColumnsOrder.Count > this.columns.Count)
            {
                return null;
            }

            return GetColumnDisplayOrders(specifiedColumnsOrder, columnsMap);
        }

        /// <summary>
        /// Null when either list is longer than the column count; a saved list exactly as long as
        /// the columns is used alone; otherwise saved names come first, followed by property names
        /// not already present.
        /// </summary>
        private IDictionary<string, int> GetMergedDisplayOrders(IList specifiedColumnsOrder, GridConfigData configData, Hashtable columnsMap)
        {
            IList configColumnsOrder = configData.ColumnsDisplayOrder;
            IList columnsDisplayOrder = null;
            if (configColumnsOrder.Count > columns.Count || specifiedColumnsOrder.Count > columns.Count)
            {
                return null;
            }
            //当配置里的列配置信息跟定义时的列数一致时，直接按配置好的进行排序输出
            else if (configColumnsOrder.Count == columns.Count)
            {
                var displayOrders = GetColumnDisplayOrders(configColumnsOrder, columnsMap);
                if (displayOrders == null) configData.ClearColumnsDisplayOrder();
                return displayOrders;
            }
            else
            {
                columnsDisplayOrder = MergeDisplayOrders(configColumnsOrder, specifiedColumnsOrder);
                return columnsDisplayOrder == null ? null : GetColumnDisplayOrders(columnsDisplayOrder, columnsMap);
            }
        }

        /// <summary>
        /// e.g. first C, A and second A, B give C, A, B; null when the merge ends up longer than
        /// the column count. Only names from the second list are checked against what is already
        /// present.
        /// </summary>
        private List<string> MergeDisplayOrders(IList fristColumnsOrder, IList secondColumnsOrder)
        {
            List<string> orders = new List<string>(columns.Count);
            foreach (string column1 in fristColumnsOrder)
            {
                orders.Add(column1);
            }

            foreach (string column in secondColumnsOrder)
            {
                if (!orders.Contains(column))
                {
                    orders.Add(column);
                }
            }

            return orders.Count > columns.Count ? null : orders;
        }
        #endregion
    }
}
