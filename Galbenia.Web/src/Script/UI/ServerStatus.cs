/*
 * Renders an empty span that the client-side ServerStatus script type works with, passing LoopTime
 * to it as the loopTime property. BeginRender opens the span after the base output and EndRender
 * closes it after the base end step.
 */
using Galbenia.Web.Common;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 服务器状态
    /// </summary>
    public class ServerStatus : WebControlEx {
        private int loopTime = 5;

        protected override string GetScriptTypeName() {
            return "ServerStatus";
        }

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
            writer.WriteEndTag();
        }

        /// <summary>
        /// 初始化脚本
        /// </summary>
        protected override void InitScript() {
            base.InitScript();
            // loopTime defaults to 5 and is always sent, with no default argument and no range
            // check.
            AddScriptProperty("loopTime", loopTime);
        }
        public int LoopTime {
            get { return loopTime; }
            set {
                loopTime = value;
            }
        }
    }
}
