/*
 * Draws a toolbar control and its child items as nested HTML tables. Each item adds itself to its
 * parent toolbar's collection when its tag runs, and the toolbar renders all items later. At
 * render time the toolbar splits its items by Align into a left part and a right-aligned part,
 * each drawn as a one-row table inside a single outer row. For each item the toolbar writes the
 * table cell and its state attributes, and the item writes its own content through RenderTag.
 * ToolItem holds the state shared by all items and registers their common client script
 * properties.
 */
using System;
using System.Collections.Generic;
namespace Galbenia.Web.Script.UI {
    [ChildType(new Type[] { typeof(ToolImage), typeof(ToolSeperator), typeof(ToolButton) }, TypeName = "ToolItem")]
    public class ToolBar: WebControlEx {

        #region 网页标签转成Script分析的字符串值

        // Used both as the client script type name and as the base CSS class of the toolbar.
        private const string cToolBar = "ToolBar";

        #endregion 

        // When true, the grip div is drawn, and only in the left part.
        bool showHandle = true;
        bool showBottomLine = true;
        string text;
        string bgImage;
        // Passed as the middle argument of WriteTableAttribute for each part's table, so it
        // affects both the left and the right part.
        int itemSpacing = 1;
        // The separator image and sizes apply to every separator the toolbar draws itself; a width
        // or height of zero or less leaves that dimension out of the separator style.
        string seperatorBgImage;
        int seperatorWidth;
        int seperatorHeight;

        // Filled by AddItem and by each item's DoTag; the order gives the render order within each
        // side and the index used in ToolItem.RealName.
        ToolItemCollection items = new ToolItemCollection();

        #region 重载WebControlEx

        protected override string GetScriptTypeName() {
            return cToolBar;
        }

        // For example, with ShowBottomLine false the class is "ToolBar ToolBarNoBottomLine".
        protected override string GetCssClass() {
            string cssClass = cToolBar;
            if (!showBottomLine) {
                cssClass += " ToolBarNoBottomLine";
            }
            return cssClass;
        }

        protected override void BeginRender(HtmlTextWriter writer) {
            base.BeginRender(writer);
 
            // This div stays open until the last of the four closing tags at the end of EndRender.
            writer.WriteBeginDiv();
        }

        // Returns a new collection that keeps the original order. An item whose Align is neither
        // Left nor Right ends up in neither part and is not drawn by the toolbar.
        ToolItemCollection GetItems(HAlign align) {
            ToolItemCollection items = new ToolItemCollection();
            foreach (ToolItem item in this.items) {
                if (item.Align == align) {
                    items.Add(item);
                }
            }
            return items;
        }

        protected override void EndRender(HtmlTextWriter writer) {
            // The background image is resolved to a web resource URL and placed in Style before
            // base.EndRender is called.
            if (!string.IsNullOrEmpty(bgImage)) {
                Style.BackgroundImageUrl = Page.GetWebResourceUrl(bgImage);
            }
            base.EndRender(writer);

            //渲染body标签
            InvokeBody(writer);

            // The outer table fills the full width, and it gets a height attribute only when
            // Height is positive.
            writer.WriteBeginTable();
            writer.WriteTableAttribute();
            writer.WriteWidthAttribute("100%");
            writer.WriteClassAttribute("CustomToolBarRows");
            if (Height > 0) {
                writer.WriteHeightAttribute(Height);
            }
            writer.WriteBeginTr();
            writer.WriteBeginTd();

            ToolItemCollection leftItems = GetItems(HAlign.Left);
            // The left part gets the handle when ShowHandle is set, and it gets a trailing
            // separator only if the right part has any items. The right part gets the Text label
            // instead. For example, two left items and no right items give a handle and two item
            // cells, with no separator.
            ToolItemCollection rightItems = GetItems(HAlign.Right);

            //Left Tools
            RenderItems(writer, leftItems, showHandle, false, rightItems.Count > 0);

            // Closes the outer left cell. The nested left table has already closed its own row and
            // table.
            writer.WriteEndTag(); //outer td
            //Right Tools
            writer.WriteBeginTd();
            // Right alignment pushes the right-hand items against the far edge of the toolbar.
            writer.WriteAlignAttribute("right");

            RenderItems(writer, rightItems, false, true, false);
            // The four closing tags close, in order, the right cell, the outer row, the outer
            // table and the div opened in BeginRender.
            writer.WriteEndTag();
            writer.WriteEndTag();
            writer.WriteEndTag();
            writer.WriteEndTag();
        }

