/*
 * Carries one row's data and index to row-rendering handlers, which may set a CSS class for the
 * row's text. ContextRowData wraps a row so expressions can read its fields by name through
 * ContentTag.GetRowDataValue.
 */
namespace Galbenia.Web.Script.Content
{
	using System;

	public class RowRenderingEventArgs : EventArgs
	{
		private object rowData;
		private int rowIndex;
		private string rowTextCssClass;

		public object RowData
		{
			get { return rowData; }
		}

		public int RowIndex
		{
			get { return rowIndex; }
		}

		public string RowTextCssClass
		{
			get { return rowTextCssClass; }
			set { rowTextCssClass = value; }
		}

		/// <summary>
		/// Internal, so only this assembly raises the event; RowTextCssClass starts as null.
		/// </summary>
		internal RowRenderingEventArgs(object rowData, int rowIndex)
		{
			this.rowData = rowData;
			this.rowIndex = rowIndex;
		}
	}

	internal class ContextRowData : Galbenia.Expressions.IPropertyGetter
	{
		private object rowData;

		public ContextRowData(object rowData)
		{
			this.rowData = rowData;
		}

		object Galbenia.Expressions.IPropertyGetter.GetValue(string name)
		{
			object v = ContentTag.GetRowDataValue(rowData, name);
			// A null lookup result is turned into string.Empty, so expression code never gets null
			// back from this getter.
			if (v == null)
			{
				v = string.Empty;
			}
			return v;
		}
	}
}
