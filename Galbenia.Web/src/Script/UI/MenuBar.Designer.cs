using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using Galbenia.Web.Common;

namespace Galbenia.Web.Script.UI {
    
    /// <summary>
    /// 菜单条
    /// </summary>
    [ChildType(new Type[]{typeof(CustomMenuItem), typeof(ControlItem)}, TypeName = "MenuItem")]
    public class MenuBar : CustomMenu {
        private const string cMenuBar = "MenuBar";
        internal const string cMnuRoot = "mnuRoot";
        private string text;
        private string logo;
        private bool lazyLoad = true;
        private string bgImage;
        private LayoutDirection groupDirection = LayoutDirection.Vert;
        private string rootTextColor;
        private ControlItem controlItem;

        protected override string GetCssClass() {
            return cMenuBar;
        }

        protected override string GetScriptTypeName() {
            return cMenuBar;
        }

        protected override void BeginRender(HtmlTextWriter writer) {
            base.BeginRender(writer);

            writer.WriteBeginTable();
            writer.WriteTableAttribute();
        }
        
        protected override void EndRender(HtmlTextWriter writer) {
            if (!String.IsNullOrEmpty(bgImage)) {
                Style.BackgroundImageUrl = Page.GetWebResourceUrl(bgImage);
            }

            base.EndRender(writer);

            // query which items have to be rendered
            InvokeBody(writer);
            ScanMenuItems(null, items);

            // begin
            writer.WriteBeginTr();                                              
            writer.WriteBeginTd();

            // logo
            if (String.IsNullOrEmpty(logo)) {
                writer.WriteClassAttribute("MenuBarHandle");
                writer.WriteBeginInlineTag("div");
                writer.WriteEndInlineTag(false);
            } else {
                writer.WriteInlineImage(Page.GetWebResourceUrl(logo), null);
            }
            writer.WriteEndInlineTag();

            // roots
            foreach (MenuItem menuItem in items) {
                RenderMenuRoot(writer, menuItem);
            }

            // status
            writer.WriteBeginTd();
            writer.WriteWidthAttribute("100%");
            // write text or control
            bool hasText = !String.IsNullOrEmpty(text);
            bool hasControl = controlItem != null;
            if (hasText && hasControl) {
                throw new ScriptException("Text 和 ControlItem 不能同时使用");
            }

            if (hasText) {
                writer.WriteAlignAttribute("right");
                writer.WriteText(text + "&nbsp;");
            }

            if (hasControl) {
                writer.WriteBeginDiv();
                writer.WriteStyleAttribute("float:right");
                controlItem.InvokeBody(writer);
                writer.WriteEndTag();
            }

            // end
            writer.WriteEndInlineTag();
            writer.WriteEndTag();
            writer.WriteEndTag();

            // menus
            if (!lazyLoad) {
                foreach (MenuItemCollection collection in menuList) {
                    RenderMenu(writer, collection);
                }
            }
        }
        
        protected override void InitScript() {
            base.InitScript();
            AddScriptProperty("groupDirection", groupDirection, LayoutDirection.Vert);
            if (lazyLoad) {
                IList menuInfos = new ArrayList();

                foreach (MenuItemCollection menu in menuList) {
                    MenuScript menuScript = GetMenuScript(menu, false, null);
                    IHashObject menuInfo = menuScript.GetCreateParams();
                    menuInfo["id"] = menuScript.ID;
                    menuInfo["items"] = GetMenuItems(menu);
                    menuInfos.Add(menuInfo);
                }
                AddScriptProperty("menus", menuInfos);
            }
        }

        /// <summary>
        /// 是否延迟加载子菜单
        /// </summary>
        public bool LazyLoad {
            get { return lazyLoad; }
            set { lazyLoad = value; }
        }
        
        private object GetMenuItems(MenuItemCollection items) {
            IList itemInfos = new ArrayList();
            foreach (MenuItem item in items) {
                MenuItemScript itemScript = GetMenuItemScript(item);
                IHashObject itemInfo = itemScript.GetCreateParams();
                itemInfo["id"] = itemScript.ID;
                IHashObject renderProps = new HashObject();
                AddRenderProp(renderProps, "beginGroup", item.BeginGroup, false);
                AddRenderProp(renderProps, "hidden", !item.Visible, false);
                AddRenderProp(renderProps, "disabled", !item.Enabled, false);
                AddRenderProp(renderProps, "icon", item.Icon);
                if (item.Shortcut != Shortcut.None) {
                    renderProps["shortcut"] = InternalUtils.ShortcutToString(item.Shortcut);
                }
                itemInfo["renderProps"] = renderProps;
                itemInfos.Add(itemInfo);
            }
            return itemInfos;
        }

        private static void AddRenderProp(IHashObject props, string name, bool value, bool defaultValue) {
            if (value != defaultValue) {
                props[name] = value;
            }
        }

