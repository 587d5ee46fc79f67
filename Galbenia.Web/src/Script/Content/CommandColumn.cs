/*
 * Wraps a Column's body in a div styled visibility:hidden, which keeps the cell's layout space
 * while hiding its content.
 */
namespace Galbenia.Web.Script.Content
{
	[ChildType(TypeName = "ColumnControl")]
	public class CommandColumn : Column
	{
		protected override void DoRender(HtmlTextWriter writer)
		{
			writer.WriteBeginDiv();
			writer.WriteStyleAttribute("visibility:hidden");
			base.DoRender(writer);
			writer.WriteEndTag();
		}
	}
}
