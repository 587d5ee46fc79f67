/*
 * An img tag whose DoEndRender only writes an inline end tag, so any child tags appended to it are
 * never rendered.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Html
{	
	public class Img : HtmlTag
	{
		public Img(string src, int width, int height, string hint, string cssClass) : this(src, width, height)
		{
			this.Hint = hint;
			this.CssClass = cssClass;
		}
		/// <param name="src">The source.</param>
		/// <param name="width">自定义内容宽度,如果&lt;=0表示按原图大小显示</param>
		/// <param name="height">自定义内容高度,如果&lt;=0表示按原图大小显示</param>
		public Img(string src, int width, int height): base("img")
		{
			this.Src = src;
			this.Width = width;
			this.Height = height;
		}

		public override void DoEndRender(HtmlTextWriter writer)
		{
			writer.WriteEndInlineTag();
		}

		#region 属性
		/// <value>The source.</value>
		public string Src
		{
			get { return this["src"]; }
			set { this["src"] = value; }
		}
		
		/// <summary>自定义内容宽度</summary>
		/// <value>The width.</value>
		public int Width
		{
			get { return GetInt("width"); }
			// Values of zero or less leave the attribute unset, and reading Width then throws
			// because GetInt finds no attribute. Height works the same way.
			set { if(value > 0) this.SetInt("width", value); }
		}

		/// <summary>自定义内容高度</summary>
		/// <value>The height.</value>
		public int Height
		{
			get { return GetInt("height"); }
			set { if(value > 0) this.SetInt("height", value); }
		}
		#endregion
	}
}