        // Writes one nested table with a single row in which the handle, the text, each separator
        // and each item gets its own td. The order is handle, then text, then items, with a
        // separator placed before any item that starts a group. The method closes its own row and
        // table, so callers only manage the surrounding cell.
        void RenderItems(HtmlTextWriter writer, ToolItemCollection partItems, bool showTheHandle, bool renderText, bool renderLastSeperator) {
            writer.WriteBeginTable();
            if (Height > 0) writer.WriteHeightAttribute(Height);
            writer.WriteTableAttribute(0 , itemSpacing , 0);

            writer.WriteBeginTr();

            if (showTheHandle) {
                writer.WriteBeginTd();
                writer.WriteBeginDiv();
                writer.WriteClassAttribute(GetToolBarHandleCssClass());
                writer.WriteEndTag();
                writer.WriteEndTag();
            }

            // The text cell appears only in the part asked to render text, which is the right
            // part. Its id, ClientID plus "_text", lets client code reach it, and a non-breaking
            // space entity follows the text.
            if (renderText && !string.IsNullOrEmpty(text)) {
                writer.WriteBeginTd();
                writer.WriteAttribute("valign", "middle");
                if (Height > 0) {
                    // A line height equal to the toolbar height centres single-line text
                    // vertically; for example, Height 28 gives "line-height:28px;".
                    writer.WriteStyleAttribute(string.Format("line-height:{0}px;", this.Height));
                }
                writer.WriteIdAttribute(ClientID + "_text");
                writer.WriteText(text + "&nbsp;");
                writer.WriteEndTag();
            }

            for (int i = 0, length = partItems.Count; i < length; i++) {
                ToolItem item = partItems[i];
                // The group separator takes the item's visibility, so hiding the item also hides
                // the separator in front of it.
                if (item.BeginGroup) {
                    ToolSeperator.RenderSeperator(writer, item.Visible, GetToolSeperatorCssClass(), this.Page, seperatorBgImage, seperatorWidth, seperatorHeight);
                }
                writer.WriteBeginTd();
                // The td, not the item's inner markup, carries the item's client id and its
                // visible, enabled, class and title attributes.
                writer.WriteIdAttribute(item.ClientID);
                writer.WriteVisibleAttribute(item.Visible);
                writer.WriteEnabledAttribute(item.Enabled);
                writer.WriteClassAttribute(item.GetCssClass());
                writer.WriteTitleAttribute(item.Hint);

                //水平方向些许偏移，让图片始终出于中心位置
                writer.WriteAlignAttribute("center");
                writer.WriteAttribute("valign", "middle");
                if (Height > 0) {
                    writer.WriteStyleAttribute(string.Format("line-height:{0}px;", this.Height)); 
                }
                //渲染从 <Item/> 指定的项目.
                item.RenderTag(writer);
                writer.WriteEndTag();

                //渲染最后的一个分隔符号
                if (renderLastSeperator && i == length - 1) {
                    ToolSeperator.RenderSeperator(writer, true, GetToolSeperatorCssClass(), this.Page, seperatorBgImage, seperatorWidth, seperatorHeight);
                }
            }
            writer.WriteEndTag();
            writer.WriteEndTag();
        }

        // Virtual so that subclasses can change the handle class name.
        protected virtual string GetToolBarHandleCssClass() {
            return "ToolBarHandle";
        }

        // This class is used for both group separators and the trailing separator.
        protected virtual string GetToolSeperatorCssClass() {
            return "ToolSeperator";
        }
        #endregion

        /// <summary>
        /// 添加ToolItem
        /// </summary>
        public void AddItem(ToolItem item) {
            // Parent must be set first, because the item's ToolBar lookup and RealName both depend
            // on it.
            item.Parent = this;
            items.Add(item);
        }

        #region 属性
        public string Width {
            get {
                return Style.WidthWithUnit;
            }
            set {
                Style.WidthWithUnit = value;
            }
        }

        // Stored in Style. Zero or less means the toolbar and its cells get no height or
        // line-height.
        public int Height {
            get {
                return Style.Height;
            }
            set {
                Style.Height = value;
            }
        }

