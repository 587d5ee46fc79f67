/*
 * A tag with a text body written after its child tags. The text field is protected so subclasses
 * such as Div and Span can set it in their constructors.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Html
{	
	/// <summary>简单显示文字的HTML标签, 支持HTML无限极嵌套</summary>
	public class CustomTextTag : HtmlTag
	{
		protected string text;
		public CustomTextTag(string tagName) : base(tagName)
		{}
		public override void DoEndRender(HtmlTextWriter writer)
		{
			this.RenderChildNodes(writer);
			if(this.Text != null) writer.WriteText(this.Text);
			writer.WriteEndTag();
		}
		/// <summary>标签文本,如<span>文本</span></summary>
		/// <value>The text.</value>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
	}
}
