/*
 * An anchor tag that keeps href, target, title and class as attributes and keeps its text
 * separately. The text is written after any child tags. Each constructor chains to the one with
 * fewer arguments, ending at base("a").
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Html
{	
	public class A : HtmlTag
	{
		private string text;

		public A(string href, string text, string target, string hint, string cssClass) : this(href, text, target)
		{
			this.Hint = hint;
			this.CssClass = cssClass;
		}
		public A(string href, string text, string target) : this(href, text)
		{
			this.Target = target;
		}
		public A(string href, string text) : this()
		{
			this.Href = href;
			this.text = text;
		}
		public A() : base("a")
		{
		}

		public override void DoEndRender(HtmlTextWriter writer)
		{
			this.RenderChildNodes(writer);
			// Children are rendered before the text, so the text follows any nested tags. A null
			// Text writes nothing.
			if(this.Text != null) writer.WriteText(this.Text);
			writer.WriteEndTag();
		}

		#region 属性
		/// <value>The text.</value>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		
		/// <value>The URL.</value>
		public string Href
		{	// this["href"] == base.Attributes["href"]
			get { return this["href"]; }
			set { this["href"] = value; }
		}

		/// <value>The target.</value>
		public string Target
		{
			get { return this["target"]; }
			set { this["target"] = value; }
		}
		#endregion
	}
}
