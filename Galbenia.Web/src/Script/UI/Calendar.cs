/*
 * Calendar edit control built on CustomEdit. It supplies the "Calendar" CSS class and script type
 * name and passes the OnDayRendering handler to client script as the dayRendering event. It wraps
 * the base markup in an extra div, opened after the base start markup and closed after the base
 * end markup. Height reads and writes Style.Height directly.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 日历编辑
    /// </summary>
    /// <remarks>WEB控件日历编辑。日期编辑控回发数据值为一个描述日期的字符串，格式为“yyyy-M-d”</remarks>
    public class Calendar : CustomEdit
    {
        private string onDayRendering;

        /// <summary>
        /// 获取控件样式
        /// </summary>
        protected override string GetCssClass()
        {
            return "Calendar";
        }

        /// <summary>
        /// 获取脚本控件类型名称
        /// </summary>
        /// <returns>脚本控件类型名称</returns>
        protected override string GetScriptTypeName()
        {
            return "Calendar";
        }

        /// <summary>
        /// 初始化脚本属性
        /// </summary>
        protected override void InitScript()
        {
            base.InitScript();
            // The handler script in OnDayRendering is registered after the base class's own script
            // setup, under the client event name dayRendering.
            AddScriptEvent("dayRendering", onDayRendering);
        }

        /// <summary>
        /// 渲染控件开始标签
        /// </summary>
        /// <param name="writer">HtmlWriter</param>
        /// <remarks>当您实现复合控件时，可调用该方法生成标签的开始部分。通常，对于复合控件而言，开始标签包括外层DIV部分</remarks>
        protected override void BeginRender(HtmlTextWriter writer)
        {
            // 创建外层DIV
            base.BeginRender(writer);
            // Opened after the base start markup; EndRender closes it with one WriteEndTag after
            // the base end markup, so the two overrides must stay paired.
            writer.WriteBeginDiv();
        }

        /// <summary>
        /// 渲染控件结束标签
        /// </summary>
        /// <param name="writer">HtmlWriter</param>
        /// <remarks>当您实现复合控件时，可调用该方法生成标签的闭合部分。通常，对于复合控件而言，闭合标签包括外层DIV部分的闭合</remarks>
        protected override void EndRender(HtmlTextWriter writer)
        {
            // 关闭DIV
            base.EndRender(writer);
            writer.WriteEndTag();
        }

        /// <summary>
        /// 获取或设置HTML元素在页面上的高度，以像素为单位
        /// </summary>
        /// <value>元素的高度</value>
        public int Height
        {
            // Height has no storage of its own; it reads and writes the style's height in pixels.
            get { return Style.Height; }
            set { Style.Height = value; }
        }

        public string OnDayRendering
        {
            get { return onDayRendering; }
            set { onDayRendering = value; }
        }
    }
}
