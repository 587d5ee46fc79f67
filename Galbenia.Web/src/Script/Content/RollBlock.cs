/*
 * Renders a div driven by the client script type RollBlock. The scroll direction and the pixel
 * interval are passed as script properties. The child markup is written after the base end-render
 * step, and the div is closed last.
 */
namespace Galbenia.Web.Script.Content {
    /// <summary>
    /// 滚动块：内容按 Direction 方向循环滚动（客户端脚本类型 RollBlock），鼠标停在上面时暂停。
    /// </summary>
    public class RollBlock : ContentControl {
        private RollDirection direction = RollDirection.Up;
        private int speed = 30;

        protected override string GetScriptTypeName() {
            return "RollBlock";
        }

        protected override void InitScript() {
            base.InitScript();
            AddScriptProperty("direction", direction, RollDirection.Up);
            AddScriptProperty("speed", speed, 30);
        }

        protected override void BeginRender(HtmlTextWriter writer) {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer) {
            // The style is changed before base.EndRender runs so that step sees it;
            // overflow:hidden keeps content that has scrolled past the edge out of view.
            Style.AdditionalValue = "overflow:hidden;";
            base.EndRender(writer);
            InvokeBody(writer);
            writer.WriteEndTag();
        }

        /// <summary>滚动方向（默认向上）</summary>
        public RollDirection Direction {
            get { return direction; }
            set { direction = value; }
        }

        /// <summary>每移动一个像素的间隔（毫秒，默认 30）</summary>
        public int Speed {
            get { return speed; }
            set { speed = value; }
        }
    }
}
