/*
 * Renders a floating hint whose text is held in a settable property and handed to the base class's
 * shared hint rendering.
 */
namespace Galbenia.Web.Script.Content {
    /// <summary>
    /// 浮动提示：放在 IFloatHintControl 标签内，鼠标移到该控件上时显示 Text 与内容。
    /// </summary>
    public class FloatHint : CustomFloatHint {
        private string text;

        protected override void DoRender(HtmlTextWriter writer) {
            RenderFloatHint(writer, text);
        }

        public string Text {
            get { return this.text; }
            set { this.text = value; }
        }
    }
}
