/*
 * Wraps its body in a div with the Panel CSS class. Setting Width also turns on an outer div that
 * carries the alignment and a 100% width, so the sized panel sits inside a full-width aligned box.
 * EndRender writes the body, closes the inner div and then, when present, the outer one.
 */
using System;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// div包装器的容器
    /// </summary>
    [ChildType(new Type[] { }, TypeName = "Control")]
    public class HtmlPanel : WebControl {
        private HAlign hAlign = HAlign.Left;
        // Set only by the Width setter; once true the outer div is rendered and closed.
        private bool hasWidth;

        protected override string GetCssClass() {
            return "Panel";
        }

        /// <summary>
        /// 开始渲染
        /// </summary>
        protected override void BeginRender(HtmlTextWriter writer) {
            base.BeginRender(writer);
            if (hasWidth) {
                writer.WriteBeginDiv();
                writer.WriteAlignAttribute(hAlign);
                writer.WriteStyleAttribute("width:100%");
            }
            writer.WriteBeginDiv();
        }
        /// <summary>
        /// 结束渲染
        /// </summary>
        protected override void EndRender(HtmlTextWriter writer) {
            // The alignment is written here, before the base end step and the body are output.
            writer.WriteAlignAttribute(hAlign);
            base.EndRender(writer);
            InvokeBody(writer);
            writer.WriteEndTag();
            if (hasWidth) {
                writer.WriteEndTag();
            }
        }

        /// <summary>
        /// 对齐方式
        /// </summary>
        public HAlign HAlign {
            get { return hAlign; }
            set {
                hAlign = value;
            }
        }


        /// <summary>
        /// 宽度
        /// </summary>
        public string Width {
            get { return this.Style.WidthWithUnit; }
            set { this.Style.WidthWithUnit = value; hasWidth = true; }
        }
    }
}
