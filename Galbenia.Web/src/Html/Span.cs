/*
 * A span tag whose text is given to its single constructor.
 */
namespace Galbenia.Web.Html
{	
	public class Span : CustomTextTag
	{
		public Span(string text) : base("span")
		{
			this.text = text;
		}
	}
}
