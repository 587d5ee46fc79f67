/*
 * Renders the tag's body inside a div with CSS class Chapter.
 */
namespace Galbenia.Web.Script.Doc
{
	public class Chapter : LiteralTag
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer.WriteBeginDiv();
			writer.WriteClassAttribute("Chapter");

			InvokeBody(writer);

			writer.WriteEndTag();
		}

	}
}
