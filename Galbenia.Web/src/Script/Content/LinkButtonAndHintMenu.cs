/*
 * Server-side tags that render HTML and pass their settings to client script objects. Each control
 * names its client type in GetScriptTypeName and passes properties and event handlers in
 * InitScript. BeginRender and EndRender emit the markup, and InvokeBody writes nested tags between
 * the opening and closing tags. LinkButton renders an anchor with an optional icon and text, and
 * passes a HintMenu value to its client object. HintMenu renders a hidden, absolutely positioned
 * div holding a table. Each HintMenuItem must sit directly inside a HintMenu and renders one row,
 * styled with its parent's NormalItemCssClass.
 */
using System;
using System.Web;
using System.Web.UI;
using Galbenia.Web.Common;
using Galbenia.Web.Html;
using Galbenia.Common;

namespace Galbenia.Web.Script.Content
{
    /// <summary>
    /// 点击文字连接
    /// </summary>
    [ChildType(typeof(DataHidden), TypeName = "LinkButtonControl")]
    public class LinkButton : ContentControl
    {
        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        private string onClick;
        public string OnClick
        {
            get { return onClick; }
            set { onClick = value; }
        }

        /// <summary>
        /// Only read in EndRender; unlike Icon, it is not passed to the client script.
        /// </summary>
        private string iconSrc;
        /// <summary>
        /// Resolved through Page.GetWebResourceUrl, and passed to the client script as "icon".
        /// </summary>
        public string Icon { get; set; }

        public string IconSrc
        {
            get { return iconSrc; }
            set { iconSrc = value; }
        }

        // 图标宽度
        private int iconWidth = 16;
        /// <summary>
        /// Used for the icon's width and height whichever of Icon or IconSrc supplies the image.
        /// </summary>
        public int IconWidth
        {
            get { return iconWidth; }
            set { iconWidth = value; }
        }

        // 图标高度
        private int iconHeight = 16;
        public int IconHeight
        {
            get { return iconHeight; }
            set { iconHeight = value; }
        }

        private string hintMenu;
        /// <summary>
        /// 弹出菜单对象
        /// </summary>
        public string HintMenu { get { return this.hintMenu; } set { this.hintMenu = value; } }

        protected override string GetScriptTypeName()
        {
            return "LinkButton";
        }

        protected override void InitScript()
        {
            base.InitScript();

            // The click handler and hintMenu value become the client object's event and
            // properties; null values are passed as they are.
            AddScriptEvent("click", onClick);
            AddScriptProperty("hintMenu", hintMenu);
            AddScriptProperty("icon", Icon);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            // Opens the anchor and writes its class here; the remaining attributes and content are
            // written in EndRender.
            writer.WriteBeginA();
            writer.WriteClassAttribute(CssClass);
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);
            // Written before any child content so it belongs to the anchor; "javascript:;" makes
            // the link do nothing when clicked, which leaves click handling to the script event.
            writer.WriteHrefAttribute("javascript:;");
            // An icon is drawn when either Icon or IconSrc is non-empty.
            bool haveIcon = !string.IsNullOrEmpty(Icon) || !string.IsNullOrEmpty(iconSrc);

            if (haveIcon)
            {
                // IconSrc takes precedence. Example: Icon="a.gif" with IconSrc empty gives
                // Page.GetWebResourceUrl("a.gif"); if IconSrc="~/img/b.gif" is also set,
                // context.ConvertUrl("~/img/b.gif") is used and Icon is ignored.
                string iconUrl = string.IsNullOrEmpty(iconSrc) ? Page.GetWebResourceUrl(Icon) :context.ConvertUrl(iconSrc);
                Img img = new Img(iconUrl, iconWidth, iconHeight);
                img["align"] = "absbottom";
                img.Style = "margin: 1px 3px 1px 1px";
                img.Render(writer);
            }

            // The text follows the icon, and nested tags follow the text, all inside the anchor,
            // which the final WriteEndTag closes.
            writer.WriteText(this.Text);