        public string SeperatorBgImage {
            get {
                return seperatorBgImage;
            }
            set {
                seperatorBgImage = value;
            }
        }

        public int SeperatorWidth {
            get {
                return seperatorWidth;
            }
            set {
                seperatorWidth = value;
            }
        }

        public int SeperatorHeight {
            get {
                return seperatorHeight;
            }
            set {
                seperatorHeight = value;
            }
        }

        public int ItemSpacing {
            get {
                return itemSpacing;
            }
            set {
                itemSpacing = value;
            }
        }
        public bool ShowHandle {
            get {
                return showHandle;
            }
            set {
                showHandle = value;
            }
        }

        public bool ShowBottomLine {
            get {
                return showBottomLine;
            }
            set {
                showBottomLine = value;
            }
        }

        public string Text {
            get {
                return text;
            }
            set {
                text = value;
            }
        }

        public string BgImage {
            get {
                return bgImage;
            }
            set {
                bgImage = value;
            }
        }

        // The live list is returned, so adding or removing items through it changes what is
        // rendered.
        public ToolItemCollection Items {
            get {
                return items;
            }
        }
        #endregion 

    }

    public sealed class ToolItemCollection : List<ToolItem> { }

    /// <summary>
    /// Base class for every toolbar child. It holds the shared state, such as enabled, hint, group
    /// start, click script, alignment and shortcut, and a per-item style collection that subclasses
    /// write when they render.
    /// </summary>
    public abstract class ToolItem : ScriptControl {
        bool enabled = true;
        string name;
        string hint;
        object param;
        bool beginGroup;
        string onClick;
        HAlign align = HAlign.Left;
        string _cssClass=string.Empty;
        string skinName;
        string dropDownMenu;
        Shortcut shortcut;

        protected CssStyleCollection style = new CssStyleCollection();

        /// <summary>
        /// The default returns CssClass. ToolButton and ToolSpeedButton override it and ignore
        /// CssClass.
        /// </summary>
        public virtual string GetCssClass() {
            return _cssClass;
        }

        #region 实现 PageTag 抽象方法
        /// <summary>
        /// 调用本按钮渲染
        /// </summary>
        public override void DoTag(HtmlTextWriter writer) {
            // Running the tag writes no markup; it only appends this item to the parent toolbar,
            // which draws it later inside its own table. If the parent is not a ToolBar, the
            // ToolBar getter throws ScriptTagException. An item added both here and through
            // AddItem appears twice.
            ToolBar.Items.Add(this);
        }
        #endregion

        #region 重载ScriptControl
        protected override void InitScript() {
            AddScriptProperty("param", param);
            AddScriptProperty("dropDownMenuId", dropDownMenu);
            // The click handler is registered as a script event, while param, the drop-down menu
            // id and the shortcut are registered as properties.
            AddScriptEvent("click", onClick);
            AddScriptProperty("shortcut", shortcut, Shortcut.None);
        }

        public override void RegisterInitScript(HtmlTextWriter writer) {
            // The item's ID is passed as both arguments of the registration.
            string id = ID;
            RegisterInitScript(id, id);
        }
        #endregion

        #region ll
        ToolBar ToolBar {
            get {
                // A null parent or a parent of any other type throws instead of returning null.
                if (parent == null || !(parent is ToolBar)) {
                    throw new ScriptTagException("该标签必须在 <ToolBar> 标签中使用");
                }
                return (ToolBar)parent;
            }
        }

        public string RealName {
            get {
                ToolBar toolBar = ToolBar;
                // For example, with toolbar ID "tb1" and no Name, the item at index 2 becomes
                // "tb1_item2", and with Name "save" it becomes "tb1_save". An item not in Items
                // gets index -1, and removing or inserting earlier items changes the generated
                // names.
                return toolBar.ID + "_"
                    + ((!string.IsNullOrEmpty(name)) ? name : "item" + toolBar.Items.IndexOf(this));
            }
        }

        protected override string GetID() {
            // The generated RealName is used only while InternalID is empty.
            return string.IsNullOrEmpty(InternalID) ? RealName : base.GetID();
        }

        protected void RenderImg(HtmlTextWriter writer, string imageSrc, string image, string skinImage, int width, int height){
            RenderImg(writer, imageSrc, image, skinImage, width, height, null);
        }

