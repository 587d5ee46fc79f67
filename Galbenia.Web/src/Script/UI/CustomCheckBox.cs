/*
 * Base class for checkbox and radio button controls. It passes readOnly, checked and the click
 * handler to client script, and renders an input whose type comes from GetInputTypeName, with its
 * checked state and a fixed value of "true". On standard browsers the input sits in the first cell
 * of a one-row table and the label text goes in a second cell. Otherwise the label follows the
 * input directly. Subclasses supply the input type, CSS class and script type name.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 自定义样式的检查框或单选按钮编辑控件基类
    /// </summary>
    public abstract class CustomCheckBox : CustomInput
    {
        private bool _checked;
        private string onClick;
        private string textColor;

        /// <summary>
        /// 初始化脚本属性
        /// </summary>
        protected override void InitScript()
        {
            base.InitScript();
            AddScriptProperty("readOnly", ReadOnly, false);
            AddScriptProperty("checked", _checked, false);
            AddScriptEvent("click", onClick);
        }

        /// <summary>
        /// 渲染控件开始标签
        /// </summary>
        /// <param name="writer">HtmlWriter</param>
        protected override void BeginRender(HtmlTextWriter writer)
        {
            // On standard browsers a table, row and cell are opened before the base start markup;
            // EndRender must close all of them.
            if (context.Browser.IsStandard)
            {
                writer.WriteBeginTable();
                // 在这插入了一个表格，以使VS2005可以看到编辑控件时有一定的边距，特以添加注释
                writer.WriteTableAttribute();
                writer.WriteBeginTr();
                writer.WriteBeginTd();
            }
            base.BeginRender(writer);
        }

        /// <summary>
        /// 呈现 HTML INPUT (type string) 开始标记
        /// </summary>
        /// <param name="writer">呈现内容时要使用的 HTML 编写器</param>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.WriteTypeAttribute(GetInputTypeName());
            writer.WriteCheckedAttribute(_checked);
            // The submitted value is always "true"; the checked state is carried by the checked
            // attribute.
            writer.WriteValueAttribute("true");
        }

        /// <summary>
        /// 呈现 HTML INPUT (type string) 关闭标记
        /// </summary>
        /// <param name="writer">呈现内容时要使用的 HTML 编写器</param>
        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            // On non-standard browsers, empty text closes the input with a plain end tag.
            // Otherwise the input is closed inline and followed by a label tied to ClientID.
            if (!context.Browser.IsStandard)
            {
                if (string.IsNullOrEmpty(Text))
                {
                    writer.WriteEndTag();
                }
                else
                {
                    writer.WriteEndInlineTag(false);
                    writer.WriteLabel(Text, base.ClientID, AccessKey, Visible, this.textColor);
                }
            }
            else
            {
                // These two end tags close the input and its first cell, so the label is placed
                // outside that cell.
                writer.WriteEndTag();
                writer.WriteEndTag();
                if (!string.IsNullOrEmpty(Text))
                {
                    // 由于采用了表格布局，这里需添加WriteLabel前先闭合TD，这样标签文本就不包含在TD内了
                    // 插入标签文本输出所在的TD
                    writer.WriteBeginTd();
                    writer.WriteVAlignAttribute("middle");
                    writer.WriteStyleAttribute("padding-left:3px;");
                    writer.WriteLabel(Text, base.ClientID, AccessKey, Visible, this.textColor);
                    writer.WriteEndTag();
                }
                // These close the row and the table opened in BeginRender.
                writer.WriteEndTag();
                writer.WriteEndTag();
            }
        }

        /// <summary>
        /// 获取或设置文本颜色。
        /// </summary>
        /// <value>文本颜色。</value>
        public string TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        /// <summary>
        /// 获取或设置编辑控件值是否被勾选。
        /// </summary>
        /// <value>编辑控件值是否被勾选。</value>
        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; }
        }

        /// <summary>
        /// 获取或设置单击事件脚本代码
        /// </summary>
        /// <value>单击事件脚本代码</value>
        public string OnClick
        {
            get { return onClick; }
            set { onClick = value; }
        }
    }
}
