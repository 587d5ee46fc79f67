/*
 * Element tags for document pages, all driven by the begin, render and end sequence of LiteralTag.
 * A SimpleHtmlTag opens its element in BeginRender, and subclasses add their own attributes in
 * Render. HtmlTag's EndRender then writes class, style and title, renders the body and closes the
 * element. Img opens its own element instead and refuses to render without Url.
 */
using System;

namespace Galbenia.Web.Script.Doc
{
    public class HtmlTag : LiteralTag
    {
        /// <summary>
        /// Left empty so subclasses can add attributes here; it runs after the element is opened
        /// and before EndRender writes the shared attributes and body.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {

        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            // Class, style and title follow the subclass attributes from Render and precede the
            // body, keeping every attribute inside the tag opened in BeginRender.
            writer.WriteClassAttribute(_class);
            writer.WriteStyleAttribute(style);
            writer.WriteTitleAttribute(title);
            this.InvokeBody(writer);
            // Hook for output after the body but before the closing tag; empty here.
            this.AfterInvokeBody(writer);
            writer.WriteEndTag();
        }
        protected virtual void AfterInvokeBody(HtmlTextWriter writer)
        {
        }

        private string style;
        public string Style
        {
            get { return this.style; }
            set { this.style = value; }
        }

        private string _class;
        public string Class
        {
            get { return this._class; }
            set { this._class = value; }
        }

        private string title;
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }
    }

    public abstract class SimpleHtmlTag : HtmlTag
    {

        /// <summary>
        /// Element name written by BeginRender, for example p, div or td.
        /// </summary>
        protected abstract String GetHtmlTagName();

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginTag(GetHtmlTagName());
        }
    }

    public class P : SimpleHtmlTag
    {
        protected override String GetHtmlTagName()
        {
            return "p";
        }
    }

    public class Br : SimpleHtmlTag
    {
        protected override String GetHtmlTagName()
        {
            return "br";
        }
    }

    public class B : SimpleHtmlTag
    {
        protected override String GetHtmlTagName()
        {
            return "b";
        }
    }

    public class Div : SimpleHtmlTag
    {
        protected override String GetHtmlTagName()
        {
            return "div";
        }
    }

    public class Ul : SimpleHtmlTag
    {
        protected override String GetHtmlTagName()
        {
            return "ul";
        }
    }

    public class Ol : SimpleHtmlTag
    {
        protected override String GetHtmlTagName()
        {
            return "ol";
        }
    }

    public class Li : SimpleHtmlTag
    {
        protected override String GetHtmlTagName()
        {
            return "li";
        }
    }

    public class Table : SimpleHtmlTag
    {
        protected override String GetHtmlTagName()
        {
            return "table";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.WriteWidthAttribute(width);
        }

        private String width;
        public String Width
        {
            get { return this.width; }
            set { this.width = value; }
        }
    }

    public class Tr : SimpleHtmlTag
    {
        protected override String GetHtmlTagName()
        {
            return "tr";
        }
    }

    public class Td : SimpleHtmlTag
    {
        protected override String GetHtmlTagName()
        {
            return "td";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.WriteWidthAttribute(width);
            // Align and VAlign are always passed, with Left and Middle as the starting values.
            writer.WriteAlignAttribute(align);
            writer.WriteVAlignAttribute(vAlign);
        }

        private String width;
        public String Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        private HAlign align = HAlign.Left;
        public HAlign Align
        {
            get { return this.align; }
            set { this.align = value; }
        }

        private VAlign vAlign = VAlign.Middle;
        public VAlign VAlign
        {
            get { return this.vAlign; }
            set { this.vAlign = value; }
        }

    }

    public class A : SimpleHtmlTag
    {
        protected override String GetHtmlTagName()
        {
            return "a";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // Href goes through the context's ConvertUrl before being written; target is written
            // from the field as set.
            writer.WriteHrefAttribute(context.ConvertUrl(href));
            writer.WriteAttribute("target", this.target);
        }

        private String href;
        public String Href
        {
            get { return this.href; }
            set { this.href = value; }
        }

        private String target;
        public String Target
        {
            get { return this.target; }
            set { this.target = value; }
        }

    }

    public class Img : HtmlTag
    {
        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            // The check runs before the img element is opened, so a missing Url leaves nothing of
            // the element written.
            if (String.IsNullOrEmpty(url)) throw new MissingAttributeException("Url");
            writer.WriteBeginImg();
            // Url is resolved through the owning document's GetWebResourceUrl, so Doc needs the
            // tag's root to be a DocTag.
            writer.WriteSrcAttribute(this.Doc.GetWebResourceUrl(url));
        }

        private String url;
        public String Url
        {
            get { return this.url; }
            set { this.url = value; }
        }
    }

    public class Title1 : P
    {

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // The fixed class is written in Render, ahead of any Class set on the tag, which
            // EndRender writes separately.
            writer.WriteClassAttribute("Title1");
        }
    }

    public class Para : P
    {
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.WriteClassAttribute("Para");
        }
    }
}