        /// <summary>
        /// Picks the image source in a fixed order: imageSrc converted through Context.ConvertUrl,
        /// then skinImage looked up in the skin named by SkinName, then image as a web resource.
        /// For example, if both imageSrc and image are set, imageSrc wins. It throws
        /// MissingAttributeException when all three are empty.
        /// </summary>
        protected void RenderImg(HtmlTextWriter writer, string imageSrc, string image, string skinImage, int width, int height, string cursor) {
            bool isSet = !string.IsNullOrEmpty(imageSrc);
            bool isSkinSet = !string.IsNullOrEmpty(skinImage);
            if (string.IsNullOrEmpty(image) && !isSet && !isSkinSet) {
                throw new MissingAttributeException("Icon 或 Image");
            }
            writer.WriteBeginImg();
            writer.WriteWidthAttribute(width);
            writer.WriteHeightAttribute(height);
            writer.WriteAlignAttribute("absmiddle");

            writer.WriteSrcAttribute(isSet
                ? Context.ConvertUrl(imageSrc)
                : isSkinSet ? Page.GetSkinResourceUrl(skinName, skinImage) : Page.GetWebResourceUrl(image));
            if(!string.IsNullOrEmpty(cursor)){
                // The cursor goes into the item's shared style field, so it stays set for later
                // renders of the same item.
                this.style.Cursor = cursor;
            }
            writer.WriteStyleAttribute(style.Value);
            writer.WriteEndTag();
        }
        #endregion 

        #region 功能相关属性

        /// <summary>
        /// Write-only; its value is read only by the skin image lookup in RenderImg.
        /// </summary>
        internal string SkinName {
            set { skinName = value;}
        }

        public string Name {
            get {
                return name;
            }
            set {
                name = value;
            }
        }

        public bool Enabled {
            get {
                return enabled;
            }
            set {
                enabled = value;
            }
        }

        public string Hint {
            get {
                return hint;
            }
            set {
                hint = value;
            }
        }

        public bool BeginGroup {
            get {
                return beginGroup;
            }
            set {
                beginGroup = value;
            }
        }

        public string OnClick {
            get {
                return onClick;
            }
            set {
                onClick = value;
            }
        }

        public object Param {
            get {
                return param;
            }
            set {
                param = value;
            }
        }

        public HAlign Align {
            get {
                return align;
            }
            set {
                align = value;
            } 
        }

        public string DropDownMenu {
            get {
                return dropDownMenu;
            } 
            set {
                dropDownMenu = value;
            }
        }

        public Shortcut Shortcut {
            get {
                return shortcut;
            }
            set {
                shortcut = value;
            }
        }
        #endregion

        #region 样式相关属性
        /// <summary>
        /// Stored as the style's additional value, so it comes out in style.Value wherever a
        /// subclass writes that value.
        /// </summary>
        public string CssStyle {
            get {
                return style.AdditionalValue;
            }
            set {
                style.AdditionalValue = value;
            }
        }

        public string CssClass {
            get {
                return _cssClass;
            }
            set {
                _cssClass = value;
            }
        }
        #endregion
    }

    #region 子控件
    /// <summary>
    /// 图标按钮
    /// </summary>
    public class ToolButton : ToolItem {
        const string cToolButton = "ToolButton";
        string iconSrc;
        string icon;
        string skinIcon;
        bool pushed;

        /// <summary>
        /// For example, Name "save" gives "ToolButton save", so CSS can target a single button.
        /// </summary>
        public override string GetCssClass() {
            if (!string.IsNullOrEmpty(Name)) {
                return cToolButton + " " + Name;
            }
            return cToolButton;
        }

        protected override string GetScriptTypeName(){
            return cToolButton;
        }

        protected override void Render(HtmlTextWriter writer) {
            // Icons are always drawn at 16 by 16 pixels.
            RenderImg(writer, iconSrc, icon, skinIcon, 16, 16);
        }

        public string SkinIcon {
            get {
                return skinIcon;
            }
            set {
                skinIcon = value;
            }
        }

        public string IconSrc {
            get {
                return iconSrc;
            }
            set {
                iconSrc = value;
            }
        }

        public string Icon {
            get {
                return icon;
            }
            set {
                icon = value;
            }
        }