        private static void AddRenderProp(IHashObject props, string name, string value) {
            if (!String.IsNullOrEmpty(value)) {
                props[name] = value;
            }
        }
        
        public override void RegisterInitScript(HtmlTextWriter writer) {
            base.RegisterInitScript(writer);
            foreach (MenuItem menuItem in items) {
                MenuRootScript rootScript = CreateControl<MenuRootScript>();
                rootScript.CopyPropsFrom(menuItem);
                if (menuItem.HasChildren) {
                    rootScript.Menu = menuItem.Items.ID;
                }
                rootScript.RegisterInitScript(writer);
            }
            if (!lazyLoad) {
                RegisterMenuListScript(writer);
            }
        }

        private void RenderMenuRoot(HtmlTextWriter writer, MenuItem menuItem) {
            writer.WriteBeginTd();
            writer.WriteClassAttribute("MenuRoot");
            string rootId = MenuItem.GetRootID(menuItem);
            menuItem.ID = rootId;
            writer.WriteIdAttribute(GetClientID(rootId));
            writer.WriteVisibleAttribute(menuItem.Visible);
            writer.WriteAttribute("nowrap", true);
            writer.WriteTitleAttribute(menuItem.Hint);
            // caption
            writer.WriteBeginInlineTag("div");
            writer.WriteClassAttribute("MenuRootCaption");
            if (!String.IsNullOrEmpty(rootTextColor)) {
                writer.WriteStyleAttribute("color:" + rootTextColor);
            }
            if (!String.IsNullOrEmpty(menuItem.Icon)) {
                writer.WriteBeginImg();
                writer.WriteSrcAttribute(Page.GetWebResourceUrl(menuItem.Icon));
                writer.WriteAttribute("align", "absbottom");
                writer.WriteAttribute("style", "width:16px;height:16px;margin-right:3px;");
                writer.WriteEndTag();
            }
            writer.WriteText(menuItem.Text);
            writer.WriteEndInlineTag(false);
            writer.WriteEndInlineTag();
        }

        /// <summary>
        /// 右侧的文本
        /// </summary>
        public string Text {
            get { return text; }
            set { text = value; }
        }
        
        /// <summary>
        /// 子菜单打开之后是横向排列还是纵向排列
        /// </summary>
        public LayoutDirection GroupDirection {
            get { return groupDirection; }
            set { groupDirection = value; }
        }

        /// <summary>
        /// 高度
        /// </summary>
        public int Height {
            get { return Style.Height; }
            set { Style.Height = value; }
        }

        /// <summary>
        /// logo
        /// </summary>
        public string Logo {
            get { return logo; }
            set { logo = value; }
        }

        /// <summary>
        /// 背景图片
        /// </summary>
        public string BgImage {
            get { return bgImage; }
            set { bgImage = value; }
        }
        
        /// <summary>
        /// 根节点的文字颜色
        /// </summary>
        public string RootTextColor {
            get { return rootTextColor; }
            set { rootTextColor = value; }
        }

        internal ControlItem ControlItem {
            get { return controlItem; }
            set {
                if (controlItem != null) {
                    throw new ScriptException("目前只支持一个 ControlItem 标签");
                }
                controlItem = value; 
            }
        }
    }
    
    /// <summary>
    /// 在菜单条右侧放置控件
    /// </summary>
    [ChildType(new Type[]{}, TypeName = "Control")]
    public class ControlItem : Tag {
        public override void DoTag(HtmlTextWriter writer) {
            if (parent == null || !(parent is MenuBar)) {
                throw new ScriptTagException("ControlItem 必须放在 MenuBar 标签中");
            }
            ((MenuBar) parent).ControlItem = this;
        }
    }
    
    /// <summary>
    /// 弹出菜单
    /// </summary>
    [ChildType(new Type[]{}, TypeName = "MenuItem")]
    public class PopupMenu : CustomMenu {
        private string onPopup;
        public PopupMenu() {
            supportsLayout = false;
        }
        
        public override void DoTag(HtmlTextWriter writer) {
            if (String.IsNullOrEmpty(ID)) {
                throw new MissingAttributeException("ID");
            }

            InvokeBody(writer);

            // Parsing and rendering must be done locally (especially the menuitems must be in sync,
            // because by rendering the sub menus indices are assigned to the menu items).
            items.ID = ID;
            ScanMenuItems(null, items);
            
            RenderMenu(writer, items);

            // render all child menus
            foreach (MenuItemCollection menu in menuList) {
                RenderMenu(writer, menu);
            }

            Page.RegisterGalbeniaScriptResourceInclude(ControlsExJs);
            RegisterMenuScript(writer, items, true, onPopup);
            RegisterMenuItemScript(writer, items);
            RegisterMenuListScript(writer);
        }

        /// <summary>
        /// 菜单打开后的回调
        /// </summary>
        public string OnPopup {
            get { return onPopup; }
            set { onPopup = value; }
        }
    }
}
