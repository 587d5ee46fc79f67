using Galbenia.Web.Script;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 样式自定义的单选按钮编辑控件
    /// </summary>
    public class RadioButton : CustomCheckBox
    {
        private const string cRadioButton = "RadioButton";

        /// <summary>
        /// All radio buttons share the group "RadioButton" unless GroupName is set, so unrelated
        /// buttons on one page are mutually exclusive by default.
        /// </summary>
        private string groupName = "RadioButton";

        /// <summary>
        /// 获取或设置单选按钮组的名称。
        /// </summary>
        /// <value>单选按钮组的名称。默认为“RadioButton”</value>
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        /// <summary>
        /// 获取控件样式
        /// </summary>
        protected override string GetCssClass()
        {
            // IE6以下再使用样式
            return context.Browser.IsStandard ? null : cRadioButton;
        }

        /// <summary>
        /// 获取脚本控件类型名称
        /// </summary>
        /// <returns>脚本控件类型名称</returns>
        protected override string GetScriptTypeName()
        {
            return cRadioButton;
        }

        /// <summary>
        /// 呈现 HTML INPUT (type radio) 开始标记
        /// </summary>
        /// <param name="writer">呈现内容时要使用的 HTML 编写器</param>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            // The name attribute is what groups radio inputs in the browser; only one input per
            // name can be checked.
            writer.WriteNameAttribute(groupName);
        }

        /// <summary>
        /// 获取编辑控件类型名称。固定返回radio
        /// </summary>
        /// <returns>编辑控件类型名称</returns>
        protected override string GetInputTypeName()
        {
            return "radio";
        }
    }
}
