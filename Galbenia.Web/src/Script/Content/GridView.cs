/*
 * Table view that renders a paged data source as rows of typed columns and describes itself to
 * client script. InitScript walks the visible columns, recording their names, hint menus, the
 * visible positions of check box, radio button and command columns, and the row number format. The
 * setters for the single-instance kinds throw when a second, different value arrives. Rendering
 * writes the top pager and opens a div. EndRender then invokes the body, builds the bottom pager,
 * writes the table, closes the div and writes the bottom pager. Each row writes hidden column
 * values as attributes of its tr, then its visible cells, then any expandable column's detail row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.Content
{
	[ChildType(typeof(CustomColumn), TypeName = "GridViewControl")]
	public class GridView : CustomListView
	{
		public const string ModifyCommand = "Modify";
		public const string DeleteCommand = "Delete";
		private const string cGridView = "GridView";

		protected override string GetScriptTypeName()
		{
			return NeedClientScript ? cGridView : null;
		}

		private IList<int> floatHintColumnIndices;
		private IList<int> checkBoxColumnIndices;
		private ExpandableColumn expandableColumn;

		private string rowNoColumnTextFormat;

		private bool showHeader;
		private string headerCssClass;
		private string textCssClass;
		private string evenRowTextCssClass;
		private string onCheckBoxClick;
		private string onRadioButtonClick;
		private string onColumnCommand;

		protected override void InitScript()
		{
			base.InitScript();
			AddScriptProperty("showHeader", showHeader, false);
			AddScriptProperty("floatHintColumnIndices", floatHintColumnIndices);

			IList<string> columnNames = new List<string>();
			// Only visible columns advance visibleIndex, so the indices sent to the client match
			// rendered cell positions. For example, with columns [A, hidden H, B], B gets index 1.
			int visibleIndex = 0;
			IDictionary<string, string> hintMenus = null;
			foreach (CustomColumn customColumn in this.Columns)
			{
				if (customColumn.Visible)
				{
					columnNames.Add(customColumn.Name);
					if (!string.IsNullOrEmpty(customColumn.HintMenu))
					{
						if (hintMenus == null)
						{
							hintMenus = new Dictionary<string, string>();
						}
						hintMenus.Add(visibleIndex.ToString(), customColumn.HintMenu);
					}
					if (customColumn is CheckBoxColumn)
					{
						// Running this again over the same columns does no harm: duplicate check
						// box indices are skipped, and the single-column setters accept an
						// unchanged value.
						this.AddCheckBoxColumnIndex(visibleIndex);
					}
					else if (customColumn is RadioButtonColumn)
					{
						this.RadioButtonColumnIndex = visibleIndex;
					}
					else if (customColumn is CommandColumn)
					{
						this.CommandColumnIndex = visibleIndex;
					}
					else if (customColumn is RowNoColumn)
					{
						this.RowNoColumnTextFormat = ((RowNoColumn)customColumn).TextFormat;
					}
					visibleIndex++;
				}
			}

			AddScriptProperty("columnNames", columnNames);
			AddScriptProperty("checkBoxColumnIndices", checkBoxColumnIndices);
			AddScriptProperty("radioButtonColumnIndex", radioButtonColumnIndex, -1);
			AddScriptProperty("commandColumnIndex", commandColumnIndex, -1);
			AddScriptProperty("rowNoColumnTextFormat", rowNoColumnTextFormat);

			AddScriptProperty("hintMenus", hintMenus);
			AddScriptEvent("checkBoxClick", onCheckBoxClick);
			AddScriptEvent("radioButtonClick", onRadioButtonClick);
			AddScriptEvent("columnCommand", onColumnCommand);
		}

		protected override void DoCalculatePageSize()
		{
		}

		protected override void BeginRender(HtmlTextWriter writer)
		{
			base.BeginRender(writer);
			CreateThenRenderTopPagger(writer);
			writer.WriteBeginDiv();
		}

		protected override void EndRender(HtmlTextWriter writer)
		{
			base.EndRender(writer);
			InvokeBody(writer);
			CreateBottomPagger();
			DoRenderBody(writer);
			writer.WriteEndTag();
			RenderBottomPagger(writer);
		}

		protected override void DoRenderBody(HtmlTextWriter writer)
		{
			writer.WriteBeginTable();
			writer.WriteTableAttribute(true);
			writer.WriteClassAttribute(string.IsNullOrEmpty(this.CssClass) ? cGridView : this.CssClass);
			// Any non-empty Width sets the table width to 100%, whatever value Width holds.
			if (!string.IsNullOrEmpty(this.Width))
			{
				writer.WriteWidthAttribute("100%");
			}
			// A grid with no columns fails here, before any header or row is written.
			if (columns.Count == 0)
			{
				throw new ScriptException("GridView 中至少必须有一列");
			}
			if (showHeader)
			{
				writer.WriteBeginTHead();
				writer.WriteBeginTr();
				foreach (CustomColumn customColumn in columns)
				{
					if (customColumn.Visible)
					{
						customColumn.RenderHeader(writer, this.headerCssClass);
					}
				}
				writer.WriteEndTag();
				writer.WriteEndTag();
			}

			// A null page source produces a table with no tbody.
			ICollection pageDataSource = GetPageDataSource();
			if (pageDataSource != null)
			{
				writer.WriteBeginTBody();
				bool hasHeader = showHeader;
				bool first = true;
				foreach (object rowData in pageDataSource)
				{
					DoRowRendering(rowData);

					// Widths are requested only for the first row, and only when there is no
					// header. With ShowHeader false, rows get true, false, false and so on; with a
					// header, every row gets false.
					DoRenderRow(writer, rowData, (hasHeader ? false : first));
					if (first) first = false;
				}
				writer.WriteEndTag();
			}

			writer.WriteEndTag();
		}

		private void DoRenderRow(HtmlTextWriter writer, object rowData, bool renderWidth)
		{
			writer.WriteBeginTr();
			this.RenderRowDataKeyValue(writer, rowData);
			// Hidden values must be written before any cell so that they land as attributes of the
			// tr, e.g. _id="42".
			foreach (CustomColumn customColumn in columns)
			{
				CustomColumn column = customColumn;
				if (column is HiddenColumn)
				{
					HiddenColumn hiddenColumn = (HiddenColumn)column;
					string name = hiddenColumn.Name;
					if (string.IsNullOrEmpty(name))
					{
						throw new ScriptException("HiddenColumn 必须设置 Name 属性");
					}
					writer.WriteAttribute("_" + name, ContentTag.GetRowDataText(rowData, hiddenColumn.DataField));
				}
			}

			// The class is computed once per row and shared by all of that row's cells and its
			// detail row.
			string rowTextClass = GetRowCssClass(this.textCssClass, this.evenRowTextCssClass);

			int columnIndex = 0;
			foreach (CustomColumn customColumn2 in columns)
			{
				CustomColumn column = customColumn2;
				if (!column.Visible) continue;

				column.RenderText(writer, rowData, renderWidth, rowTextClass);
				// After the loop, columnIndex equals the number of visible columns; the detail row
				// uses it as its colspan.
				columnIndex++;
			}

			writer.WriteEndTag();

			// This field is set by ExpandableColumn.DoRender while the cells above render.
			if (expandableColumn != null)
			{
				expandableColumn.RenderChild(writer, rowTextClass, columnIndex);
			}
		}

		protected override void DoRenderRow(HtmlTextWriter writer, IHashObject rowData)
		{
			// Rows rendered through the base class path always request widths.
			this.DoRenderRow(writer, rowData, true);
		}

		public void AddColumn(CustomColumn column)
		{
			// The column is bound to this grid first, so its grid reference is set before it
			// renders.
			column.SetGridView(this);
			this.columns.Add(column);
		}

		/// <summary>
		/// Returns the position among visible columns only, or -1 if the column is hidden or not in
		/// this grid.
		/// </summary>
		internal int VisibleIndexOf(CustomColumn value)
		{
			int index = 0;
			foreach (CustomColumn customColumn in this.Columns)
			{
				if (customColumn.Visible)
				{
					if (customColumn == value)
					{
						return index;
					}
					index++;
				}
			}
			return -1;
		}

		/// <summary>
		/// The index is stored only once, although each row's hint call repeats it.
		/// </summary>
		internal void AddFloatHintColumn(CustomColumn column)
		{
			if (this.floatHintColumnIndices == null)
			{
				this.floatHintColumnIndices = new List<int>();
			}
			int visibleIndex = column.VisibleIndex;
			if (!this.floatHintColumnIndices.Contains(visibleIndex))
			{
				this.floatHintColumnIndices.Add(visibleIndex);
			}
		}

		private void AddCheckBoxColumnIndex(int index)
		{
			if (this.checkBoxColumnIndices == null)
			{
				this.checkBoxColumnIndices = new List<int>();
			}
			if (!this.checkBoxColumnIndices.Contains(index))
			{
				this.checkBoxColumnIndices.Add(index);
			}
		}

		/// <summary>
		/// -1 means no radio button column yet. The setter accepts the same index again but throws
		/// on a second, different index; the command column index follows the same rule.
		/// </summary>
		private int radioButtonColumnIndex = -1;

		private int RadioButtonColumnIndex
		{
			get
			{
				return this.radioButtonColumnIndex;
			}
			set
			{
				if (this.radioButtonColumnIndex >= 0
					&& this.radioButtonColumnIndex != value)
				{
					throw new ScriptException("只支持一个 RadioButton 列");
				}
				this.radioButtonColumnIndex = value;
			}
		}

		private int commandColumnIndex = -1;

		private int CommandColumnIndex
		{
			get
			{
				return this.commandColumnIndex;
			}
			set
			{
				if (this.commandColumnIndex >= 0
					&& this.commandColumnIndex != value)
				{
					throw new ScriptException("只支持一个 CommandColumn 列");
				}
				this.commandColumnIndex = value;
			}
		}

		/// <summary>
		/// null means the format is not set; a second row number column with a different format
		/// throws.
		/// </summary>
		private string RowNoColumnTextFormat
		{
			get
			{
				return this.rowNoColumnTextFormat;
			}
			set
			{
				if (this.rowNoColumnTextFormat != null
					&& this.rowNoColumnTextFormat != value)
				{
					throw new ScriptException("只支持一个行号列");
				}
				this.rowNoColumnTextFormat = value;
			}
		}

		internal ExpandableColumn ExpandableColumn
		{
			get
			{
				return this.expandableColumn;
			}
			set
			{
				this.expandableColumn = value;
			}
		}

		private ColumnCollection columns = new ColumnCollection();

		public bool ShowHeader
		{
			get
			{
				return showHeader;
			}
			set
			{
				this.showHeader = value;
			}
		}

		public ColumnCollection Columns
		{
			get
			{
				return columns;
			}
		}

		public string HeaderCssClass
		{
			get
			{
				return headerCssClass;
			}
			set
			{
				headerCssClass = value;
			}
		}

		public string TextCssClass
		{
			get
			{
				return textCssClass;
			}
			set
			{
				textCssClass = value;
			}
		}

		public string EvenRowTextCssClass
		{
			get
			{
				return evenRowTextCssClass;
			}
			set
			{
				evenRowTextCssClass = value;
			}
		}

		public string OnCheckBoxClick
		{
			get
			{
				return onCheckBoxClick;
			}
			set
			{
				onCheckBoxClick = value;
			}
		}

		public string OnRadioButtonClick
		{
			get
			{
				return onRadioButtonClick;
			}
			set
			{
				onRadioButtonClick = value;
			}
		}

		public string OnColumnCommand
		{
			get
			{
				return onColumnCommand;
			}
			set
			{
				onColumnCommand = value;
			}
		}
	}
}
