/*
 * Column whose row field holds a collection of detail rows. DoRender runs for each row: it resets
 * the per-row state, registers itself as the grid's expandable column, and wraps the cell in a
 * div. When details exist, that div toggles the child row on click and shows a collapse or expand
 * icon. A nested detail view registers itself through SetDetailView while the body runs. After the
 * row, GridView calls RenderChild to write an extra row that spans all visible columns and holds
 * the detail view bound to the collection.
 */
using System.Collections;

namespace Galbenia.Web.Script.Content
{
	[ChildType(typeof(DetailGridView), typeof(DetailListView),
		ChildTypeName = "ColumnControl", TypeName = "ExpandableColumnControl")]
	public class ExpandableColumn : Column
	{
		private bool expanded = true;
		private bool hasChildren = false;
		private string childId;
		private CustomListView detailView;
		private ICollection detailDataSource;
		private string expandCssClass;

		protected override void DoRender(HtmlTextWriter writer)
		{
			if (string.IsNullOrEmpty(this.DataField))
			{
				throw new MissingAttributeException("明细数据所在的 DataField");
			}
			this.gridView.ExpandableColumn = this;

			// This reset stops a row whose field is null from reusing the previous row's details.
			this.hasChildren = false;
			this.detailDataSource = null;
			this.detailView = null;

			object value = this.GetRowDataValue();
			if (value != null)
			{
				if (!(value is ICollection))
				{
					throw new ScriptException("明细数据表必须实现 ICollection");
				}
				this.detailDataSource = (ICollection)value;
				this.hasChildren = true;
			}

			writer.WriteBeginDiv();
			CssStyleCollection styles = new CssStyleCollection();

			// The left padding leaves room for the 13px-wide icon area.
			styles["padding-left"] = "13px";
			if (this.hasChildren)
			{
				// For example grid1_row3_child; RenderChild writes this same id on the detail row
				// that the click toggles.
				childId = gridView.ClientID + "_row" + gridView.CurRowIndex + "_child";
				styles.WidthWithUnit = "100%";
				writer.WriteAttribute("onclick", "_toggle(this, '" + childId + "');");
				styles["cursor"] = "pointer";
				// An empty collection still gets the click handler but no icon, and RenderChild
				// hides its row.
				if (this.detailDataSource.Count > 0)
				{
					styles.Background = string.Format("url({0}) no-repeat 2px 2px",
						context.PageInfo.GetGalbeniaWebResourceUrl("skins/content/" + (this.expanded ? "collapse" : "expand") + ".gif"));
				}
			}
			writer.WriteStyleAttribute(styles.Value);
			base.DoRender(writer);
			writer.WriteEndTag();
		}

		/// <summary>
		/// 标志是否已展开
		/// </summary>
		public bool Expanded
		{
			get
			{
				return this.expanded;
			}
			set
			{
				this.expanded = value;
			}
		}

		internal void SetDetailView(CustomListView value)
		{
			this.detailView = value;
		}

		internal void RenderChild(HtmlTextWriter writer, string cssClass, int visibleColumnCount)
		{
			if (!this.hasChildren) return;
			writer.WriteBeginTr();
			writer.WriteAttribute("_isRow", false);
			// The detail row is hidden when the column is collapsed or when the collection is
			// empty.
			writer.WriteVisibleAttribute(this.expanded && this.detailDataSource.Count > 0);
			writer.WriteIdAttribute(this.childId);
			writer.WriteBeginTd();
			// ExpandCssClass takes precedence; otherwise the cell uses the row's text class passed
			// in by GridView.
			writer.WriteClassAttribute(string.IsNullOrEmpty(this.expandCssClass) ? cssClass : this.expandCssClass);
			writer.WriteAttribute("colspan", visibleColumnCount);

			if (this.detailView != null)
			{
				// The same view instance is rebound to each row's collection just before it
				// renders.
				this.detailView.DataSource = this.detailDataSource;
				this.detailView.RenderTag(writer);
			}
			else
			{
				writer.WriteText("&nbsp;");
			}
			writer.WriteEndTag();
			writer.WriteEndTag();
		}

		public string ExpandCssClass
		{
			get
			{
				return expandCssClass;
			}
			set
			{
				expandCssClass = value;
			}
		}
	}
}
