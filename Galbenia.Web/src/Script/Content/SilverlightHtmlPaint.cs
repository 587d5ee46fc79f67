/*
 * Renders a div for the client script type SilverlightHtmlPaint, passes the Target id to the
 * script, and writes the child markup inside it. The div starts hidden and absolutely positioned,
 * and the client script places and shows it.
 */
namespace Galbenia.Web.Script.Content {
    /// <summary>
    /// 盖在 Silverlight 程序（Target）上的 HTML 区域：客户端按 Silverlight 的请求显示、定位其中的内容。
    /// </summary>
    public class SilverlightHtmlPaint : ContentControl {
        private string target;

        protected override string GetScriptTypeName() {
            return "SilverlightHtmlPaint";
        }

        protected override void InitScript() {
            // Target is checked before base.InitScript, so a missing one fails before any script
            // setup is done.
            if (string.IsNullOrEmpty(target)) {
                throw new MissingAttributeException("Target");
            }
            base.InitScript();
            AddScriptProperty("target", target);
        }

        protected override void BeginRender(HtmlTextWriter writer) {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer) {
            // Position and hidden state are set before base.EndRender runs so that step sees them;
            // the content stays invisible until the client moves and shows it.
            Style.Position = "absolute";
            Style.Hidden = true;
            base.EndRender(writer);
            InvokeBody(writer);
            writer.WriteEndTag();
        }

        /// <summary>Silverlight 控件的 ID</summary>
        public string Target {
            get { return target; }
            set { target = value; }
        }
    }
}
