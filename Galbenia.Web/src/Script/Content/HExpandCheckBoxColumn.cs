/*
 * Expands one column tag into several checkbox columns. When the tag is processed it requires a
 * GridView parent and adds one column per entry in Items. Each new column copies this column's
 * layout through AssignTo, then takes the item's own data field and caption. This tag's own cell
 * renders nothing. Each generated column's header shows its caption followed by modify and delete
 * link commands.
 */
namespace Galbenia.Web.Script.Content
{
    using Galbenia.Web.Script.UI;

    public class HExpandCheckBoxColumn : CustomColumn
    {
        private HExpandColumnItemCollection items;

        public override void DoTag(HtmlTextWriter writer)
        {
            if (parent == null || !(parent is GridView))
            {
                throw new ScriptTagException("请把 <HListCheckBoxColumn> 标签放到 <GridView> 标签内");
            }
            this.gridView = (GridView)parent;

            // This column never adds itself to the grid, so with no Items nothing is added at all.
            if (this.items != null)
            {
                foreach (HExpandColumnItem item in this.items)
                {
                    gridView.AddColumn(CreateColumnItem(gridView, item));
                }
            }
        }

        protected override void DoRender(HtmlTextWriter writer)
        {
            // 空
        }

        // 创建列表项
        private CustomColumn CreateColumnItem(GridView gridView, HExpandColumnItem item)
        {
            CustomColumn ccol = CreateControl<HExpandCheckBoxColumnItem>();
            ccol.Parent = gridView;
            // AssignTo runs before DataField and Caption are set, so the item's values replace the
            // copied ones.
            AssignTo(ccol);
            ccol.DataField = item.DataField;
            ccol.Caption = item.Caption;
            
            return ccol;
        }

        public HExpandColumnItemCollection Items
        {
            get { return items; }
            set { items = value; }
        }

        internal class HExpandCheckBoxColumnItem : CheckBoxColumn
        {
            protected override void DoRenderHeaderContent(HtmlTextWriter writer)
            {
                base.DoRenderHeaderContent(writer);
                
                // A non-breaking space separates the caption from the command icons.
                writer.WriteText("&nbsp;");
                writer.WriteBeginSpan();
                writer.WriteVisibleAttribute(true);
                
                RenderColumnCommand(writer, "Modify", "~/images/icons/colEdit.gif", "修改");
                RenderColumnCommand(writer, "Delete", "~/images/icons/colDel.gif", "删除");
                
                writer.WriteEndTag();
            }

            private void RenderColumnCommand(HtmlTextWriter writer, string command, string iconSrc, string iconHint)
            {
                // A new LinkCommand is created and rendered inline for each icon.
                LinkCommand cmd = CreateControl<LinkCommand>();
                cmd.Command = command;
                cmd.IconSrc = iconSrc;
                cmd.IconHint = iconHint;
                cmd.RenderTag(writer);
            }
        }
    }
}
