/*
 * Carries a cell value to format handlers. Text starts as the value's ToString, or empty for null,
 * and a handler may replace it.
 */
using System;

namespace Galbenia.Web.Script.Content
{
	public class FormatTextEventArgs : EventArgs
	{
		internal FormatTextEventArgs(object value)
		{
			this.value = value;
			this.text = value != null ? value.ToString() : string.Empty;
		}

		private object value;
		public object Value
		{
			get
			{
				return value;
			}
		}

		private string text;
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				this.text = value;
			}
		}
	}
}
