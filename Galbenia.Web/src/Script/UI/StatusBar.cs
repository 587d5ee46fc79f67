/*
 * A status bar rendered as nested divs: an outer div holding a left-floated handle, a content div
 * offset by 13px that wraps the body, and a clearing div. The constant serves as both the CSS
 * class and the script type name.
 */
using System;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 状态栏
    /// </summary>
    [ChildType(new Type[0], TypeName = "Control")]
    public class StatusBar : WebControlEx
    {
        private const string cStatusBar = "StatusBar";
        protected override string GetCssClass()
        {
            return cStatusBar;
        }

        protected override string GetScriptTypeName()
        {
            return cStatusBar;
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            // Hidden is set before base.EndRender so it is in place for that step.
            Style.Hidden = true;
            base.EndRender(writer);
            writer.WriteBeginDiv();
            writer.WriteClassAttribute("StatusBarHandle");
            writer.WriteStyleAttribute("float:left");
            writer.WriteEndTag();
            writer.WriteBeginDiv();
            writer.WriteStyleAttribute("margin-left:13px");
            InvokeBody(writer);
            writer.WriteEndTag();
            writer.WriteBeginDiv();
            writer.WriteStyleAttribute("clear:both");
            writer.WriteEndTag();
            // This last WriteEndTag closes the outer div opened in BeginRender; each inner div is
            // closed by its own WriteEndTag.
            writer.WriteEndTag();
        }

        /// <summary>
        /// 高度
        /// </summary>
        public int Height
        {
            get { return Style.Height; }
            set { Style.Height = value; }
        }
    }
}
