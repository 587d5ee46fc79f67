/*
 * Wraps the tag body in a span: BeginRender opens it, and EndRender runs the base end step, writes
 * the body, then closes the span as an inline tag.
 */
namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 在此可以嵌入标签
    /// </summary>
    public class HtmlLabel : WebControl {
        /// <summary>
        /// 开始渲染
        /// </summary>
        protected override void BeginRender(HtmlTextWriter writer) {
            base.BeginRender(writer);
            writer.WriteBeginSpan();
        }
        /// <summary>
        /// 结束渲染
        /// </summary>
        protected override void EndRender(HtmlTextWriter writer) {
            base.EndRender(writer);
            InvokeBody(writer);
            writer.WriteEndInlineTag();
        }
    }
}
