/*
 * Renders its child markup inside a single div that carries the tag's CSS class and style, and
 * closes the div after the body.
 */
namespace Galbenia.Web.Script.Content {
    /// <summary>
    /// 块：一个 div，内容由子标记给出。
    /// </summary>
    public class Block : ContentTag {
        protected override void DoRender(HtmlTextWriter writer) {
            writer.WriteBeginDiv();
            writer.WriteClassAttribute(this.CssClass);
            writer.WriteStyleAttribute(this.Style.Value);
            InvokeBody(writer);
            writer.WriteEndTag();
        }
    }
}
