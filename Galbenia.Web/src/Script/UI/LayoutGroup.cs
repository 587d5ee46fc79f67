/*
 * Lays out labelled controls in nested HTML tables. Horizontal groups (HPanel) place their items
 * side by side in one row, and vertical groups (VPanel) give each item its own row. Items are
 * added with AddItem as label/control pairs. BeginRender opens an optional alignment table, an
 * optional sized div and the group table; EndRender fills the table through DoRender and closes
 * the same tags in reverse order. Each item normally takes two cells, label and control, so column
 * counts are doubled in colspans. A vertical group made only of horizontal groups becomes one grid
 * whose rows are padded to the widest row, so labels and controls line up across rows.
 */
using System;
using System.Collections.Generic;
using Galbenia.Common;
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Pairs a label with the control rendered beside it; a null or empty label makes HasLabel
    /// false.
    /// </summary>
    internal class LayoutItem
    {
        private string label;
        private IWebControl control;

        internal LayoutItem(string label, IWebControl control)
        {
            this.label = label;
            this.control = control;
        }

        internal string Label
        {
            get
            {
                return label;
            }
        }

        internal bool HasLabel
        {
            get
            {
                return !String.IsNullOrEmpty(label);
            }
        }

        internal IWebControl Control
        {
            get
            {
                return control;
            }
        }
    }

    public class LayoutGroup: WebControl, ILayoutGroup
    {
        private LayoutDirection direction;
        private List<LayoutItem> items = new List<LayoutItem>();
        private bool showBorder;
        private int width;
        private int height;
        private string caption;
        private HAlign hAlign = HAlign.Left;
        private VAlign vAlign = VAlign.Top;
        /// <summary>
        /// Set in BeginRender and read in EndRender to close the same number of tags, so both must
        /// run on the same instance in that order.
        /// </summary>
        private bool hasOuterTable;
        /// <summary>
        /// True only when VAlign was explicitly set to Top; the field initializer alone leaves it
        /// false.
        /// </summary>
        private bool forceVAlignTop = false;
        /// <summary>
        /// When set, this counts as a caption, so it is drawn beside the caption text and also
        /// turns the border on.
        /// </summary>
        private PanelContainer panelContainer = null;

        internal LayoutGroup(LayoutDirection direction)
        {
            this.direction = direction;
        }

        public void SetPanelContainer(PanelContainer value)
        {
            panelContainer = value;
        }

        public void AddItem(string label, IWebControl control)
        {
            // The order of calls fixes the order of the cells or rows.
            items.Add(new LayoutItem(label, control));
        }

        protected override string GetScriptTypeName()
        {
            // No script type is named when NeedClientScript is false.
            return NeedClientScript ? "LayoutGroup" : null;
        }

        public override void DoTag(HtmlTextWriter writer)
        {
            // The tag body runs before the base handling of the tag.
            InvokeBody(writer);
            base.DoTag(writer);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);

            // The alignment table is written only for groups that are not nested in another
            // LayoutGroup; a nested group is aligned instead by the align and valign attributes
            // that DoRenderGroup writes on the parent's cell.
            hasOuterTable = (vAlign != VAlign.Default || hAlign != HAlign.Default) && !(parent is LayoutGroup);
            bool hasSize = HasSize;
            bool hasWidth = width > 0;
            if (hasOuterTable)
            {
                /*写外层用于对齐的Table*/
                writer.WriteBeginTable();
                writer.WriteTableAttribute(0, 0, 0);
                // The table stretches to full width only when it aligns horizontally without a
                // fixed width, and to full height only when it aligns away from the top. The inner
                // cell fills the table and carries the alignment.
                if (hAlign != HAlign.Default && !hasWidth)
                    writer.WriteWidthAttribute("100%");
                if (vAlign != VAlign.Top)
                    writer.WriteHeightAttribute("100%");
                writer.WriteBeginTr();
                writer.WriteBeginTd();
                writer.WriteWidthAttribute("100%");
                writer.WriteHeightAttribute("100%");
                writer.WriteAlignAttribute(hAlign);
                writer.WriteVAlignAttribute(vAlign);
            }
            if (HasSize)
            {
                /*写设置高度的Div*/
                writer.WriteBeginDiv();
                // Reads the property rather than the field, so a caption or panel container also
                // counts as a border here.
                bool showBorder = ShowBorder;
                if (showBorder)
                    writer.WriteClassAttribute("LayoutGroupBorder");

                CssStyleCollection style = new CssStyleCollection();
                // Border pixels are subtracted so the outer size stays as given; e.g. a width of
                // 300 with a border becomes 298.
                if (hasWidth)
                    style.Width = showBorder ? width - 2 : width;
                if (height > 0)
                {
                    style.Height = showBorder ? height - 2 : height;
                    // A fixed height makes overflowing content scroll inside the div.
                    style.Overflow = "auto";
                }

                // When an outer table exists, its cell already carries the horizontal alignment.
                if (!hasOuterTable)
                    style.TextAlign = hAlign;

                // Hiding is put on the div only when the div draws something itself, a border or a
                // fixed height.
                if ((showBorder || height > 0) && !Visible)
                    style.Visible = false;

                writer.WriteStyleAttribute(style.Value);
            }
            writer.WriteBeginTable();
            // Without a div, the border class goes on the table itself.
            if (!hasSize && ShowBorder)
                writer.WriteClassAttribute("LayoutGroupBorder");

            // Lets the caption row span the full width of the sized div.
            if (hasSize && HasCaption)
                writer.WriteWidthAttribute("100%");
            writer.WriteTableAttribute(0, 0, 0);

            // 不能用align=right而要用float:right因为表格会花屏
            if (context.Browser.IsStandard && hasWidth && hAlign == HAlign.Right)
                writer.WriteStyleAttribute("float:right");
            else if (hAlign == HAlign.Right)
                writer.WriteAlignAttribute("right");
        }

        private bool HasSize
        {
            get
            {
                return width > 0 || height > 0;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }

        private static void DoRenderVSpacer(HtmlTextWriter writer)
        {
            // Uses the default spacer row class.
            DoRenderVSpacer(writer, "LayoutGroupVSpacer");
        }

        /// <summary>
        /// Writes a row holding one empty cell with the given class.
        /// </summary>
        private static void DoRenderVSpacer(HtmlTextWriter writer, string cssClass)
        {
            writer.WriteBeginTr();
            writer.WriteBeginTd();
            writer.WriteClassAttribute(cssClass);
            writer.WriteEndTag();
            writer.WriteEndTag();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            // A captioned group gets its top spacer from DoRenderCaption, so only a bordered group
            // without a caption adds one here.
            bool hasBorder = ShowBorder;
            // 为不显示Caption但横排居下时增加VSpacer，因为布局需要
            if (hasBorder && !HasCaption)
                DoRenderVSpacer(writer);
            else if (!hasBorder && direction == LayoutDirection.Horz && (parent == Page || parent is VPanel))
                DoRenderVSpacer(writer);

            // Writes the caption and item rows into the open group table.
            DoRender(this, writer);

            // A bordered group ends with a spacer row below its contents.
            if (hasBorder)
                DoRenderVSpacer(writer);

            // Closes the group table, then the sized div, then the cell, row and table of the
            // alignment table, mirroring BeginRender.
            writer.WriteEndTag();
            if (HasSize)
                writer.WriteEndTag();

            if (hasOuterTable)
            {
                writer.WriteEndTag();
                writer.WriteEndTag();
                writer.WriteEndTag();
            }
        }

        private static void DoRender(LayoutGroup group, HtmlTextWriter writer)
        {
            int maxColumn = 0;
            // Only a vertical group can become a grid.
            if (group.Direction == LayoutDirection.Vert)
            {
                // hasNonGroup ends up true for any item that is not a horizontal LayoutGroup,
                // including vertical sub-groups, and that turns grid mode off.
                bool hasNonGroup = false;
                foreach (LayoutItem item in group.Items)
                {
                    LayoutItem li = (LayoutItem)item;
                    if (li.Control is LayoutGroup)
                    {
                        LayoutGroup sub = (LayoutGroup)li.Control;
                        // maxColumn becomes the item count of the widest horizontal sub-group;
                        // e.g. rows with 2, 4 and 3 items give 4.
                        if (sub.Direction == LayoutDirection.Horz)
                            maxColumn = Math.Max(maxColumn, sub.Items.Count);
                        else
                            hasNonGroup = true;
                    }
                    else
                        hasNonGroup = true;
                }
                // In grid mode one shared caption spans maxColumn columns, and then each
                // horizontal sub-group is written as one row of this table, padded to maxColumn.
                // The first row gets no vertical space; every later row does.
                if (maxColumn > 0 && !hasNonGroup)
                {
                    DoRenderCaption(group, writer, maxColumn);
                    bool hasVSpace = false;
                    foreach (LayoutItem item in group.Items)
                    {
                        LayoutItem li = (LayoutItem)item;
                        LayoutGroup sub = (LayoutGroup)li.Control;
                        // A hidden group hides its children by setting their Visible to false, and
                        // that change stays on the child controls.
                        if (!group.Visible)
                            sub.Visible = false;

                        if (sub.Direction == LayoutDirection.Horz)
                            DoRenderGroup(sub, writer, maxColumn, hasVSpace);

                        if (!hasVSpace)
                            hasVSpace = true;
                    }
                }
                else
                    DoRenderGroup(group, writer, 0, false);
            }
            else
                DoRenderGroup(group, writer, 0, false);
        }

        private static string GetItemCssClass(string cssClass, string vSpaceCssClass, bool hasVSpace)
        {
            // Adds the spacing class only when hasVSpace is set.
            if (hasVSpace)
            {
                cssClass = HtmlUtils.JoinCssClass(cssClass, vSpaceCssClass);
            }
            return cssClass;
        }

        private static void DoRenderGroup(LayoutGroup group, HtmlTextWriter writer, int maxColumn, bool hasVSpace)
        {
            DoRenderCaption(group, writer, maxColumn);
            bool rowOnVert = group.Direction == LayoutDirection.Vert;

            if (!rowOnVert)
            {
                // <tr>
                writer.WriteBeginTr();
                // In a horizontal group the whole group is one row, and that row carries the
                // group's visibility.
                writer.WriteVisibleAttribute(group.Visible);

                /* support client find by tag name */
                if (maxColumn > 0 && group.NeedClientScript)
                {
                    // In grid mode the sub-group is drawn by this method rather than through its
                    // own tag, so its row takes the client ID and the init script.
                    writer.WriteIdAttribute(group.ClientID);
                    group.RegisterInitScript(writer);
                }
            }
            // Counts the items rendered so far; zero marks the first item.
            int adjacentHPanelCount = 0;
            // Extra logical columns taken by spans; they are subtracted from the padding at the
            // end.
            int colSpanAdjust = 0;
            foreach (LayoutItem item in group.Items)
            {
                LayoutItem li = (LayoutItem)item;
                IWebControl ctrl = li.Control;
                if (!group.Visible)
                    ctrl.Visible = false;
                bool controlVisible = ctrl.Visible;

                bool first = adjacentHPanelCount == 0;
                if (rowOnVert)
                {
                    writer.WriteBeginTr();
                    writer.WriteVisibleAttribute(controlVisible);
                    // In a vertical group every item after the first gets the vertical-space
                    // classes, whatever value was passed in.
                    hasVSpace = !first;
                }
                bool showLabel = ctrl.ShowLabel;

                // render label
                if (showLabel)
                {
                    writer.WriteBeginTd();
                    if (rowOnVert)
                        writer.WriteAlignAttribute("right");
                    bool hasLabel = li.HasLabel;

                    // A labelless first item gets its own class, separate from later labelless
                    // items.
                    string cssClass = hasLabel ? "LayoutItemLabel" : (first ? "LayoutFirstItemNoLabel" : "LayoutItemNoLabel");
                    writer.WriteClassAttribute(cssClass);

                    if (!rowOnVert)
                        writer.WriteVisibleAttribute(controlVisible);

                    if (hasLabel)
                    {
                        if (hasVSpace)
                        {
                            writer.WriteBeginInlineTag("div");
                            writer.WriteClassAttribute("LayoutItemLabelVSpace");
                        }
                        // Spaces become non-breaking so that a label stays on one line.
                        string labelText = StringUtils.Replace(li.Label, " ", "&nbsp;", StringComparison.Ordinal);
                        // When the control has a label click handler, the label text becomes a
                        // link with a no-op href that carries the control's LabelHint and the
                        // LabelLink class.
                        if (!String.IsNullOrEmpty(ctrl.OnLabelClick))
                        {
                            A a = new A("javascript:;", labelText, null, ctrl.LabelHint, "LabelLink");
                            labelText = a.Render();
                        }
                        // The label is tied to the control's client ID and access key.
                        writer.WriteInlineLabel(labelText, ctrl.ClientID, ctrl.AccessKey, ctrl.Visible, false, null, li.Control.LabelStyle);
                        if (hasVSpace)
                        {
                            // 因为不能在NOBR里面放DIV
                            writer.WriteEndInlineTag(false);
                        }
                    }
                    // Closes the label cell.
                    writer.WriteEndInlineTag();
                }

                bool subGroup = ctrl is LayoutGroup;

                writer.WriteBeginTd();

                string controlClass = "LayoutItemControl";
                // Without a label cell, the control cell also takes the label class and spans both
                // cells of its column.
                if (!showLabel)
                    controlClass = HtmlUtils.JoinCssClass("LayoutItemLabel", controlClass);

                // Nested groups get no control class; only the spacing class may apply to them.
                string itemCssClass = GetItemCssClass(subGroup ? null : controlClass,
                    "LayoutItemControlVSpace", hasVSpace);
                writer.WriteClassAttribute(itemCssClass);

                // A colSpan of 0 writes no attribute.
                int colSpan = showLabel ? 0 : 2;
               
                if (!rowOnVert)
                {
                    writer.WriteVisibleAttribute(controlVisible);
                    // Horizontal groups are cast to HPanel to read ColSpan.
                    int groupColSpan = ((HPanel)group).ColSpan;
                    if (groupColSpan > 1)
                    {
                        // A group-level span widens the control cell of every item. E.g. ColSpan 2
                        // with a label gives colspan 3, so the label and control fill 4 cells,
                        // which is two columns, and each item adds 1 to colSpanAdjust.
                        colSpan += groupColSpan * 2 - 1;
                        colSpanAdjust += groupColSpan - 1;
                    }
                    else
                    {
                        if (subGroup && ctrl is HPanel)
                        {
                            HPanel panel = (HPanel)ctrl;
                            if (panel.ColSpan > 1)
                            {
                                // This cell takes on the span of a nested HPanel. E.g. ColSpan 3
                                // with a label gives colspan 5, and with the label cell that makes
                                // 6 cells, three columns; it also adds 2 to colSpanAdjust.
                                colSpan = panel.ColSpan * 2 - (showLabel ? 1 : 0);
                                colSpanAdjust += panel.ColSpan - 1;
                                // The span is used by the parent cell and reset to 1, so the child
                                // does not apply it again.
                                panel.ColSpan = 1;
                            }
                        }
                    }
                }
                else //rowOnVert
                    writer.WriteAttribute("_vert", true);

                if (colSpan > 0)
                    writer.WriteAttribute("colspan", colSpan);

                if (subGroup)
                {
                    // 没有指定尺寸才可能自适应对方向进行调整
                    LayoutGroup child = (LayoutGroup)ctrl;
                    // The parent cell aligns only child groups without a size; a sized child sets
                    // its own text alignment in its div.
                    if (!child.HasSize)
                    {
                        writer.WriteAlignAttribute(child.HAlign, false);
                    }
                    writer.WriteVAlignAttribute(child.VAlign);
                }
                else
                {
                    writer.WriteAlignAttribute("left");
                    // Plain controls are top-aligned only when the group's VAlign was explicitly
                    // set to Top.
                    if (group.forceVAlignTop)
                        writer.WriteVAlignAttribute(VAlign.Top);
                }

                try
                {
                    ctrl.RenderTag(writer);
                }
                catch (Exception ex)
                {
                    // Every failure is rethrown as a ScriptException, with a non-script exception
                    // wrapped as the inner exception. It gets the location of the failing control
                    // unless it already has one, and groups never stamp their own location, so the
                    // innermost control's location is kept.
                    ScriptException e;
                    if (ex is ScriptException)
                        e = ex as ScriptException;
                    else
                        e = new ScriptException(ex.Message, ex);
                    if (!(ctrl is LayoutGroup) && e.Location == null)
                        e.Location = ctrl.Location;
                    throw e;
                }

                writer.WriteEndTag();// </td>

                // A vertical group closes the row of each item.
                if (rowOnVert)
                    writer.WriteEndTag();

                ++adjacentHPanelCount;
            }
            if (!rowOnVert)
            {
                // In grid mode a short row is padded with one filler cell; e.g. maxColumn 4 with 2
                // items and colSpanAdjust 1 leaves 1 column, written as a colspan of 2. Outside
                // grid mode maxColumn is 0, so no filler is written.
                int colSpan = maxColumn - group.Items.Count - colSpanAdjust;
                if (colSpan > 0)
                {
                    writer.WriteBeginTd();
                    writer.WriteAttribute("colspan", colSpan * 2);
                    writer.WriteEndTag();
                }

                writer.WriteEndTag();// </tr>
            }
        }

        private static void DoRenderCaption(LayoutGroup group, HtmlTextWriter writer, int maxColumn)
        {
            if (!group.HasCaption)
                return;
            bool hasPanelContainer = group.panelContainer != null;

            writer.WriteBeginTr();
            writer.WriteBeginTd();
            writer.WriteClassAttribute("LayoutGroupCaption");
            if (maxColumn == 0)
            {
                // Outside grid mode the caption spans every item of a horizontal group, or one
                // column of a vertical group; a horizontal group with no items gets no colspan.
                maxColumn = group.Direction == LayoutDirection.Horz ? group.Items.Count : 1;
            }
            if (maxColumn > 0)
            {
                writer.WriteAttribute("colspan", maxColumn * 2);
            }

            if (hasPanelContainer)
            {
                // With a panel container, the caption and the container sit side by side in a
                // nested table, 98% wide, inside the caption cell.
                writer.WriteBeginTable();
                writer.WriteTableAttribute();
                writer.WriteWidthAttribute("98%");
                writer.WriteBeginTBody();
                writer.WriteBeginTr();
                writer.WriteBeginTd();
            }

            // Goes on the innermost open cell: the nested table's cell, or else the caption cell.
            writer.WriteAlignAttribute(HAlign.Left, false);
            writer.WriteText(group.Caption);
            // Closes the cell that holds the caption text.
            writer.WriteEndTag();

            if (hasPanelContainer)
            {
                writer.WriteBeginTd();
                group.panelContainer.RenderTagWithoutScript(writer);
                // Closes the container cell, then the nested row, tbody and table, and finally the
                // caption cell.
                writer.WriteEndTag();
                writer.WriteEndTag();
                writer.WriteEndTag();
                writer.WriteEndTag();
                writer.WriteEndTag();
            }

            // Closes the caption row.
            writer.WriteEndTag();

            // 为显示Caption的情形增加VSpacer
            DoRenderVSpacer(writer);
        }

        internal LayoutDirection Direction
        {
            get
            {
                return direction;
            }
        }

        internal List<LayoutItem> Items
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// 宽度。指定后会自动显示边框。
        /// </summary>
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        /// <summary>
        /// 高度。指定后会自动显示边框。
        /// </summary>
        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        /// <summary>
        /// 是否显示边框
        /// </summary>
        public bool ShowBorder
        {
            get
            {
                // A caption or panel container forces the border on, whatever value was set.
                return showBorder || HasCaption;
            }
            set
            {
                showBorder = value;
            }
        }

        protected bool HasCaption
        {
            get
            {
                return !String.IsNullOrEmpty(caption) || panelContainer != null;
            }
        }

        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                caption = value;
            }
        }

        public HAlign HAlign
        {
            get
            {
                return hAlign;
            }
            set
            {
                hAlign = value;
            }
        }

        public VAlign VAlign
        {
            get
            {
                return vAlign;
            }
            set
            {
                // Recorded before the value is stored, so only an explicit Top triggers top
                // alignment of plain controls.
                forceVAlignTop = value == VAlign.Top;
                vAlign = value;
            }
        }
    }

    /// <summary>
    /// A horizontal group whose ColSpan lets it take several columns of a parent grid row, or
    /// widens each of its own items.
    /// </summary>
    [ChildType(typeof(IWebControl), TypeName = "Control")]
    public class HPanel: LayoutGroup
    {
        private int colSpan;

        public HPanel() : base(LayoutDirection.Horz)
        {
        }

        /// <summary>
        /// 指定该面板控件占据的列数
        /// </summary>
        public int ColSpan
        {
            get
            {
                return colSpan;
            }
            set
            {
                colSpan = value;
            }
        }
    }
    
    /// <summary>
    /// A vertical group that gives each item its own row.
    /// </summary>
    [ChildType(typeof(IWebControl), TypeName = "Control")]
    public class VPanel: LayoutGroup
    {
        public VPanel() : base(LayoutDirection.Vert)
        {
        }
    }
}
