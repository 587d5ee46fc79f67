/*
 * Writes the row's field value as text produced by DataDate.GetText.
 */
namespace Galbenia.Web.Script.Content
{
	public class DateColumn : CustomColumn
	{
		protected override void DoRender(HtmlTextWriter writer)
		{
			writer.WriteText(DataDate.GetText(GetRowDataValue()));
		}
	}
}
