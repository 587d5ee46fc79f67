/*
 * List controls that render one page of a data source through a single ListTemplate child. The
 * ListTemplate registers itself with its parent ListView or FloatView through SetTemplate, which
 * rejects a second template. EndRender runs the body, checks that a template exists, builds the
 * bottom pager, renders the rows and then the pager. ListView lays items out as a table, either
 * one item per row or ColumnSplit items per row; FloatView writes each item as a left-floated div
 * inside one cell. InstanceView renders its body once, with a single DataSource object as the row
 * data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace Galbenia.Web.Script.Content {
	/// <summary>
	/// Adds the rowClick and rowDblClick script events from OnRowClick and OnRowDblClick, and holds
	/// the ListTemplate set by subclasses.
	/// </summary>
	public abstract class CommonListView : CustomListView {
		protected override void InitScript() {
			base.InitScript();
			AddScriptEvent("rowClick", onRowClick);
			AddScriptEvent("rowDblClick", onRowDblClick);
		}

		protected override void DoCalculatePageSize() {
			//override: by default, does not calculate page size by itself
		}

		public string ColumnWidth {
			get { return columnWidth; }
			set { columnWidth = value; }
		}

		public string OnRowClick {
			get { return this.onRowClick; }
			set { this.onRowClick = value; }
		}

		public string OnRowDblClick {
			get { return this.onRowDblClick; }
			set { this.onRowDblClick = value; }
		}

		private string onRowClick, onRowDblClick, columnWidth;
		protected ListTemplate listTemplate;
	}

	[ChildType(typeof(ListTemplate), TypeName = "ListViewControl")]
	public class ListView : CommonListView {
		//fields
		private const string cListView = "ListView";

		//properties
		public int ColumnSplit {
			get { return this.columnSplit; }
			set { this.columnSplit = value; }
		}

		protected override string GetScriptTypeName() {
			// No client script type is named unless NeedClientScript is true.
			return NeedClientScript ? cListView : null;
		}

		protected override void BeginRender(HtmlTextWriter writer) {
			base.BeginRender(writer);
			// The top pager is written before the wrapper div opens.
			CreateThenRenderTopPagger(writer);

			writer.WriteBeginDiv();
		}

		protected override void EndRender(HtmlTextWriter writer) {
			base.EndRender(writer);
			InvokeBody(writer);

			// The check comes after InvokeBody, because the child ListTemplate registers itself
			// through SetTemplate from its DoTag.
			if (this.listTemplate == null) {
				throw new ScriptException("ListView 中必须有一个 ListTemplate");
			}

			CreateBottomPagger();

			DoRenderBody(writer);

			writer.WriteEndTag();

			RenderBottomPagger(writer);
		}

		protected override void DoRenderBody(HtmlTextWriter writer) {
			writer.WriteBeginTable();
			writer.WriteTableAttribute(true);
			writer.WriteClassAttribute(string.IsNullOrEmpty(CssClass) ? cListView : CssClass);

			// Column mode means ColumnSplit > 1. The table is 100% wide except in column mode with
			// an explicit ColumnWidth.
			bool isColumnListView = this.ColumnSplit > 1;
			bool hasColumnWidth = !string.IsNullOrEmpty(ColumnWidth);
			writer.WriteWidthAttribute(isColumnListView && hasColumnWidth ? null : "100%");
			writer.WriteBeginTBody();

			ICollection pageDataSource = GetPageDataSource();
			if (pageDataSource != null) {
				// A null width makes DoRenderRow use one table row per item. In column mode the
				// width is either ColumnWidth or an equal share; for example, ColumnSplit 3 gives
				// 33.3%.
				string columnWidth = !isColumnListView ? null
					: hasColumnWidth ? ColumnWidth
					: (100M / this.ColumnSplit).ToString("n1") + '%';
				int rowCount = 0;
				foreach (object data in pageDataSource) {
					DoRowRendering(data);

					// A row opens at each group's first item and closes after its last. With
					// ColumnSplit 3 and 7 items, rows open at items 0, 3 and 6 and close after
					// items 2 and 5. The last row then gets 2 empty cells before it is closed
					// below.
					if (isColumnListView && rowCount % this.ColumnSplit == 0)
						writer.WriteBeginTr();

					DoRenderRow(writer, data, columnWidth);

					if (isColumnListView && rowCount % this.ColumnSplit == this.ColumnSplit - 1)
						writer.WriteEndTag();

					rowCount++;
				}

				if (isColumnListView) {
					int remain = rowCount % this.ColumnSplit;
					if (remain > 0) {
						for (int i = 0; i < this.ColumnSplit - remain; i++) {
							writer.WriteBeginTd();
							writer.WriteEndTag();
						}
						writer.WriteEndTag();
					}
				}
			}

			writer.WriteEndTag();
			writer.WriteEndTag();
		}

		private void DoRenderRow(HtmlTextWriter writer, object rowData, string columnWidth) {
			// Without a column width, each item gets its own row carrying the row key. With one,
			// the key and width go on the item's cell.
			bool hasColumnSplit = columnWidth != null;
			if (!hasColumnSplit) {
				writer.WriteBeginTr();
				RenderRowDataKeyValue(writer, rowData);
			}

			writer.WriteBeginTd();
			if (hasColumnSplit)
				RenderRowDataKeyValue(writer, rowData);

			if (hasColumnSplit)
				writer.WriteWidthAttribute(columnWidth);

			writer.WriteVAlignAttribute("top");

			// GetRowCssClass receives the template's CssClass and EvenRowCssClass for alternating
			// rows.
			string cssClass = GetRowCssClass(listTemplate.CssClass, listTemplate.EvenRowCssClass);
			writer.WriteClassAttribute(cssClass);

			// DoRowRendering has already run for this item before the template renders it.
			listTemplate.RenderTag(writer);

			writer.WriteEndTag();

			if (!hasColumnSplit)
				writer.WriteEndTag();
		}

		protected override void DoRenderRow(HtmlTextWriter writer, IHashObject rowData) {
			DoRenderRow(writer, rowData, null);
		}

		internal void SetTemplate(ListTemplate listTemplate) {
			if (this.listTemplate != null) {
				throw new ScriptException("ListView 中只能有一个 ListTemplate");
			}
			this.listTemplate = listTemplate;
		}

		/// <summary>
		/// The default of 1 means one item per table row.
		/// </summary>
		private int columnSplit = 1;
	}

	[ChildType(TypeName = "ListViewControl")]
	public class FloatView : CommonListView {
		//fields
		private const string cFloatView = "FloatView";

		protected override void InitScript() {
			base.InitScript();
			AddScriptProperty("columnWidth", ColumnWidth, 100);
			AddScriptProperty("itemMargin", this.itemMargin);
		}

		protected override string GetScriptTypeName() {
			return NeedClientScript ? cFloatView : null;
		}

		protected override void BeginRender(HtmlTextWriter writer) {
			base.BeginRender(writer);
			// The page size is computed before the top pager is created.
			DoCalculatePageSize();
			CreateThenRenderTopPagger(writer);

			writer.WriteBeginDiv();
			writer.WriteClassAttribute(CssClass);
		}

		public int DefaultRowCount {
			get { return this.defaultRowCount; }
			set { this.defaultRowCount = value; }
		}

		/// <summary>
		/// Items per page is DefaultRowCount times the number of whole columns that fit. For
		/// example, width 800, ColumnWidth "150" and DefaultRowCount 3 give 3 × (800 / 150) = 3 × 5
		/// = 15. A zero row count, width or column width, or an unparsable value, leaves the page
		/// size unchanged.
		/// </summary>
		protected override void DoCalculatePageSize() {
			if (defaultRowCount == 0 || string.IsNullOrEmpty(ColumnWidth))
				return;

			// The style width is used first; if it is 0, the width comes from the context entry
			// named by Settings.ClientWidthContextName.
			int rootWidth = Style.Width;
			//Server-Script: if not found root width defined in style then use client's width instead
			if (rootWidth == 0) {
				int.TryParse(Context[Settings.ClientWidthContextName].ToString(), out rootWidth);
			}
			if (rootWidth == 0)
				return;

			int columnWidth = 0;
			int.TryParse(ColumnWidth, out columnWidth);
			if (columnWidth == 0)
				return;

			PagerPageSize = this.defaultRowCount * (rootWidth / columnWidth);
		}

		protected override void EndRender(HtmlTextWriter writer) {
			base.EndRender(writer);
			InvokeBody(writer);

			if (this.listTemplate == null) {
				throw new ScriptException("FloatView 中必须有一个 ListTemplate");
			}

			CreateBottomPagger();

			DoRenderBody(writer);

			writer.WriteEndTag();

			RenderBottomPagger(writer);
		}

		protected override void DoRenderBody(HtmlTextWriter writer) {
			writer.WriteBeginTable();
			writer.WriteTableAttribute(true);
			writer.WriteWidthAttribute("100%");
			writer.WriteBeginTBody();

			writer.WriteBeginTr();
			//只能有一个 td， 以在 TABLE 下设置成块(style="display:block")
			writer.WriteBeginTd();

			ICollection pageDataSource = GetPageDataSource();
			if (pageDataSource != null) {
				// All items go into the single cell as floated divs.
				foreach (object data in pageDataSource) {
					DoRenderRow(writer, data);
				}
			}

			writer.WriteEndTag();
			writer.WriteEndTag();
			writer.WriteEndTag();
			writer.WriteEndTag();
		}

		private void DoRenderRow(HtmlTextWriter writer, object rowData) {
			writer.WriteBeginDiv();
			writer.WriteClassAttribute(GetItemCssClass());
			writer.WriteStyleAttribute(GetItemStyle());

			// Unlike ListView, DoRowRendering runs after the item's div and row key have been
			// written.
			RenderRowDataKeyValue(writer, rowData);

			DoRowRendering(rowData);

			listTemplate.RenderTag(writer);

			writer.WriteEndTag();
		}

		/// <summary>
		/// For example, ColumnWidth "150" gives "float:left;overflow:hidden;width:150px;" followed
		/// by the template's CssStyle.
		/// </summary>
		protected string GetItemStyle() {
			string widthStyle = "";
			if (!string.IsNullOrEmpty(ColumnWidth)) {
				widthStyle = string.Format("width:{0}px;", ColumnWidth);
			}
			return string.Format("float:left;overflow:hidden;{0}{1}", widthStyle, listTemplate.CssStyle);
		}

		protected string GetItemCssClass() {
			// The class is built on the first call and cached, so later changes to the template's
			// CssClass are not picked up.
			if (string.IsNullOrEmpty(itemCssClass)) {
				itemCssClass = "FloatItem " + listTemplate.CssClass;
			}
			return itemCssClass;
		}

		protected override void DoRenderRow(HtmlTextWriter writer, IHashObject rowData) {
			DoRenderRow(writer, (object)rowData);
		}

		internal void SetTemplate(ListTemplate listTemplate) {
			if (this.listTemplate != null) {
				throw new ScriptException("FloatView 中只能有一个 ListTemplate");
			}
			this.listTemplate = listTemplate;
		}

		public int ItemMargin {
			get { return this.itemMargin; }
			set { this.itemMargin = value; }
		}

		/// <summary>
		/// A DefaultRowCount of 0 disables the page-size calculation.
		/// </summary>
		private int defaultRowCount = 0, itemMargin = -1;
		private string itemCssClass;
	}

	[ChildType(TypeName = "Control")]
	public class ListTemplate : ContentTag {
		//properties
		public string EvenRowCssClass {
			get { return this.evenRowCssClass; }
			set { this.evenRowCssClass = value; }
		}
		/// <summary>
		/// Registers this template with its ListView (or subclass) or FloatView parent; any other
		/// parent throws ScriptTagException.
		/// </summary>
		override public void DoTag(HtmlTextWriter writer) {
			if (parent == null || !typeof(ListView).IsAssignableFrom(parent.GetType()) && !(parent is FloatView)) {
				throw new ScriptTagException("请把 <ListTemplate> 标签放到 <ListView>或<FloatView> 标签内");
			}

			if (parent is ListView) {
				ListView listView = parent as ListView;
				listView.SetTemplate(this);
			} else {
				FloatView floatView = parent as FloatView;
				floatView.SetTemplate(this);
			}
		}

		protected override void DoRender(HtmlTextWriter writer) {
			// Renders the child tags for the current item.
			InvokeBody(writer);
		}

		string evenRowCssClass;
	}

	[ChildType(TypeName = "Control")]
	public class InstanceView : ContentControl, IRowContainer, IUpdatePanel, ICustomView {
		//override
		public override string ClientID {
			// Without client script the control has no client ID.
			get { return NeedClientScript ? base.ClientID : null; }
		}
		protected override string GetScriptTypeName() {
			return NeedClientScript ? "InstanceView" : null;
		}
		protected override void BeginRender(HtmlTextWriter writer) {
			base.BeginRender(writer);
			writer.WriteBeginDiv();
		}
		protected override void EndRender(HtmlTextWriter writer) {
			base.EndRender(writer);
			RenderBody(writer);
			writer.WriteEndTag();
		}

		//implement
		object IRowContainer.CurRowIndex {
			get { return 0; }
		}
		object IRowContainer.CurRowData {
			get { return this.dataSource; }
		}

		//interface
		public void RenderBody(HtmlTextWriter writer) {
			// The DataSource is exposed to child tags as rowData, and IRowContainer reports it as
			// the only row, at index 0.
			context["rowData"] = new ContextRowData(dataSource);
			InvokeBody(writer);
		}

		public object DataSource {
			get { return this.dataSource; }
			set { this.dataSource = value; }
		}

		public string Width {
			get { return Style.WidthWithUnit; }
			set { Style.WidthWithUnit = value; }
		}

		private object dataSource;
	}
}
