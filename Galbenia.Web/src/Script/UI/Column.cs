/*
 * Defines the base grid column and two text-based subclasses. When its markup tag runs, a column
 * attaches itself to the enclosing Grid or parent column, building a tree of band columns (with
 * children) and leaf columns, each with a level counted from 1. Render writes one header cell per
 * column, derives row and column spans from that tree, and asks the grid for the effective
 * visibility, caption and width by Name. InitScript gathers design-time settings as script
 * properties and handler names as script events, and subclasses extend it by calling the base
 * first. Name and DesignWidth are derived through fallbacks and throw when the data they need is
 * missing.
 */
using System;
using System.Web.UI;
using System.ComponentModel;

using Galbenia.Web.Validation;
using Galbenia.Web.Validation.Validators;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 表格列。
	/// </summary>
	[ChildType(new Type[] { }, TypeName = "Column")]
	public class Column : ScriptControl
	{
		// The owning grid, set by DoTag, SetGrid or the internal constructor. Render, DesignWidth
		// and the Real* properties read it directly, so the column must be attached before any of
		// them run.
		private Grid grid;
		private string name;
		private string caption;
		private string icon;
		private string iconHint;
		private string reportField;
		private string reportCaption;
		// Nullable so that an unset value stays distinct from an explicit true. InitScript sends
		// the raw field, which is null when it was never set, while ReportVisible reports null as
		// true.
		private bool? reportVisible;
		// Starts as true, matching the default passed with reportShowFooter in InitScript.
		private bool reportShowFooter = true;
		private int width;
		private bool enabled = true;
		private bool readOnly;
		private HAlign headerAlign = HAlign.Left;
		private HAlign textAlign = HAlign.Left;
		private int dataSize;
		private bool allowSort = true;
		private ColumnSortOrder sortOrder = ColumnSortOrder.None;
		private ColumnSummaryKind summaryKind = ColumnSummaryKind.None;
		private string summaryText;
		private string replaceText;
		private bool allowConfig = true;
		private bool allowResize = true;		
		private bool allowFilter = true;
		// Left at the enum's default unless a subclass constructor assigns it, as CheckBoxColumn,
		// DateColumn and NumberColumn do.
		private DataFilterType filterType;
		private bool tabStop = true;
		private string headerHint;
		private bool required;
		private bool allowStretch;
		private bool allowHTML = false;// 允许HTML;
		// Set by the HeaderAlign and TextAlign setters, these flags tell an explicit Left apart
		// from the untouched initial Left; InternalGetHeaderAlign and InternalGetTextAlign check
		// them before using the fields.
		private bool headerAlignSetted;
		private bool textAlignSetted;
		private bool allowFrozen = true;
		private string onChange;
		private string onDblClick;
		private string onGetDisplayText;
		private string onBlur;
		private string onFilterRendering;
		private string onRedefineColumnHeader;
		
		// Assigned from outside through Index; while it stays -1, Render writes the header cell
		// with a null id.
		private int index = -1;
		private int bandIndex = -1;
		private Column _parentColumn = null;
		
		private ColumnCollection children;
		// 1 for a column directly under the grid and the parent's level plus 1 for a nested
		// column; Render compares it with grid.MaxLevel to size row spans.
		private int level;

		// Arbitrary object sent unchanged as the tag script property.
		private object tag;

		/// <summary>
		/// 对应列的提示信息
		/// </summary>
		protected string hint;

		private bool isReportFooterField = false;

		private bool showImage = false;

		/// <summary>
		/// 初始化 Column 类的新实例
		/// </summary>
		public Column() { }

		// Creates a column already bound to a grid, without going through the owner walk in DoTag.
		internal Column(Grid grid)
		{
			this.grid = grid;
		}

		/// <summary>
		/// 处理 Tag
		/// </summary>
		public override void DoTag(HtmlTextWriter writer)
		{
			// A column tag is only accepted inside a Grid or inside another Column, also across flow
			// tags (ForEach, If) that generate columns; anything else is a markup error raised before
			// any state is changed.
			ITag owner = parent;
			while (owner != null && !(owner is Grid || owner is Column))
			{
				owner = owner.Parent;
			}
			if (owner == null)
			{
				throw new ScriptTagException("请把 <Column> 标签放到 <Grid> 标签内");
			}
			
			// For a nested column, the parent already has its grid. The parent's DoTag sets grid
			// before running its body, and that body is where this tag is processed.
			if (owner is Column)
			{
				Column pColumn = (Column)owner;
				pColumn.AddChild(this);
				this.grid = pColumn.Grid;
				this.level = pColumn.Level + 1;
				// Reports the new depth to the grid so that header rows can span down to the
				// deepest level.
				this.grid.SetMaxLevel(this.level);
			}
			else
			{
				grid = (Grid)owner;
				this.level = 1;
			}
			// Every column, band or leaf, is registered with the grid, and only after grid and
			// level have been set.
			grid.AddColumn(this);

			// The body runs last so that nested column tags find this column as their owner with
			// grid and level already in place.
			InvokeBody(writer);
		}

		internal int Level { get { return level; } }

		internal Grid Grid
		{
			get { return grid; }
		}

		/// <summary>
		/// 表示该列是否有下级
		/// </summary>
		internal bool HasChildren
		{
			// Band columns, the ones with children, are handled differently by Render,
			// DesignWidth, RealWidth and GetHeaderAlign.
			get { return children != null && children.Count > 0; }
		}

		/// <summary>
		/// 表示该列有没有指定的标识 ID
		/// </summary>
		internal bool HasName
		{
			// Checks only the explicitly set name, not the fallbacks that the Name getter applies.
			get { return !string.IsNullOrEmpty(name); }
		}

		internal ColumnCollection Children { get { return children; } }

		/// <summary>
		/// 获取子树可视列数目
		/// </summary>
		internal int RealVisibleChildCount
		{
			get
			{
				// Counts visible leaf descendants, not direct children. A visible band adds its
				// own count recursively, and a hidden band drops its whole subtree. Children A
				// (visible leaf), B (visible band over two visible leaves) and C (hidden leaf)
				// give 1 + 2 = 3.
				int n = 0;
				if (children != null)
				{
					foreach (Column c in children)
					{
						if (c.RealVisible)
						{
							if (!c.HasChildren)
							{
								n++;
							}
							else
							{
								n += c.RealVisibleChildCount;
							}
						}
					}
				}
				return n;
			}
		}

		/// <summary>
		/// 获取或设置对应列的提示信息
		/// </summary>
		public string Hint
		{
			get { return hint; }
			set { hint = value; }
		}
		
		/// <summary>
		/// 波段列下一级子列下标
		/// </summary>
		internal int BandIndex
		{
			get { return bandIndex; }
			set { bandIndex = value; }
		}

		internal void AddChild(Column column)
		{
			if (children == null)
			{
				children = new ColumnCollection();
			}

			// Links the child back to this column before adding it to the collection.
			column.ParentColumn = this;
			children.Add(column);
		}

		internal Column ParentColumn
		{
			get { return _parentColumn; }
			set { _parentColumn = value; }
		}

		internal int Index { get { return index; } set { index = value; } }

		/// <summary>
		/// 渲染列的标题单元格。
		/// </summary>
		private static void DoBeginRenderHeader(HtmlTextWriter writer, string id, bool visible, int width, string align, int rowSpan, int colSpan)
		{
			writer.WriteBeginTd();
			writer.WriteIdAttribute(id);
			writer.WriteClassAttribute("GridHeaderCaption");
			if (!visible)
			{
				writer.WriteStyleAttribute("display:none;overflow:hidden;");
			}
			else
			{
				writer.WriteStyleAttribute("overflow:hidden;");
			}
			// A width attribute is written only for a cell that spans neither rows nor columns.
			if (rowSpan <= 1 && colSpan <= 1)
			{
				writer.WriteWidthAttribute(width);
			}
			writer.WriteAlignAttribute(align);
			if (rowSpan > 1)
			{
				writer.WriteAttribute("rowspan", rowSpan);
			}
			if (colSpan > 1)
			{
				writer.WriteAttribute("colspan", colSpan);
			}
		}
		private static void DoEndRenderHeader(HtmlTextWriter writer)
		{
			writer.WriteEndInlineTag();
		}

		private static void DoRenderHeaderContent(HtmlTextWriter writer, string caption, string iconSrc, string iconHint)
		{
			writer.WriteBeginInlineTag("div");
			writer.WriteClassAttribute("GridHeaderCaptionText");
			// An empty caption is written as a non-breaking space, so the caption div always has
			// content.
			writer.WriteText(string.IsNullOrEmpty(caption) ? "&nbsp;" : caption);
			if (!string.IsNullOrEmpty(iconSrc))
			{
				writer.WriteBeginInlineTag("img");
				writer.WriteSrcAttribute(iconSrc);
				writer.WriteTitleAttribute(iconHint);
				writer.WriteEndInlineTag(false);
			}
			writer.WriteEndInlineTag(false);
		}

		internal static void DoRenderHeader(HtmlTextWriter writer, string id, bool visible, int width, string align, string caption, int rowSpan, int colSpan)
		{
			DoBeginRenderHeader(writer, id, visible, width, align, rowSpan, colSpan);
			DoRenderHeaderContent(writer, caption, null, null);
			DoEndRenderHeader(writer);
		}

		/// <summary>
		/// 重载自 System.Web.UI.Control 类。
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			bool isBottomLevel = !HasChildren;// 是否为最末级（列）
			// Leaf and band headers get different id prefixes. A grid client id G with index 3
			// gives G_column3 for a leaf or G_band3 for a band, and a negative index gives no id.
			string prefix = grid.ClientID + (isBottomLevel ? "_column" : "_band");
			string id = index >= 0 ? prefix + index.ToString() : null;
			bool visible = RealVisible;

			int rowSpan, colSpan;
			if (isBottomLevel)
			{
				// A leaf spans down to the bottom header row. With MaxLevel 3, a leaf at level 1
				// gets rowSpan 3 and a leaf at level 3 gets rowSpan 1.
				rowSpan = grid.MaxLevel - level + 1;
				colSpan = 1;
			}
			else
			{
				rowSpan = 1;
				// A band spans across all its visible leaf descendants within a single row.
				colSpan = RealVisibleChildCount;
				if (colSpan == 0)// 如果全部都不可见，则把父级也不可见
				{
					visible = false;
				}
			}
			// A band's RealWidth is the sum of its visible children, but the width is written only
			// when the band covers exactly one leaf, since a larger colSpan suppresses it.
			DoBeginRenderHeader(writer, id, visible, RealWidth, InternalGetHeaderAlign(), rowSpan, colSpan);
			RenderHeaderContent(writer, RealCaption);
			DoEndRenderHeader(writer);
		}

		protected virtual void RenderHeaderContent(HtmlTextWriter writer, string caption)
		{
			// The icon is turned into a URL only when it is set; otherwise no img element is
			// written.
			string iconSrc = !string.IsNullOrEmpty(icon) ? this.Page.GetWebResourceUrl(icon) : null;

			DoRenderHeaderContent(writer, caption, iconSrc, iconHint);
		}

		internal void InternalRenderFooterContent(HtmlTextWriter writer, string text)
		{
			RenderFooterContent(writer, text);
		}

		protected virtual void RenderFooterContent(HtmlTextWriter writer, string text)
		{
			DoRenderFooterContent(writer, text);
		}

		internal static void DoRenderFooterContent(HtmlTextWriter writer, string text)
		{
			// The align attribute is written before the div is begun, so it goes on the element
			// the caller has already opened rather than on the div.
			writer.WriteAlignAttribute("right");

			writer.WriteBeginInlineTag("div");
			writer.WriteClassAttribute("GridFooterCellText");

			if (!string.IsNullOrEmpty(text))
			{
				writer.WriteText(text);
			}

			writer.WriteEndInlineTag(false);
		}

		private string InternalGetHeaderAlign()
		{
			// For a NumberColumn with no HeaderAlign assigned, this returns its override "center";
			// after HeaderAlign is set to Left, it returns the HAlignToString text for Left.
			return headerAlignSetted ? HtmlTextWriter.HAlignToString(headerAlign) : GetHeaderAlign();
		}

		private string InternalGetTextAlign()
		{
			return textAlignSetted ? HtmlTextWriter.HAlignToString(textAlign) : GetTextAlign();
		}

		protected virtual string GetHeaderAlign()
		{
			// Band headers default to centered, and leaf headers use the default configured in
			// Settings.
			return HasChildren ? "center" : Settings.GridColumnDefaultHeaderAlignCache;
		}

		protected virtual string GetTextAlign()
		{
			return null;
		}

		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			AddScriptProperty("tag", tag);
			// Reading Name here throws MissingAttributeException when there is no name, no default
			// name and no caption.
			AddScriptProperty("name", Name);
			// When no caption is given, the data field is used as the design caption.
			AddScriptProperty("designCaption", !string.IsNullOrEmpty(caption) ? caption : DataField);
			AddScriptProperty("reportField", reportField);
			AddScriptProperty("designReportCaption", reportCaption);
			AddScriptProperty("reportVisible", reportVisible);
			AddScriptProperty("reportShowFooter", reportShowFooter, true);

			AddScriptProperty("dataField", DataField);

			AddScriptProperty("langId", LangID);
			// DesignWidth throws InvalidOperationException for a column with children, so this
			// call completes only for leaf columns.
			AddScriptProperty("designWidth", DesignWidth, 0);
			AddScriptProperty("designVisible", Visible, true);// 是否可见
			AddScriptProperty("readOnly", readOnly, false);
			AddScriptProperty("enabled", enabled, true);// 完全禁用。状态：显示禁用颜色，不响应鼠标点击与键盘输入
			AddScriptProperty("headerAlign", InternalGetHeaderAlign());
			AddScriptProperty("textAlign", InternalGetTextAlign());
			AddScriptProperty("dataSize", dataSize, 0);
			AddScriptProperty("allowSort", allowSort, true);
			AddScriptProperty("allowStretch", allowStretch, false);
			AddScriptProperty("allowFrozen", allowFrozen, true);
			AddScriptProperty("sortOrder", sortOrder, ColumnSortOrder.None);
			
			AddScriptProperty("summaryKind", summaryKind, ColumnSummaryKind.None);
			AddScriptProperty("summaryText", summaryText);
			AddScriptProperty("replaceText", replaceText);
			
			AddScriptProperty("allowConfig", allowConfig, true);
			AddScriptProperty("allowResize", allowResize, true);
			AddScriptProperty("showImage", showImage, false);
			AddScriptProperty("allowFilter", allowFilter, true);
			AddScriptProperty("filterType", filterType, DataFilterType.Like);
			
			AddScriptProperty("tabStop", tabStop, true);
            
			AddScriptProperty("headerHint", headerHint);
			AddScriptProperty("isReportFooterField", isReportFooterField);
			// Help details are added only when a help manager is configured and returns
			// information for this column's GUID.
			if (Settings.HelpManager != null)
			{
				HelpInfo helpInfo = Settings.HelpManager.GetHelpInfo(GUID);
				if (helpInfo != null)
				{
					AddScriptProperty("helpInfo", helpInfo.ToObject());
				}
			}
			
			AddScriptEvent("change", onChange);
			AddScriptEvent("blur", onBlur);
			AddScriptEvent("dblClick", onDblClick);
			AddScriptEvent("redefineColumnHeader", onRedefineColumnHeader);
			AddScriptEvent("filterRendering", onFilterRendering);
			AddScriptEvent("getDisplayText", onGetDisplayText);
			AddScriptProperty("bandIndex", bandIndex, -1);
			AddScriptProperty("allowHTML", AllowHTML, false);
		}
		
        /// <summary>
        /// 获取或设置发生重定义列标题时所触发的事件处理函数名称。
        /// </summary>
        public string OnRedefineColumnHeader { get { return onRedefineColumnHeader; } set { onRedefineColumnHeader = value; } }
		
		/// <summary>
        /// 获取或设置发生要渲染“列表条件”时所触发的事件处理函数名称。
        /// </summary>
        public string OnFilterRendering { get { return onFilterRendering; } set { onFilterRendering = value; } }


        /// <summary>
        /// 获取或设置是否为报表首页专用字段
        /// </summary>
        public bool IsReportFooterField { get { return isReportFooterField; } set { isReportFooterField = value; } }

        /// <summary>
        /// 获取或设置是否允许显示HTML
        /// </summary>
        public bool AllowHTML { get { return allowHTML; } set { allowHTML = value; } }


		// Left empty, so this call writes no init script for a column.
		public override void RegisterInitScript(HtmlTextWriter writer)
		{
		}

		// A leaf's design width is its own Width when positive, otherwise the grid's
		// DefaultColumnWidth. Width 0 with a grid default of 100 gives 100, and Width 120 gives
		// 120. Bands have no width of their own; RealWidth sums their children instead.
		internal int DesignWidth { get { if (!HasChildren) { return width > 0 ? width : grid.DefaultColumnWidth; } else { throw new InvalidOperationException("父列不支持取 DesignWidth"); } } }

		/// <summary>
		/// 获取或设置用于标识列的唯一名称
		/// </summary>
		public string Name
		{
			get
			{
				// Fallback order is the explicit name, then GetDefaultName (the data field, or a
				// subclass choice such as ExpandColumn's DisplayField), then a name built from a
				// hash of the caption, and otherwise MissingAttributeException. The result is
				// recomputed on every read and is never stored back into the name field.
				string name2 = name;
				if (string.IsNullOrEmpty(name2))
				{
					name2 = GetDefaultName();
				}

				if (string.IsNullOrEmpty(name2))//DataField不存在的情况，没有Name。这时以名称为Name.
				{
					if (!string.IsNullOrEmpty(caption))
					{
						name2 = "column_" + Galbenia.Common.StringUtils.GetHashCode(caption);
					}
					else
					{
						throw new MissingAttributeException("DataField 或 Caption 或 Name");
					}
				}
				return name2;
			}
			set{ name = value; }
		}

		protected internal virtual string GetDefaultName()
		{
			return DataField;
		}

		/// <summary>
		/// 获取或设置该列存储关联对象的属性
		/// </summary>
		public object Tag
		{
		    get{ return tag; }
		    set { tag = value; }
		}

		/// <summary>
		/// 获取或设置列标题中显示的文本。
		/// </summary>
		public string Caption
		{
			get{ return caption; }
			set { caption = value; }
		}

		/// <summary>
		/// 获取或设置与列标题一同显示的图标的 URL
		/// </summary>
		public string Icon
		{
			get{ return icon; }
			set { icon = value; }
		}

		/// <summary>
		/// 获取或设置图标的提示框中显示的文本
		/// </summary>
		public string IconHint
		{
			get{ return iconHint; }
			set { iconHint = value; }
		}

		/// <summary>
		/// 获取或设置报表（常规）中输出的文本
		/// </summary>
		public string ReportField
		{
			get{ return reportField; }
			set { reportField = value; }
		}

		/// <summary>
		/// 获取或设置报表（常规）中输出文本列标题
		/// </summary>
		public string ReportCaption
		{
			get{ return reportCaption; }
			set { reportCaption = value; }
		}

		/// <summary>
		/// 获取或设置报表（常规）中是否显示该列
		/// </summary>
		public bool ReportVisible
		{
			// Reports true while the value has never been set; InitScript sends the raw null
			// instead.
			get { return reportVisible.HasValue ? reportVisible.Value : true; }
			set { reportVisible = value;}
		}
		
		/// <summary>
		/// 获取或设置报表（常规）中列是否显示汇总部分
		/// </summary>
		public bool ReportShowFooter
		{
			get{ return reportShowFooter;}
			set{ reportShowFooter = value;}
		}

		// Visibility, caption and width are resolved by the grid from Name plus the design values,
		// so a column without a usable Name throws here as well.
		internal bool RealVisible { get { return grid.GetColumnVisible(Name, Visible, AllowConfig); } }

		internal string RealCaption { get { return grid.GetColumnCaption(Name, caption); } }

		internal int RealWidth
		{
			get
			{
				if (!HasChildren)
				{
					// Only resizable leaves ask the grid for a width; a leaf that cannot be
					// resized keeps its DesignWidth.
					return AllowResize ? grid.GetColumnWidth(Name, DesignWidth) : DesignWidth;
				}
				else
				{
					// A band's width is the sum of its visible children's real widths, recursing
					// through nested bands. Visible children of 80 and 120 plus a hidden one give
					// 200.
					int width = 0;
					foreach (Column child in children)
					{
						if (child.RealVisible)
						{
							width += child.RealWidth;
						}
					}
					return width;
				}
			}
		}

		/// <summary>
		/// 获取或设置列的固定宽度，以像素为单位
		/// </summary>
		public int Width
		{
			get{ return width; }
			set{ width = value; }
		}
		
		/// <summary>
		/// 获取或设置一个值，该值指示列是否可用。
		/// </summary>
		public bool Enabled
		{
			get{ return enabled; }
			set{ enabled = value; }
		}

		/// <summary>
		/// 获取或设置一个值，该值指示列是否是只读字段。
		/// </summary>
		public bool ReadOnly
		{
			get{ return readOnly; }
			set { readOnly = value; }
		}

		/// <summary>
		/// 获取或设置标题水平对齐方式
		/// </summary>
		public HAlign HeaderAlign
		{
			get{ return headerAlign; }
			// Assigning the property also marks the alignment as explicit, even when the value
			// equals the initial Left.
			set { headerAlign = value; headerAlignSetted = true; }
		}

		/// <summary>
		/// 获取或设置列标题项或者字段（域）的提示信息
		/// </summary>
		public string HeaderHint
		{
			get{ return headerHint; }
			set { headerHint = value; }
		}

		/// <summary>
		/// 获取或设置内容水平对齐方式
		/// </summary>
		public HAlign TextAlign
		{
			get{ return textAlign; }
			set { textAlign = value; textAlignSetted = true; }
		}

		/// <summary>
		/// 获取或设置对应列的字段大小
		/// </summary>
		public int DataSize
		{
			get{ return dataSize; }
			set { dataSize = value; }
		}

		/// <summary>
		/// 设置一个值，该值指示是否可以执行单列排序
		/// </summary>
		public bool AllowSort
		{
			get{ return allowSort; }
			set { allowSort = value; }
		}

		/// <summary>
		/// 获取或设置子列排序状态
		/// </summary>
		public ColumnSortOrder SortOrder
		{
			get{ return sortOrder; }
			set { sortOrder = value; }
		}
		
		/// <summary>
		/// 获取或设置一个值，该值指示要使用的汇总设置
		/// </summary>
		public ColumnSummaryKind SummaryKind
		{
			get{ return summaryKind; }
			set { summaryKind = value; }
		}

		/// <summary>
		/// 获取或设置对应汇总变量的自定义的显示方式
		/// </summary>
		public string SummaryText
		{
			get{ return summaryText; }
			set { summaryText = value; }
		}

		/// <summary>
		/// 获取或设置对应列或文本框内容值替换后对应的自定义的显示方式
		/// </summary>
		public string ReplaceText
		{
			get{ return replaceText; }
			set { replaceText = value; }
		}

		/// <summary>
		/// 获取或设置一个值，该值指示该列是否是可配置的
		/// </summary>
		public bool AllowConfig
		{
			get{ return allowConfig; }
			set { allowConfig = value; }
		}

		/// <summary>
		/// 获取或设置一个值，该值能够在运行时更改列的大小
		/// </summary>
		public bool AllowResize
		{
			get{ return allowResize; }
			set { allowResize = value; }
		}

		/// <summary>
		/// 获取或设置是否可以筛选该列
		/// </summary>
		public bool AllowFilter
		{
			get{ return allowFilter; }
			set { allowFilter = value; }
		}

		/// <summary>
		/// 获取或设置是否显示图片
		/// </summary>
		public bool ShowImage
		{
			get{ return showImage;}
			set{ showImage = value;}
		}

		/// <summary>
		/// 获取或设置该列筛选条件的类型
		/// </summary>
		public DataFilterType FilterType
		{
			get{ return filterType; }
			set { filterType = value; }
		}

		/// <summary>
		/// 获取或设置一个值，该值指示是否支持 Tab 键使其获得焦点
		/// </summary>
		public bool TabStop
		{
			get{ return tabStop; }
			set{ tabStop = value; }
		}

		/// <summary>
		/// 获取或设置是否要求用户必须填写此列（对应字段）的值。
		/// </summary>
		public bool Required
		{
			get{ return required; }
			set { required = value; }
		}

		/// <summary>
		/// 获取或设置一个值，该值指示是否可以让列自动填充
		/// </summary>
		public bool AllowStretch
		{
			get{ return allowStretch; }
			set { allowStretch = value; }
		}

		/// <summary>
		/// 设置一个值，该值指示列是否允许冻结处理
		/// </summary>
		public bool AllowFrozen
		{
			get{ return allowFrozen; }
			set { allowFrozen = value; }
		}

		/// <summary>
		/// 获取或设置列值改变后将触发的事件处理程序名称。
		/// </summary>
		public string OnChange
		{
			get{ return onChange; }
			set { onChange = value; }
		}

		/// <summary>
		/// 获取或设置列失去焦点后将触发的事件处理程序名称。
		/// </summary>
		public string OnBlur
		{
			get{ return onBlur; }
			set { onBlur = value; }
		}

		/// <summary>
		/// 获取或设置双击表格列后将触发的事件处理程序名称。
		/// </summary>
		public string OnDblClick
		{
			get{ return onDblClick; }
			set { onDblClick = value; }
		}

		/// <summary>
		/// 获取或设置要获取列格内容时所触发的事件处理程序名称。
		/// </summary>
		public string OnGetDisplayText
		{
			get{ return onGetDisplayText; }
			set { onGetDisplayText = value; }
		}

		// Binds the column to a grid without registering it there and without changing its level.
		internal void SetGrid(Grid grid)
		{
			this.grid = grid;
		}

		internal void CheckAddValidation(ValidationRule gridValidationRule)
		{
			// Adds a not-empty rule keyed by DataField only for a required column that has a data
			// field; a required column without a data field adds nothing.
			if (required && !string.IsNullOrEmpty(DataField))
			{
				gridValidationRule.AddChild(DataField, new NotEmptyAttribute());
			}
		}
	}

	/// <summary>
	/// 文本框列。
	/// </summary>
	public class TextColumn : Column
	{
		private int maxLength;
		private int maxByteLength;
		private string onEnterPress;
		private bool textWrap;

		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "TextColumn";
		}

		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();

			// Zero is both the initial value of these limits and the default passed with them.
			AddScriptProperty("maxLength", maxLength, 0);
			AddScriptProperty("textWrap", textWrap, false);
			AddScriptProperty("maxByteLength", maxByteLength, 0);
			AddScriptEvent("enterPress", onEnterPress);
			// Sends the hint field declared on the base class, which Column.InitScript itself does
			// not send.
			AddScriptProperty("hint", Hint);
		}

		/// <summary>
		/// 获取或设置文本框可包含的最大字符数
		/// </summary>
		public int MaxLength
		{
			get{ return maxLength; }
			set { maxLength = value; }
		}

		public int MaxByteLength
		{
			get{ return maxByteLength; }
			set{ maxByteLength = value; }
		}

		/// <summary>
		/// 获取或设置用户在编辑的过程中按下回车所触发的事件处理函数名称。
		/// </summary>
		public string OnEnterPress
		{
			get{ return onEnterPress; }
			set { onEnterPress = value; }
		}

		/// <summary>
		/// 获取或设置表格列是否允许文本换行
		/// </summary>
		public bool TextWrap
		{
			get{ return textWrap; }
			set { textWrap = value; }
		}
	}
	
	/// <summary>
	/// 图文混排列，可以指定图片字段和文本字段
	/// </summary>
	public class GraphicColumn : TextColumn
	{
        /// <summary>
        /// 返回脚本代码使用的类型路径
        /// </summary>
        /// <returns>返回脚本代码使用的类型路径</returns>
        protected override string GetScriptTypeName()
        {
            return "GraphicColumn";
        }

		protected override void InitScript()
		{
			base.InitScript();
			AddScriptProperty("textField", TextField);
			AddScriptProperty("imageField", ImageField);
		}


		string textField;
		/// <summary>
		/// 文本字段
		/// </summary>
		public string TextField { get { return textField; } set { textField = value; } }
		
		string imageField;
		/// <summary>
		/// 图片字段
		/// </summary>
		public string ImageField { get { return imageField; } set { imageField = value; } }
	}
}
