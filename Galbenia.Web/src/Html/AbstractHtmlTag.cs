/*
 * Root of the HTML tag classes. Subclasses implement Render to an HtmlTextWriter, and the other
 * overloads wrap a StringBuilder in a writer or return the markup as a string.
 */
using System.Text;
using Galbenia.Web.Script;

namespace Galbenia.Web.Html
{
	/// <summary>表示一个HTML 标签元素</summary>
	public abstract class AbstractHtmlTag
	{
		public abstract void Render(HtmlTextWriter writer);
		
		public void Render(StringBuilder html)
		{
			Render(new HtmlTextWriter(html, false));
		}
		
		public string Render()
		{
			StringBuilder html = new StringBuilder();
			Render(html);
			return html.ToString();
		}
		
		protected AbstractHtmlTag(){}
	}
}
