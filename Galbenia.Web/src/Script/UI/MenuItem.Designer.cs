using System;
using System.Web;
using System.Web.UI;
using Galbenia.Web.Common;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 可以放在菜单中，但本身不显示的标签集合（目前只有 MenuItem 和 DynamicMenu）
    /// </summary>
    public class CustomMenuItem : Control {
        protected override void BeginRender(HtmlTextWriter writer) {
        }

        protected override void Render(HtmlTextWriter writer) {
        }

        protected override void EndRender(HtmlTextWriter writer) {
        }

        public override void RegisterInitScript(HtmlTextWriter writer) {
        }
    }

    /// <summary>
    /// 菜单中的菜单项
    /// </summary>
    [ChildType(new Type[]{}, TypeName = "MenuItem")]
    public class MenuItem : CustomMenuItem, ITagWithMenuItems {
        private string text;
        private object param;
        private string icon;
        private string showPage;
        private string navigateUrl;
        private bool beginGroup;
        private string onClick;
        private int index = -1;
        private MenuItem parentMenuItem;
        private Shortcut shortcut;
        private MenuItemCollection items = new MenuItemCollection();
        private bool enabled = true;
        private string hint;

        ITagWithMenuItems GetParentTag() {
            ITagWithMenuItems tag = (ITagWithMenuItems)FindAncestorWithType(typeof(ITagWithMenuItems));
            if (tag == null) {
                throw new ScriptTagException("This tag must be enclosed inside a ITagWithMenuItems tag");
            }
            return tag;
        }

        public override void DoTag(HtmlTextWriter writer) {
            if (text == null) {
                throw new MissingAttributeException("Text");
            }

            // notify the parent that the dynamic attributes can be set now
            ITagWithMenuItems tag = GetParentTag();
            tag.Items.Add(this);

            // query for the specialized child tags
            InvokeBody(writer);
        }

        /// <summary>
        /// 提示
        /// </summary>
        public string Hint {
            get { return hint; }
            set { hint = value; }
        }

        /// <summary>
        /// 显示的文本
        /// </summary>
        public string Text {
            get { return text; }
            set { text = value; }
        }
        
        /// <summary>
        /// 右侧的图标
        /// </summary>
        public string Icon {
            get { return icon; }
            set { icon = value; }
        }

        /// <summary>
        /// 菜单点击之后打开的对话框
        /// </summary>
        public string ShowPage {
            get { return showPage; }
            set { showPage = value; }
        }

        /// <summary>
        /// 菜单点击之后打开的网页
        /// </summary>
        public string NavigateUrl {
            get { return navigateUrl; }
            set { navigateUrl = value; }
        }

        /// <summary>
        /// 在该菜单项上面显示一条分割线
        /// </summary>
        public bool BeginGroup {
            get { return beginGroup; }
            set { beginGroup = value; }
        }

        protected override string GetID() {
            string result = base.GetID();
            if (String.IsNullOrEmpty(result)) {
                MenuItem parentMenuItem = this.parentMenuItem;
                if (parentMenuItem == null) {
                    parentMenuItem = (MenuItem)FindAncestorWithType(typeof(MenuItem));
                }
                if (parentMenuItem == null) {
                    result = GetRootID(this);
                } else {
                    result = parentMenuItem.ID + "_" + Index;
                }
            }
            return result;
        }

        internal static string GetRootID(MenuItem menuItem) {
            string rootId = menuItem.InternalID;
            if (String.IsNullOrEmpty(rootId)) {
                if (menuItem.Parent is PopupMenu) {
                    rootId = ((PopupMenu)menuItem.Parent).ID;
                } else if (menuItem.Parent is MenuBar) {
                    rootId = ((MenuBar)menuItem.Parent).ID;
                } else {
                    rootId = MenuBar.cMnuRoot;
                }
                rootId = rootId + menuItem.Index;
            }
            return rootId;
        }

        /// <summary>
        /// 菜单点击后传递的参数
        /// </summary>
        public object Param {
            get { return param; }
            set { param = value; }
        }

        /// <summary>
        /// 对应的快捷键，如 Alt+C
        /// </summary>
        public Shortcut Shortcut {
            get { return shortcut; }
            set { shortcut = value; }
        }
        
        /// <summary>
        /// 是否允许点击
        /// </summary>
        public bool Enabled {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// 点击该菜单项之后的回调
        /// </summary>
        public string OnClick {
            get { return onClick; }
            set { onClick = value; }
        }
        
        internal int Index {
            get {
                if (index < 0) {
                    MenuItemCollection items;
                    if (parentMenuItem != null) {
                        items = parentMenuItem.Items;
                    } else {
                        items = GetParentTag().Items;
                    }
                    return items.IndexOf(this);
                } else {
                    return index;
                }
            }
            set { index = value; }
        }

        internal MenuItem ParentMenuItem {
            get { return parentMenuItem; }
            set { parentMenuItem = value; }
        }
        
        /// <summary>
        /// 子菜单项集合
        /// </summary>
        public MenuItemCollection Items {
            get { return items; }
        }
        
        /// <summary>
        /// 是否有子菜单
        /// </summary>
        public bool HasChildren {
            get { return Items.Count > 0; }
        }
    }
    
    /// <summary>
    /// 动态菜单
    /// </summary>
    public class DynamicMenu : CustomMenuItem {
        private MenuNode dataSource;

        /// <summary>
        /// 菜单数据源
        /// </summary>
        public MenuNode DataSource {
            get { return dataSource; }
            set { dataSource = value; }
        }

        public override void DoTag(HtmlTextWriter writer) {
            if (dataSource == null) {
                throw new MissingAttributeException("DataSource");
            }
            if (parent == null || !(parent is ITagWithMenuItems)) {
                throw new ScriptTagException("请把 DynamicMenu 标签放到 MenuBar 或 MenuItem 标签内");
            }

            ITagWithMenuItems p = (ITagWithMenuItems)parent;
            AddNode(dataSource, p, false);
        }

        private void AddNode(MenuNode node, ITagWithMenuItems parent, bool addItem) {
            ITagWithMenuItems p = parent;
            if (addItem) {
                MenuItem item = CreateControl<MenuItem>();
                item.Text = node.Text;
                item.Param = node.Param;
                item.Icon = node.Icon;
                item.ShowPage = node.ShowPage;
                item.NavigateUrl = node.NavigateUrl;
                item.BeginGroup = node.BeginGroup;
                item.OnClick = node.OnClick;
                item.Shortcut = node.Shortcut;
                item.Enabled = node.Enabled;
                parent.Items.Add(item);
                p = item;
            }
            foreach (MenuNode childNode in node.ChildNodes) {
                AddNode(childNode, p, true);
            }
        }
    }
}
