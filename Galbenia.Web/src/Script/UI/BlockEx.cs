/*
 * Renders a control as a div that wraps its body. Before the base end step, WriteStyle positions
 * the block absolutely at left -3000 and clears Hidden; subclasses override WriteStyle to change
 * that.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// Web块控件
    /// </summary>
    public class BlockEx : WebControlEx
    {
        #region base
        /// <summary>
        /// 输出控件开始部分
        /// </summary>
        /// <param name="writer">HtmlTextWriter</param>
        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        /// <summary>
        /// 输出控件结束部分
        /// </summary>
        /// <param name="writer">HtmlTextWriter</param>
        protected override void EndRender(HtmlTextWriter writer)
        {
            // WriteStyle runs before base.EndRender so its style changes are already set when that
            // step runs.
            WriteStyle();
            base.EndRender(writer);
            InvokeBody(writer);
            writer.WriteEndTag();
        }

        protected virtual void WriteStyle()
        {
            Style.Position = "absolute";
            Style.Left = -3000;
            Style.Hidden = false;
        }
        #endregion
    }
}
