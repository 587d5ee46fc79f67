/*
 * Writes the one-based row number through TextFormat; for example, "No.{0}" on row index 4 gives
 * "No.5".
 */
namespace Galbenia.Web.Script.Content
{
	public class RowNoColumn : CustomColumn
	{
		private string textFormat = "{0}";
		public string TextFormat
		{
			get
			{
				return textFormat;
			}
			set
			{
				textFormat = value;
			}
		}

		protected override void DoRender(HtmlTextWriter writer)
		{
			writer.WriteText(string.Format(textFormat, this.gridView.CurRowIndex + 1));
		}
	}
}
