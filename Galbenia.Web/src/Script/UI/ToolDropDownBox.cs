/*
 * Renders a toolbar select element from a comma-separated item string. The option whose value
 * equals Value is marked selected, and OnChange is registered as the client change event.
 */
using System;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 工具条上的下拉框：Items 为以逗号分隔的选项（“文字=值”或只写文字），选择改变时触发 OnChange。
    /// </summary>
    public class ToolDropDownBox : ToolItem {
        const string cToolDropDownBox = "ToolDropDownBox";
        string items;
        string value;
        int width;
        string onChange;

        public override string GetCssClass() {
            return cToolDropDownBox;
        }

        protected override string GetScriptTypeName() {
            return cToolDropDownBox;
        }

        protected override void InitScript() {
            base.InitScript();
            AddScriptEvent("change", onChange);
        }

        protected override void Render(HtmlTextWriter writer) {
            writer.WriteBeginSelect();
            // A width of zero or less adds no style attribute.
            if (width > 0) {
                writer.WriteStyleAttribute("width:" + width + "px");
            }
            if (!string.IsNullOrEmpty(items)) {
                // Empty entries are dropped, so "a,,b" gives two options. Each entry splits at its
                // first '=': "Red=r" gives text Red and value r, "a=b=c" gives text a and value
                // b=c, and "Green" uses Green for both.
                foreach (string item in items.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
                    int p = item.IndexOf('=');
                    string text = p < 0 ? item : item.Substring(0, p);
                    string v = p < 0 ? item : item.Substring(p + 1);
                    writer.WriteBeginOption();
                    writer.WriteValueAttribute(v);
                    // This is ordinal string equality. Every matching option gets selected, and a
                    // null Value matches none because each v is non-null.
                    if (v == value) {
                        writer.WriteAttribute("selected", "selected");
                    }
                    writer.WriteText(text);
                    writer.WriteEndTag();
                }
            }
            writer.WriteEndTag();
        }

        public string Items {
            get { return items; }
            set { items = value; }
        }

        /// <summary>选中项的值</summary>
        public string Value {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>宽度（像素）</summary>
        public int Width {
            get { return width; }
            set { width = value; }
        }

        public string OnChange {
            get { return onChange; }
            set { onChange = value; }
        }
    }
}
