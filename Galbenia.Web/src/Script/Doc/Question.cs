namespace Galbenia.Web.Script.Doc
{
	/// <summary>
	/// Wraps the tag body in a div with class "Question".
	/// </summary>
	public class Question : LiteralTag
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer.WriteBeginDiv();
			writer.WriteClassAttribute("Question");
			InvokeBody(writer);
			writer.WriteEndTag();
		}
	}
}
