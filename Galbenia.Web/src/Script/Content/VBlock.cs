/*
 * Renders a div that carries the VBlock class, followed by any custom class, plus the tag's style,
 * with the child markup inside it.
 */
namespace Galbenia.Web.Script.Content {
    /// <summary>
    /// 纵向块：一个 div，子元素上下排列（CSS 类 VBlock）。
    /// </summary>
    public class VBlock : ContentTag {
        protected override void DoRender(HtmlTextWriter writer) {
            writer.WriteBeginDiv();
            writer.WriteClassAttribute(string.IsNullOrEmpty(CssClass) ? "VBlock" : "VBlock " + CssClass);
            writer.WriteStyleAttribute(this.Style.Value);
            InvokeBody(writer);
            writer.WriteEndTag();
        }
    }
}
