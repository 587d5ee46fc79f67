/*
 * Checkbox form of CustomCheckBox: it renders an input of type "checkbox" under the script type
 * name CheckBox, and uses the CheckBox CSS class only when the browser is not reported as
 * standard.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 样式自定义的检查框编辑控件
    /// </summary>
    public class CheckBox : CustomCheckBox
    {
        /// <summary>
        /// Shared value for both the CSS class and the script type name.
        /// </summary>
        private const string cCheckBox = "CheckBox";

        /// <summary>
        /// 获取控件样式
        /// </summary>
        protected override string GetCssClass()
        {
            // IE6以下再使用样式
            return context.Browser.IsStandard ? null : cCheckBox;
        }

        /// <summary>
        /// 获取脚本控件类型名称
        /// </summary>
        /// <returns>脚本控件类型名称</returns>
        protected override string GetScriptTypeName()
        {
            return cCheckBox;
        }

        /// <summary>
        /// 获取编辑控件类型名称。固定返回checkbox
        /// </summary>
        /// <returns>编辑控件类型名称</returns>
        protected override string GetInputTypeName()
        {
            return "checkbox";
        }
    }
}
