/*
 * Base class for tags whose output follows one fixed order. First the subclass opens the tag, then
 * attributes are written (class by default), then the style attribute, the body and the closing
 * tag. Because the style is written after `DoBeginRender`, style values that subclasses set there
 * still appear in the output.
 */
namespace Galbenia.Web.Script.Content {
    public abstract class SimpleHtmlTag : ContentTag {
        protected abstract void DoBeginRender(HtmlTextWriter writer);

        protected override void DoRender(HtmlTextWriter writer) {
            this.DoBeginRender(writer);
            this.DoRenderAttributes(writer);
            this.DoEndRender(writer);
        }

        /// <summary>
        /// Subclasses override this to add attributes and call the base first, so the class
        /// attribute comes before theirs.
        /// </summary>
        protected virtual void DoRenderAttributes(HtmlTextWriter writer) {
            writer.WriteClassAttribute(this.CssClass);
        }

        protected virtual void DoEndRender(HtmlTextWriter writer) {
            writer.WriteStyleAttribute(this.Style.Value);
            this.InvokeBody(writer);
            writer.WriteEndTag();
        }

        /// <summary>
        /// Width and Height are stored on `Style` with their units, so they are emitted inside the
        /// style attribute.
        /// </summary>
        public string Width {
            get { return this.Style.WidthWithUnit; }
            set { this.Style.WidthWithUnit = value; }
        }

        public string Height {
            get { return this.Style.HeightWithUnit; }
            set { this.Style.HeightWithUnit = value; }
        }
    }
}
