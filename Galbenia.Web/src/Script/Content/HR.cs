/*
 * Draws a horizontal rule as an empty block that has only a 1px solid top border, with a
 * configurable color.
 */
namespace Galbenia.Web.Script.Content {
    public class HR : ContentTag {
        /// <summary>
        /// Used unless `Color` is set.
        /// </summary>
        private string color = "#d4d4d4";

        protected override void DoRender(HtmlTextWriter writer) {
            writer.WriteBeginDiv();
            writer.WriteClassAttribute(this.CssClass);
            // Overwrites the additional style on every render, so a changed `Color` shows up the
            // next time the rule is rendered.
            this.Style.AdditionalValue = "clear:both; width:100%; font-size:0px; line-height:0px; height:0px; border-top-width:1px; border-top-style:solid; border-color:" + this.color;
            writer.WriteStyleAttribute(this.Style.Value);
            writer.WriteEndInlineTag();
        }

        public string Color {
            get { return this.color; }
            set { this.color = value; }
        }
    }
}