        public bool Pushed {
            get {
                return pushed;
            }
            set {
                pushed = value;
            }
        }
    }

    /// <summary>
    /// 速按钮
    /// </summary>
    public class ToolSpeedButton : ToolItem {
        const string cToolSpeedButton = "ToolSpeedButton";
        string icon;
        string text;

        public override string GetCssClass() {
            return cToolSpeedButton;
        }

        protected override string GetScriptTypeName(){
            return cToolSpeedButton;
        }

        protected override void Render(HtmlTextWriter writer) {
            // With an icon, the icon and the text share a one-row table and the text cell does not
            // wrap. Without an icon, the text goes straight into the div.
            writer.WriteBeginDiv();
            writer.WriteClassAttribute("ToolSpeedButtonContent");
            
            bool hasIcon = !string.IsNullOrEmpty(icon);
            if (hasIcon) {
                writer.WriteBeginTable();
                writer.WriteTableAttribute();
                writer.WriteBeginTr();
                writer.WriteBeginTd();
                RenderImg(writer, null, icon, null, 16, 16);
                writer.WriteEndTag();
                writer.WriteBeginTd();
                writer.WriteAttribute("nowrap", true);
            }
            writer.WriteText(text);
            if (hasIcon) {
                // These three closing tags close the text cell, the row and the table opened only
                // in the icon branch.
                writer.WriteEndTag();
                writer.WriteEndTag();
                writer.WriteEndTag();
            }
            
            writer.WriteEndTag();
        }


        public override void RegisterInitScript(HtmlTextWriter writer) {
            // The item's own script is registered before the tag body runs, so nested tags such as
            // its menu are processed afterwards.
            base.RegisterInitScript(writer);
            //处理本标记中的菜单
            InvokeBody(writer);
        }

        public string Icon {
            get {
                return icon;
            }
            set {
                icon = value;
            }
        }

        public string Text {
            get {
                return text;
            }
            set {
                text = value;
            }
        }

    }

    /// <summary>
    /// 分隔符
    /// </summary>
    public class ToolSeperator : ToolItem {

        protected override void Render(HtmlTextWriter writer) {
            // Passes no page and no image, so RenderSeperator never uses the page argument here.
            ToolSeperator.RenderSeperator(writer, Visible, "ToolSeperator", null, null, 0, 0);
        }

        /// <summary>
        /// Writes a td holding a classed div. The div's size is written only for positive values,
        /// and page is used only when bgImage is non-empty, so any caller that passes an image must
        /// also pass a page.
        /// </summary>
        internal static void RenderSeperator(HtmlTextWriter writer, bool visible, string className, PageTag page, string bgImage, int width, int height) {
            writer.WriteBeginTd();
            writer.WriteVisibleAttribute(visible);
            writer.WriteBeginDiv();
            writer.WriteClassAttribute(className);

            CssStyleCollection style = new CssStyleCollection();
            if (!string.IsNullOrEmpty(bgImage)) {
                style.BackgroundImageUrl = page.GetWebResourceUrl(bgImage);
            }
            if (width > 0) {
                style.Width = width;
            }
            if (height > 0) {
                style.Height = height;
            }
            writer.WriteStyleAttribute(style.Value);
            writer.WriteEndTag();
            writer.WriteEndTag();
        }
    }

    /// <summary>
    /// 占坑
    /// </summary>
    public class ToolSpacer : ToolItem {
        /// <summary>
        /// The default width is 6. Render copies it into the style on every render.
        /// </summary>
        int width = 6;

        protected override void Render(HtmlTextWriter writer) {
           writer.WriteBeginDiv();
           style.Width = width;
           writer.WriteStyleAttribute(style.Value);
           writer.WriteEndTag();
        }
       
        public int Width {
            get {
                return width;
            }
            set {
                width = value;
            }
        }
    }

    public class ToolText: ToolItem {
        string text;
        int fontSize;
        string fontColor;
        bool boldFont;

        protected override string GetScriptTypeName(){
            // Reports the generic ToolItem script type, so it has no client type of its own.
            return "ToolItem";
        }

        protected override void Render(HtmlTextWriter writer) {
            InitStyle();
            writer.WriteBeginDiv();
            writer.WriteStyleAttribute(style.Value);
            writer.WriteText(text);
            writer.WriteEndTag();
        }

