namespace Galbenia.Web.Script.Content {
    /// <summary>
    /// 带浮动提示的链接：其中的 FloatHint 输出在链接之后，id 为“链接 ID_hint”，客户端按此把两者配对。
    /// 没有 Url 时链接不跳转。
    /// </summary>
    public class FloatHintLink : CustomLink, IFloatHintControl {
        protected override void DoRender(HtmlTextWriter writer) {
            if (string.IsNullOrEmpty(ID)) {
                throw new MissingAttributeException("ID");
            }
            writer.WriteBeginTag("a");
            writer.WriteIdAttribute(ID);
            writer.WriteClassAttribute(string.IsNullOrEmpty(CssClass) ? "FloatHintLink" : CssClass);
            writer.WriteAttribute("href", string.IsNullOrEmpty(url) ? "javascript:void(0)" : context.ConvertUrl(url));
            if (!string.IsNullOrEmpty(url)) {
                writer.WriteAttribute("target", target);
            }
            writer.WriteTitleAttribute(hint);
            writer.WriteText(text);
            writer.WriteEndTag();
            InvokeBody(writer);
        }

        string IFloatHintControl.GetHintOwnerID() {
            return ID;
        }

        /// <summary>
        /// The hint's id is always the owner id + "_hint", so nothing needs to be kept.
        /// </summary>
        void IFloatHintControl.SetHintID(string value) {
        }
    }
}
