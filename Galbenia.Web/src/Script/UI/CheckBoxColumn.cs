/*
 * Defines grid column types that each name a client-side script type and add their own settings to
 * the script properties and events that Column.InitScript collects. Every InitScript override here
 * calls its base before adding anything of its own. DynamicButtonColumn also forces ReadOnly
 * before that call. Constructors adjust inherited defaults such as FilterType, AllowFilter,
 * AllowConfig and DataField. The alignment overrides supply defaults that apply only when
 * HeaderAlign or TextAlign was not set explicitly. MultiSelectColumn and ExpandColumn bind to
 * fixed internal data field names, which feed their default Name.
 */
using System;
using System.Web.UI;

namespace Galbenia.Web.Script.UI
{
	/// <summary>
	/// 复选框列，表示以复选框的选中状态来反映/设置字段的值。
	/// </summary>
	public class CheckBoxColumn : Column
	{
		/// <summary>
		/// Display texts for checked and unchecked values; InitScript passes both through
		/// TextToHtml before sending them.
		/// </summary>
		private string textChecked;
		private string textUnchecked;
		/// <summary>
		/// Starts as true, the same value passed as the default with displayNull in InitScript.
		/// </summary>
		private bool _displayNull = true;

		public CheckBoxColumn()
		{
			// Checkbox values use an exact-match filter instead of the filter type inherited from
			// Column.
			FilterType = DataFilterType.Equals;
		}

		/// <summary>
		/// These alignments apply only when HeaderAlign or TextAlign was not assigned, because
		/// Column's internal alignment getters check the explicit flags first.
		/// </summary>
		protected override string GetHeaderAlign()
		{
			return "center";
		}

		protected override string GetTextAlign()
		{
			return "center";
		}

		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "CheckBoxColumn";
		}

		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();