        /// <summary>
        /// Only values that differ from the defaults are copied into the style. The cursor becomes
        /// a pointer when a click handler exists, marking the text as clickable.
        /// </summary>
        protected void InitStyle() {
            if (FontSize != 0) {
                style.FontSize = FontSize;
            }
            if (!string.IsNullOrEmpty(FontColor)) {
                style.Color = FontColor;
            }
            if (BoldFont) {
                style.BoldFont = BoldFont;
            }
            if(!string.IsNullOrEmpty(OnClick)){
                style.Cursor = "pointer";
            }
        }

        public string Text {
            get {
                return text;
            }
            set {
                text = value;
            }
        }

        public int FontSize {
            get {
                return fontSize;
            }
            set {
                fontSize = value;
            }
        }

        public string FontColor {
            get {
                return fontColor;
            }
            set {
                fontColor = value;
            }
        }

        public bool BoldFont {
            get { return boldFont; }
            set { boldFont = value; }
        }
    }

    public class ToolLink : ToolText {
        string href;
        string _target = "_blank";
        protected override void Render(HtmlTextWriter writer) {
            InitStyle();
            writer.WriteBeginA();
            writer.WriteStyleAttribute(style.Value);
            // Without Href the link goes nowhere. When there is also no OnClick, the link returns
            // false so that clicking does nothing.
            if(string.IsNullOrEmpty(href)){
                writer.WriteAttribute("href" , "javascript:void(0);" );
                if (string.IsNullOrEmpty(OnClick)) writer.WriteAttribute("onclick", "return false;" );
            }else{
                // The target attribute is written only when Href is set, and it defaults to
                // "_blank".
                writer.WriteAttribute("target", Target);
                writer.WriteAttribute("href" , href);
            }
           
            writer.WriteText(Text);
            writer.WriteEndTag();
        }

        public string Href {
            get {
                return href;
            }
            set {
                href = value;
            }
        }

        public string Target {
            get {
                return _target;
            }
            set {
                _target = value;
            }
        }
    }

    public class ToolTextButton : ToolItem {
        string text;
        string bgImage;
        string hoverBgImage;
        
        /// <summary>
        /// The default button size is 70 by 24 pixels.
        /// </summary>
        int width = 70;
        int height = 24;
        string showPage;

        protected override string GetScriptTypeName() {
            return "ToolTextButton";
        }

        /// <summary>
        /// Adds this button's text, page and both images to the shared script properties.
        /// HoverBgImage reaches the client only here, because the markup uses BgImage alone.
        /// </summary>
        protected override void InitScript(){
            base.InitScript();
            AddScriptProperty("text", text);
            AddScriptProperty("showPage", showPage);
            AddScriptProperty("bgImage", bgImage);
            AddScriptProperty("hoverBgImage", hoverBgImage);
        }

        protected override void Render(HtmlTextWriter writer) {
            writer.WriteBeginTable();
            writer.WriteTableAttribute();
            style.Width = width;
            style.Height = height;
            style.Cursor = "default";

            // Text is required, and rendering throws MissingAttributeException when it is empty.
            if (string.IsNullOrEmpty(text)) {
                throw new MissingAttributeException("Text");
            }
            if (!string.IsNullOrEmpty(bgImage)) {
                style.BackgroundImageUrl = Page.GetWebResourceUrl(bgImage);
            }
            writer.WriteStyleAttribute(style.Value);
            writer.WriteBeginTr();
            writer.WriteBeginTd();
            writer.WriteAlignAttribute(HAlign.Center);
            // The text is centred with a 2px top padding inside the sized table.
            writer.WriteStyleAttribute("padding-top:2px");

            writer.WriteText(text);

            writer.WriteEndTag();
            writer.WriteEndTag();
            writer.WriteEndTag();
        }


        public string Text {
            get { return text; }
            set { text = value; }
        }

        public string BgImage {
            get {
                return bgImage;
            }
            set {
                bgImage = value;
            }
        }

        public string HoverBgImage {
            get {
                return hoverBgImage;
            }
            set {
                hoverBgImage = value;
            }
        }

        public int Width {
            get { return width; }
            set { width = value; }
        }

        public int Height {
            get { return height; }
            set { height = value; }
        }

        public string ShowPage {
            get { return showPage; }
            set { showPage = value; }
        }
    }
    #endregion
}
