/*
 * Base class for tags that output one field of the current data row. `RowData` finds the nearest
 * ancestor `IRowContainer` the first time it is read, caches it, and returns that container's
 * `CurRowData`. `GetRowDataValue` reads a field from a `DataRow`, an `IDictionary` or a public
 * property. The text helpers turn that value into a string, and `GetDataText` lets a fixed value
 * take the place of the field. `Render` calls the subclass's `DoRender` only when the tag is
 * visible and its optional `VisibleField` passes. `DoTag` hands the tag to an `ILayoutGroup`
 * parent instead of writing it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;

using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script.Content
{
	/// <summary>
	/// 内容标签，配合 DataSource 使用
	/// </summary>
	public abstract class ContentTag : LiteralControl, IWebControl
	{
		private string cssClass;
		private CssStyleCollection style;
		/// <summary>
		/// Found once, on the first read of `RowData`, by walking up the parents, then reused for
		/// the life of the instance.
		/// </summary>
		private IRowContainer rowContainer;

//判断是否显示的字段
		private string visibleField;

		protected abstract void DoRender(HtmlTextWriter writer);

		protected CssStyleCollection Style
		{
			get
			{
				if (style == null)
				{
					style = new CssStyleCollection();
				}
				return style;
			}
		}

		#region IWebControl Members

		bool IWebControl.ShowLabel
		{
			get { return false; }
		}

		string IWebControl.ClientID
		{
			get
			{
				return null;
			}
		}

		char IWebControl.AccessKey
		{
			get
			{
				return (char)0;
			}
		}

		string IWebControl.OnLabelClick
		{
			get
			{
				return null;
			}
		}

		string IWebControl.LabelHint
		{
			get
			{
				return null;
			}
		}

		string IWebControl.LabelStyle
		{
			get
			{
				return null;
			}
		}
		#endregion
		/// <summary>
		/// Under an `ILayoutGroup` the tag is only registered with an empty label, so nothing is
		/// written here. In every other case the base class writes it.
		/// </summary>
		public override void DoTag(HtmlTextWriter writer)
		{
			if (this.Parent is ILayoutGroup)
			{
				((ILayoutGroup)this.Parent).AddItem(string.Empty, this); //装载点、隐藏
			}
			else
			{
				base.DoTag(writer);
			}
		}

		/// <summary>
		/// 渲染实现
		/// </summary>
		/// <param name="writer"></param>
		protected override void Render(HtmlTextWriter writer)
		{

			// With no VisibleField the tag always shows. Otherwise a null or DBNull field hides
			// the tag, and any other value is read as a number. Zero or
			// below hides the tag.
			int visibleValue = 1;
			if (!string.IsNullOrEmpty(visibleField))
			{
				object visibleData = ContentTag.GetRowDataValue(this.RowData, visibleField);
				// Example: a field value of "2.5" converts to 2.5, so the tag shows, and "-1"
				// hides it. A string that is not a number makes `Convert.ToDecimal` throw.
				visibleValue = (visibleData == null || visibleData is DBNull) ? 0 : (Convert.ToDecimal(visibleData) > 0 ? 1 : 0);
			}
			if (this.Visible && visibleValue > 0)
			{
				DoRender(writer);
			}

		}
		/// <summary>
		/// 根据字符串获得某条记录数据集中该字段的值.
		/// </summary>
		/// <param name="dataField"></param>
		/// <returns></returns>
		public static object GetRowDataValue(object rowData, string dataField)
		{
			// Checked in this order: a null row or empty field gives null, then `DataRow`, then
			// `IDictionary` (a missing key gives null), then a public instance property looked up
			// by exact name.
			if (rowData == null || string.IsNullOrEmpty(dataField))
			{
				return null;
			}
			else if (rowData is DataRow)
			{
				// The `DataRow` indexer throws for an unknown column. The other branches return
				// null instead.
				return ((DataRow)rowData)[dataField];
			}
			else if (rowData is IDictionary)
			{
				IDictionary data = (IDictionary)rowData;
				return data.Contains(dataField) ? data[dataField] : null;
			}
			else
			{
				PropertyInfo property =
				  rowData.GetType().GetProperty(dataField, BindingFlags.Public | BindingFlags.Instance);
				return property == null ? null : property.GetValue(rowData, null);
			}
		}
		/// <summary>
		/// 返回当前记录
		/// </summary>
		protected object RowData
		{
			get
			{
				// Throws `ScriptException` when no ancestor container exists, so `RowData` may
				// only be read on a tag placed inside one.
				if (rowContainer == null)
				{
					rowContainer = GetRowContainer(this);
				}
				return rowContainer.CurRowData;
			}
		}


		internal static IRowContainer GetRowContainer(ITag tag)
		{
			IRowContainer container = null;
			// The search starts at the parent, not at the tag itself, and the nearest matching
			// ancestor wins.
			for (ITag parent = tag.Parent; parent != null; parent = parent.Parent)
			{
				if (parent is IRowContainer)
				{
					container = (IRowContainer)parent;
					break;
				}
			}
			if (container == null)
			{
				throw new ScriptException(tag.GetType().Name + " 找不到 IRowContainer");
			}
			return container;
		}
		/// <summary>
		/// 返回一条记录数据对象的特定字段值.
		/// </summary>
		/// <returns></returns>
		protected object GetRowDataValue()
		{
			return this.GetRowDataValue(DataField);
		}
		/// <summary>
		/// 根据字符串返回一条记录数据对象的特定字段值.
		/// </summary>
		/// <param name="dataField"></param>
		/// <returns></returns>
		protected object GetRowDataValue(string dataField)
		{
			return ContentTag.GetRowDataValue(this.RowData, dataField);
		}
		protected virtual string GetRowDataText()
		{
			return this.GetRowDataText(DataField);
		}
		protected string GetRowDataText(string dataField)
		{
			// An empty field name returns early, without reading `RowData`, so no container lookup
			// or exception happens.
			if (string.IsNullOrEmpty(dataField)) return string.Empty;
			return GetRowDataText(this.RowData, dataField);
		}
		public static string GetRowDataText(object rowData, string dataField)
		{
			object rowDataValue = GetRowDataValue(rowData, dataField);
			// A missing field gives "". A `DBNull` also gives "", because its `ToString` returns
			// an empty string.
			return rowDataValue != null ? rowDataValue.ToString() : string.Empty;
		}
		protected string GetDataText(string staticValue, string dataField)
		{
			// The fixed value wins whenever it is non-empty. The row is read only when it is null
			// or empty.
			return !string.IsNullOrEmpty(staticValue) ? staticValue : this.GetRowDataText(dataField);
		}

		/// <summary>
		/// 格式化数字字段(永远返回有效数字，不需要的话用其他获取数据的方法)
		/// </summary>
		/// <param name="staticValue"></param>
		/// <param name="dataField"></param>
		/// <returns></returns>
		protected string GetDataNumberText(string staticValue, string dataField)
		{
			string strReturn = GetDataText(staticValue, dataField);
			// Only strings that contain "." are trimmed. Examples: "12.500" becomes "12.5",
			// "3.000" becomes "3." and then "3", and "100" is left as it is. With no data the
			// result is "".
			if (!string.IsNullOrEmpty(strReturn) && strReturn.Contains("."))
			{
				strReturn = Regex.Replace(strReturn, "0+?$", "");//去除末尾的0
				strReturn = Regex.Replace(strReturn, @"[.]$", "");//.要转义
			}
			return strReturn;
		}

		public string CssClass
		{
			get { return cssClass; }
			set { cssClass = value; }
		}

		public string CssStyle
		{
			// `Style` is created the first time `CssStyle` or `Hidden` is read or set.
			get { return Style.AdditionalValue; }
			set { Style.AdditionalValue = value; }
		}

		public bool Hidden
		{
			get { return Style.Hidden; }
			set { Style.Hidden = value; }
		}

		public string VisibleField
		{
			get { return visibleField; }
			set { visibleField = value; }
		}
	}
}