            InvokeBody(writer);
            writer.WriteEndTag();
        }


    }


    /// <summary>
    /// 弹出菜单
    /// </summary>
    [ChildType(typeof(HintMenuItem), TypeName = "HintMenuControl")]
    public class HintMenu : ContentControl
    {
        /// <summary>
        /// Passed to the client script and also read by each HintMenuItem as the class of its cell.
        /// </summary>
        private string normalItemCssClass = "NormalHintMenuItem";
        public string NormalItemCssClass
        {
            get { return normalItemCssClass; }
            set { normalItemCssClass = value; }
        }

        /// <summary>
        /// Only passed to the client script; the server-rendered rows never use it.
        /// </summary>
        private string activeItemCssClass = "ActiveHintMenuItem";
        public string ActiveItemCssClass
        {
            get { return activeItemCssClass; }
            set { activeItemCssClass = value; }
        }

        /// <summary>
        /// Stored directly in Style, so it is emitted with the rest of the menu's style.
        /// </summary>
        public string Width
        {
            get
            {
                return Style.WidthWithUnit;
            }
            set
            {
                Style.WidthWithUnit = value;
            }
        }

        string onPopup;
        public string OnPopup
        {
            get { return onPopup; }
            set { onPopup = value; }
        }

        protected override string GetCssClass()
        {
            // Falls back to "HintMenu" when CssClass is null or empty.
            return String.IsNullOrEmpty(CssClass) ? "HintMenu" : CssClass;
        }

        protected override string GetScriptTypeName()
        {
            return "HintMenu";
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptEvent("popup", onPopup);
            AddScriptProperty("normalItemCssClass", normalItemCssClass);
            AddScriptProperty("activeItemCssClass", activeItemCssClass);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);
            writer.WriteBeginDiv();
        }

        protected override void EndRender(HtmlTextWriter writer)
        {
            // These style values are forced before base.EndRender on every render, replacing any
            // configured Hidden, Position, Left or Top, so the menu always starts hidden at 0,0.
            Style.Hidden = true;
            Style.Position = "absolute";
            Style.Left = 0;
            Style.Top = 0;

            base.EndRender(writer);

            // The table spans the full width of the menu, and each HintMenuItem written by
            // InvokeBody adds one row to it.
            writer.WriteBeginTable();
            writer.WriteTableAttribute(0, 0, 2);
            writer.WriteWidthAttribute("100%");

            InvokeBody(writer);

            // The first end tag closes the table and the second closes the div opened in
            // BeginRender.
            writer.WriteEndTag();

            writer.WriteEndTag();
        }
    }

    /// <summary>
    /// HintMenu 中的子菜单项
    /// </summary>
    public class HintMenuItem : ContentControl
    {
        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        string onClick;
        public string OnClick
        {
            get { return onClick; }
            set { onClick = value; }
        }

        public override void DoTag(HtmlTextWriter writer)
        {
            // This check ensures that the cast to HintMenu in EndRender succeeds; an item whose
            // direct parent is any other tag fails here before rendering.
            if (parent == null || !(parent is HintMenu))
            {
                throw new ScriptTagException("请把 <HintMenuItem> 标签放到 <HintMenu> 标签内");
            }
            base.DoTag(writer);
        }

        protected override string GetScriptTypeName()
        {
            return "HintMenuItem";
        }

        protected override void InitScript()
        {
            base.InitScript();
            AddScriptEvent("click", onClick);
        }

        protected override void BeginRender(HtmlTextWriter writer)
        {
            base.BeginRender(writer);

            // The row is opened here, and EndRender writes its single cell and closes it.
            writer.WriteBeginTr();
        }


        protected override void EndRender(HtmlTextWriter writer)
        {
            base.EndRender(writer);

            writer.WriteBeginTd();
            // The cell takes the parent's NormalItemCssClass and is marked nowrap so the item text
            // stays on one line.
            writer.WriteClassAttribute(((HintMenu)parent).NormalItemCssClass);
            writer.WriteAttribute("nowrap", true);

            writer.WriteText(text);

            // Closes the cell, then the row.
            writer.WriteEndTag();
            writer.WriteEndTag();
        }
    }
}
