namespace Galbenia.Web.Script.Doc
{
	/// <summary>
	/// Wraps the tag body in a div with class "Answer".
	/// </summary>
	public class Answer : LiteralTag
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer.WriteBeginDiv();
			writer.WriteClassAttribute("Answer");
			InvokeBody(writer);
			writer.WriteEndTag();
		}
	}
}
