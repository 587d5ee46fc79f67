/*
 * Wraps derived splitters in a div. The div opens after the base begin-render output and closes
 * after the base end-render output.
 */
namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 分割条基类：输出一个 div，样式类与客户端脚本类型由派生类给出。
    /// </summary>
    public abstract class SplitterBase : WebControlEx
    {
        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            writer.WriteEndTag();
        }
    }
}