			AddScriptProperty("displayNull", DisplayNull, true);
			AddScriptProperty("textChecked", TextToHtml(textChecked));
			AddScriptProperty("textUnchecked", TextToHtml(textUnchecked));
		}

		/// <summary>
		/// Keeps null as null so an unset text stays unset, turns an empty string into a
		/// non-breaking space entity, and returns any other text unchanged: null gives null, ""
		/// gives "&amp;nbsp;", "Yes" gives "Yes".
		/// </summary>
		private static string TextToHtml(string text)
		{
			return text != null ? (text.Length > 0 ? text : "&nbsp;") : text;
		}

		/// <summary>
		/// 当选中复选框时，为值选择对应显示的文本。
		/// </summary>
		public string TextChecked
		{
			get{ return textChecked; }
			set{ textChecked = value; }
		}

		/// <summary>
		/// 取消选中复选框时，为值选择对应显示的文本。
		/// </summary>
		public string TextUnchecked
		{
			get{ return textUnchecked; }
			set{ textUnchecked = value; }
		}
		
		/// <summary>
		/// 获取或设置一个值，该值指示当值为空时是否显示为一个没有选中的复选框
		/// </summary>
		public bool DisplayNull
		{
			get{ return _displayNull; }
			set{ _displayNull = value; }
		}
	}

	/// <summary>
	/// 备注文本框列。
	/// </summary>
	public class MemoColumn : Column
	{
		/// <summary>
		/// Panel size in pixels; 0 is both the initial value and the default passed to InitScript.
		/// </summary>
		private int dropDownWidth;
		private int dropDownHeight;
		
		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "MemoColumn";
		}

		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();

			AddScriptProperty("dropDownWidth", dropDownWidth, 0);
			AddScriptProperty("dropDownHeight", dropDownHeight, 0);
		}

		/// <summary>
		/// 获取或设置单元格编辑面板的宽，单位为像素。
		/// </summary>
		/// <example>
		/// <![CDATA[
		/// <Column DataField="项目简介" DropDownWidth="230" DropDownHeight="130" HeaderAlign="Center" TextAlign="Center" Width="205" />
		/// ]]>
		/// </example>
		public int DropDownWidth
		{
			get{ return dropDownWidth; }
			set { dropDownWidth = value; }
		}

		/// <summary>
		/// 获取或设置单元格编辑面板的高，单位为像素。
		/// </summary>
		public int DropDownHeight
		{
			get{ return dropDownHeight; }
			set { dropDownHeight = value; }
		}
	}
	
	/// <summary>
	/// 动态列
	/// </summary>
	[ChildType(new Type[] { }, TypeName = "Column")]
	public class DynamicColumn : Column
	{
		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "DynamicColumn";
		}
	}

	/// <summary>
	/// 按钮列。
	/// </summary>
	public class ButtonColumn : Column
	{
		private string onButtonClick;
		
		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "ButtonColumn";
		}
		
		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();

			AddScriptEvent("buttonClick", onButtonClick);
		}

		/// <summary>
		/// 获取或设置用鼠标单击按钮后所触发的事件处理程序名称。
		/// </summary>
		public string OnButtonClick
		{
			get{ return onButtonClick; }
			set { onButtonClick = value; }
		}
	}

	/// <summary>
	/// 动态按钮列
	/// </summary>
	public class DynamicButtonColumn : ButtonColumn
	{
		/// <summary>
		/// Buttons are laid out vertically unless LayoutDirection is assigned.
		/// </summary>
		private LayoutDirection layoutDirection = LayoutDirection.Vert;
		
		public DynamicButtonColumn()
		{
			AllowFilter = false;
		}
		
		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "DynamicButtonColumn";
		}

		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			// ReadOnly must be forced before calling the base, because Column.InitScript reads the
			// readOnly field when it adds the readOnly property; setting it afterwards would leave
			// the sent value unchanged.
			ReadOnly = true;
			base.InitScript();
			AddScriptProperty("layoutDirection", layoutDirection);
		}
		
		/// <summary>
		/// 获取或设置按钮的布局方向
		/// </summary>
		public LayoutDirection LayoutDirection
		{
			get{ return layoutDirection; }
			set { layoutDirection = value; }
		}
	}

	/// <summary>
	/// 多选列。
	/// </summary>
	public class MultiSelectColumn : CheckBoxColumn
	{
		private bool toggleByClickRow;
		/// <summary>
		/// The initial value and the default passed in InitScript both come from the same Settings
		/// value.
		/// </summary>
		private bool showHeaderCheckBox = Settings.GridMultiSelectColumnDefaultShowHeaderCheckBox;

		public MultiSelectColumn()
		{
			AllowConfig = false;
			// Binds to a fixed internal field name, which GetDefaultName also turns into the
			// column's Name when no name is set.
			DataField = "__selected";
		}

		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "MultiSelectColumn";
		}

		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();

			AddScriptProperty("toggleByClickRow", toggleByClickRow, false);
			AddScriptProperty("showHeaderCheckBox", showHeaderCheckBox, Settings.GridMultiSelectColumnDefaultShowHeaderCheckBox);
		}

		/// <summary>
		/// 获取或设置一个值，该值指示在单击行时是否应自动切换选中状态。
		/// </summary>
		public bool ToggleByClickRow
		{
			get { return toggleByClickRow; }
			set { toggleByClickRow = value; }
		}

		/// <summary>
		/// 获取或设置一个值，该值指示是否应在列标题显示一个复选框以用于全选或取消全选。
		/// </summary>
		public bool ShowHeaderCheckBox
		{
			get { return showHeaderCheckBox; }
			set { showHeaderCheckBox = value; }
		}
	}

	/// <summary>
	/// 格式化复选字段复选列。
	/// </summary>
	public class MultiCheckBoxColumn : MultiSelectColumn
	{
		private string textField;

		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "MultiCheckBoxColumn";
		}

		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();

			AddScriptProperty("textField", TextField, false);
		}

		/// <summary>
		/// 文本格式字段名
		/// </summary>
		public string TextField
		{
			get{ return textField; }
			set{ textField = value; }
		}
	}

	/// <summary>
	/// 可展开子树的列。
	/// </summary>
	public class ExpandColumn : Column
	{
		private bool allowMultiExpand = false;
		private string _displayField;
		private bool _expandAll;
		public ExpandColumn()
		{
			// Expand columns are fixed in shape: excluded from configuration, filtering and
			// sorting, read-only, and bound to an internal field name.
			AllowConfig = false;
			AllowFilter = false;
			AllowSort = false;
			ReadOnly = true;
			// Assigning TextAlign also marks it as explicit, so Column's InternalGetTextAlign
			// returns Center rather than calling the virtual GetTextAlign.
			TextAlign = HAlign.Center;
			DataField = "__expand";
		}

		/// <summary>
		/// 返回脚本代码使用的类型路径
		/// </summary>
		/// <returns>返回脚本代码使用的类型路径</returns>
		protected override string GetScriptTypeName()
		{
			return "ExpandColumn";
		}

		/// <summary>
		/// 重载自 ScriptControl 类。
		/// </summary>
		protected override void InitScript()
		{
			base.InitScript();
			AddScriptProperty("allowMultiExpand", allowMultiExpand);
			AddScriptProperty("displayField", _displayField);
			AddScriptProperty("expandAll", _expandAll);
		}

		protected internal override string GetDefaultName()
		{
			// Prefers DisplayField as the default name and falls back to the data field.
			// DisplayField "Tree" gives "Tree", while an empty one gives the data field,
			// "__expand" unless it was reassigned.
			return string.IsNullOrEmpty(_displayField) ? base.GetDefaultName() : _displayField;
		}

		/// <summary>
		/// 获取或设置一个值，该值指示子树是否可多行同时展开
		/// </summary>
		public bool AllowMultiExpand { get { return allowMultiExpand; } set { allowMultiExpand = value; } }

		/// <summary>
		/// 获取或设置单列显示的可伸缩树的名称
		/// </summary>
		public string DisplayField { get { return _displayField; } set { _displayField = value; } }

		public bool ExpandAll { get { return _expandAll; } set { _expandAll = value; } }
	}
}
