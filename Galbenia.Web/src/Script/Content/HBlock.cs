/*
 * Renders a div that always has the HBlock class, followed by any custom class, wraps the child
 * markup, and ends with an empty clear:both div.
 */
namespace Galbenia.Web.Script.Content {
    /// <summary>
    /// 横向块：一个 div，子元素左右排列（CSS 类 HBlock），之后清除浮动。
    /// </summary>
    public class HBlock : ContentTag {
        protected override void DoRender(HtmlTextWriter writer) {
            writer.WriteBeginDiv();
            writer.WriteClassAttribute(string.IsNullOrEmpty(CssClass) ? "HBlock" : "HBlock " + CssClass);
            writer.WriteStyleAttribute(this.Style.Value);
            InvokeBody(writer);
            // The inner clear:both div keeps floated children inside the block's height.
            writer.WriteBeginDiv();
            writer.WriteStyleAttribute("clear:both");
            writer.WriteEndTag();
            writer.WriteEndTag();
        }
    }
}
