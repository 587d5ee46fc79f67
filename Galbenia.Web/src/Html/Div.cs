/*
 * A div tag, optionally constructed with its text.
 */
namespace Galbenia.Web.Html
{	
	public class Div : CustomTextTag
	{
		public Div() : base("div")
		{}
		public Div(string text) : this()
		{
			this.text = text;
		}
	}
}
