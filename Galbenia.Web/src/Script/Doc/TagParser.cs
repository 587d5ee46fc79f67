/*
 * Base for tags rendered directly into the page writer: DoTag runs BeginRender, Render and
 * EndRender in that order, and subclasses fill in those steps. The source code tags differ only in
 * the formatter they create, with Html, Xml and Gspx sharing the HTML formatter. Style sends its
 * body to the document as a style block instead of writing it, and Comment wraps its body in an
 * HTML comment. Title writes a div whose text falls back to the document title.
 */
using System;

using Galbenia.Common;

namespace Galbenia.Web.Script.Doc
{
	public abstract class LiteralTag : Tag, ILocationAware
	{
		protected LiteralTag()
		{
		}
		public override void DoTag(HtmlTextWriter writer)
		{
			RenderTag(writer);
		}
		protected abstract void Render(HtmlTextWriter writer);

		public void RenderTag(HtmlTextWriter writer)
		{
			this.BeginRender(writer);
			this.Render(writer);
			this.EndRender(writer);
		}

		protected virtual void BeginRender(HtmlTextWriter writer)
		{
		}

		protected virtual void EndRender(HtmlTextWriter writer)
		{
		}

		public DocTag Doc
		{
			get
            {
                // Casts the tag tree's root, so using Doc from a tag whose root is not a DocTag
                // throws InvalidCastException.
                return (DocTag)this.Root;
            }
		}

		private Location location;

		public Location Location
		{
			get { return (this.location); }
		}

		/// <summary>
		/// Filled in through the interface; Location stays null until that call happens.
		/// </summary>
		void ILocationAware.SetLocation(Location location)
		{
			this.location = location;
		}
	}


    public class Html : SourceCode
    {
        protected override CodeToHtml.SourceFormat CreateFormatter()
        {
            return new CodeToHtml.HtmlFormat();
        }
    }

    public class Xml : SourceCode
    {
        protected override CodeToHtml.SourceFormat CreateFormatter()
        {
            return new CodeToHtml.HtmlFormat();
        }
    }

    public class Gspx : Xml
    {

    }

    public class CSharp : SourceCode
    {
        protected override CodeToHtml.SourceFormat CreateFormatter()
        {
            return new CodeToHtml.CSharpFormat();
        }
    }

    public class JavaScript : SourceCode
    {
        protected override CodeToHtml.SourceFormat CreateFormatter()
        {
            return new CodeToHtml.JavaScriptFormat();
        }
    }

    public class Tsql : SourceCode
    {
        protected override CodeToHtml.SourceFormat CreateFormatter()
        {
            return new CodeToHtml.TsqlFormat();
        }
    }

    public class Style : LiteralTag
    {
        protected override void Render(HtmlTextWriter writer)
        {
            String str = GetBodyText(writer.Indenting);
            this.Doc.RegisterStyleBlock(str);
        }
    }

    public class Comment : LiteralTag
    {
        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteBeginComment();
            this.InvokeBody(writer);
            writer.WriteEndComment();
        }
    }

    public class Title : LiteralTag
    {

        protected override void Render(HtmlTextWriter writer)
        {
            writer.WriteBeginDiv();
            writer.WriteClassAttribute("Title");

            String str = GetBodyText(writer.Indenting);

            // An empty or missing body uses the document title instead.
            if (String.IsNullOrEmpty(str))
            {
                str = this.Doc.Title;
            }
            writer.WriteText(str);
            writer.WriteEndTag();
        }
    }
}
