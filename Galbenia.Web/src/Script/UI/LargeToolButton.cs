/*
 * A tool item that renders an image, a line break and then its text, with its own CSS class but
 * the client type of an ordinary tool button.
 */
namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 大图标按钮：32×32 的图标，文字在图标下方。
    /// </summary>
    public class LargeToolButton : ToolItem {
        const string cLargeToolButton = "LargeToolButton";
        string iconSrc;
        string icon;
        string skinIcon;
        string text;

        public override string GetCssClass() {
            // Name, when set, is added as a second class, so Name "save" gives "LargeToolButton
            // save".
            return string.IsNullOrEmpty(Name) ? cLargeToolButton : cLargeToolButton + " " + Name;
        }

        protected override string GetScriptTypeName() {
            // The client treats it like any tool button.
            return "ToolButton";
        }

        protected override void Render(HtmlTextWriter writer) {
            // The three icon properties are passed as they are, with a fixed size of 32 by 32;
            // RenderImg decides which of them is used.
            RenderImg(writer, iconSrc, icon, skinIcon, 32, 32);
            writer.WriteBr();
            writer.WriteText(text);
        }

        public string IconSrc {
            get { return iconSrc; }
            set { iconSrc = value; }
        }

        public string Icon {
            get { return icon; }
            set { icon = value; }
        }

        public string SkinIcon {
            get { return skinIcon; }
            set { skinIcon = value; }
        }

        public string Text {
            get { return text; }
            set { text = value; }
        }
    }
}
