/*
 * Column that writes the row value as text after offering it to OnServerFormatText handlers, which
 * may replace the default ToString result. Subclasses that set isMemo, such as MemoColumn, also
 * convert the result with HtmlUtils.TextToHtml.
 */
namespace Galbenia.Web.Script.Content
{
	public class TextColumn : CustomColumn
	{
		protected bool isMemo;

		/// <summary>
		/// A single key object for the class, so that add, remove and lookup in ServerEvents all
		/// meet on the same entry.
		/// </summary>
		private static readonly object EventFormatText = new object();
		private void OnFormatText(FormatTextEventArgs e)
		{
			// With no handler, e.Text keeps the value's ToString, or empty for null.
			if (this.HasServerEvents())
			{
				FormatTextEventHandler eh = this.ServerEvents[EventFormatText] as FormatTextEventHandler;
				if (eh != null)
				{
					eh(this, e);
				}
			}
		}

		public event FormatTextEventHandler OnServerFormatText
		{
			add
			{
				this.ServerEvents.AddHandler(EventFormatText, value);
			}
			remove
			{
				this.ServerEvents.RemoveHandler(EventFormatText, value);
			}
		}

		protected override string GetRowDataText()
		{
			object value = this.GetRowDataValue();
			FormatTextEventArgs e = new FormatTextEventArgs(value);
			OnFormatText(e);
			return e.Text;
		}

		protected override void DoRender(HtmlTextWriter writer)
		{
			string value = this.GetRowDataText();
			if (isMemo)
			{
				value = Galbenia.Web.Html.HtmlUtils.TextToHtml(value);
			}
			writer.WriteText(value);
		}
	}
}
