/*
 * A tool bar that only appends the LargeToolBar CSS class to the base class list.
 */
namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 大图标工具条（配合 LargeToolButton，图标 32×32，文字在图标下方）。
    /// </summary>
    public class LargeToolBar : ToolBar {
        protected override string GetCssClass() {
            return base.GetCssClass() + " LargeToolBar";
        }
    }
}
