/*
 * Event data for one row being rendered. The row object and index are fixed when the object is
 * built, and an internal constructor limits creation to this assembly. A handler may change
 * TextCssClass.
 */
using System;

namespace Galbenia.Web.Script.Content
{
	public class ColumnRenderingEventArgs : EventArgs
	{
		internal ColumnRenderingEventArgs(object rowData, int rowIndex, string textCssClass)
		{
			this.rowData = rowData;
			this.rowIndex = rowIndex;
			this.textCssClass = textCssClass;
		}

		private object rowData;
		public object RowData
		{
			get
			{
				return rowData;
			}
		}

		private int rowIndex;
		public int RowIndex
		{
			get
			{
				return rowIndex;
			}
		}

		private string textCssClass;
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
	}
}
