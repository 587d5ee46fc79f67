/*
 * Renders menus as HTML tables and registers their client scripts. ScanMenuItems walks the item
 * tree, linking each item to its parent and index and collecting every child collection into
 * menuList, depth first. RenderMenu writes one collection as a table of five-cell rows.
 * RegisterMenuListScript then emits a MenuScript for each collected collection, followed by a
 * MenuItemScript for each of their items. ScanMenuItems adds only child collections to menuList,
 * never the collection it is given.
 */
using System;
using Galbenia.Web.Common;
using System.Collections.Generic;
using Galbenia.Web.Script;
using Galbenia.Web.Html;

namespace Galbenia.Web.Script.UI
{
    /// <summary>
    /// 菜单
    /// </summary>
    public class CustomMenu : WebControlEx, ITagWithMenuItems
    {
        /// <summary>
        /// 初始客户端脚本
        /// </summary>
        protected override void InitScript()
        {
            base.InitScript();
        }

        protected void RenderMenu(HtmlTextWriter writer, MenuItemCollection menu)
        {
            writer.WriteBeginTable();
            // The class always includes "NormalMenu Menu", joined with the control's CssClass, and
            // the table id is menu.ID passed through GetClientID.
            writer.WriteClassAttribute(HtmlUtils.JoinCssClass("NormalMenu Menu", CssClass));
            writer.WriteIdAttribute(GetClientID(menu.ID));
            writer.WriteTableAttribute();
            // Head and foot each hold one empty row whose single cell spans 5 columns, matching
            // the five cells of every item row.
            RenderMenuHeadFoot(writer, true);

            writer.WriteBeginTBody();
            
            foreach (MenuItem item in menu)
            {
                RenderMenuItem(writer, item);
            }

            writer.WriteEndTag();
            RenderMenuHeadFoot(writer, false);

            writer.WriteEndTag();
        }

        private static void RenderMenuHeadFoot(HtmlTextWriter writer, bool isHead)
        {
            if (isHead) writer.WriteBeginTHead();
            else writer.WriteBeginTFoot();

            writer.WriteBeginInlineTag("tr");
            {
                writer.WriteBeginInlineTag("td");
                // The 5 matches the item row: left spacer, image, caption, arrow or shortcut, and
                // right spacer.
                writer.WriteAttribute("colspan", 5);
                writer.WriteEndInlineTag(false);
            }
            writer.WriteEndInlineTag(false);
            writer.WriteEndInlineTag();
        }

        private void RenderMenuItem(
            HtmlTextWriter writer,
            MenuItem menuItem)
        {
            // A group start puts a separator row before the item; its cells span 2 and 3 columns,
            // again totalling 5, and the separator shares the item's Visible flag.
            if (menuItem.BeginGroup)
            {
                writer.WriteBeginTr();     // <tr>
                writer.WriteVisibleAttribute(menuItem.Visible);
                writer.WriteClassAttribute("MenuSeperator");   // class="MenuSeperator"
                {
                    writer.WriteBeginTd();  // <td>
                    {
                        writer.WriteClassAttribute("MenuImage");   // class="MenuImage"
                        writer.WriteAttribute("colspan", 2);      // colspan="2"
                        writer.WriteEndInlineTag();                // />
                    }

                    writer.WriteBeginTd();  // <td>
                    {
                        writer.WriteClassAttribute("MenuCaption"); // class="MenuCaption"
                        writer.WriteAttribute("colspan", 3);      // colspan="3"

                        // <img src="..." />
                        writer.WriteInlineImage(null);
                        writer.WriteEndInlineTag();                // />
                    }
                }
                writer.WriteEndTag();      // </tr>
            }



            // Disabled items keep the MenuItem class and add "disabled".
            string menuItemClass = menuItem.Enabled ? "MenuItem" : "MenuItem disabled";

            writer.WriteBeginTr();     // <tr>
            {
                writer.WriteClassAttribute(menuItemClass); // class="MenuItem"
                writer.WriteIdAttribute(GetClientID(menuItem.ID));
                writer.WriteVisibleAttribute(menuItem.Visible);
                writer.WriteEnabledAttribute(menuItem.Enabled);

                writer.WriteBeginTd();  // <td>
                {
                    writer.WriteClassAttribute("MenuSpacerLeft");  // class="MenuSpacerLeft"
                }
                writer.WriteEndTag();      // </td>

                writer.WriteBeginTd();  // <td>
                {
                    writer.WriteClassAttribute("MenuImage");      // class="MenuImage"

                    if (!string.IsNullOrEmpty(menuItem.Icon))
                    {
                        // <img src="..." />
                        writer.WriteInlineImage(Page.GetWebResourceUrl(menuItem.Icon));
                    }
                }
                writer.WriteEndTag();      // </td>

                writer.WriteBeginTd();  // <td>
                {
                    writer.WriteClassAttribute("MenuCaption"); // class="MenuCaption"
                    writer.WriteText(menuItem.Text);
                }
                writer.WriteEndInlineTag();

                writer.WriteBeginTd();  // <td>
                {
                    bool hasChildren = menuItem.HasChildren;
                    bool hasShortcut = menuItem.Shortcut != Shortcut.None;
                    
                    // Children take precedence over a shortcut: an item with both shows the right
                    // arrow and the class MenuMore. With neither, a non-breaking space keeps the
                    // cell from being empty.
                    writer.WriteClassAttribute(
                        hasChildren ? "MenuMore" :
                        hasShortcut ? "MenuShortcut" : "MenuNoMore");

                    string moreSign = "<span class='ArrowRight'></span>";

                    writer.WriteText(
                        hasChildren ? moreSign :
                        hasShortcut ? Common.InternalUtils.ShortcutToString(menuItem.Shortcut) : "&nbsp;");
                }
                writer.WriteEndInlineTag();

                writer.WriteBeginTd();  // <td>
                {
                    writer.WriteClassAttribute("MenuSpacerRight");  // class="MenuSpacerRight"
                }
                writer.WriteEndInlineTag();
            }
            writer.WriteEndTag();      // </tr>
        }

        protected void ScanMenuItems(MenuItem parent, MenuItemCollection items)
        {
            // Index is the position within its own collection, so siblings get 0, 1, 2 and the
            // numbering restarts in each submenu.
            for( int i=0;i<items.Count;i++ )
            {
                MenuItem item = items[i];
                item.ParentMenuItem = parent;
                item.Index = i;
                if (item.HasChildren) {
                    MenuItemCollection subItems = item.Items;
                    subItems.Parent = item;
                    // A collection is added before its own children are scanned, so menuList is in
                    // depth-first pre-order and a submenu always precedes its nested submenus.
                    menuList.Add(subItems);
                    ScanMenuItems(item, subItems);
                }
            }
        }

        protected void RegisterMenuItemScript(
            HtmlTextWriter writer,
            MenuItemCollection items)
        {
            foreach (MenuItem item in items)
            {
                MenuItemScript c = GetMenuItemScript(item);
                c.RegisterInitScript(writer);
            }
        }

        internal MenuItemScript GetMenuItemScript(MenuItem menuItem)
        {
            MenuItemScript c = CreateControl<MenuItemScript>();
            c.CopyPropsFrom(menuItem);
            // SubMenu points at the child collection's ID, the same ID that GetMenuScript gives
            // that collection's MenuScript.
            if(menuItem.HasChildren) c.SubMenu = menuItem.Items.ID;
            // Shortcut is set after CopyPropsFrom, so this is the value the script control keeps.
            c.Shortcut = menuItem.Shortcut;
            return c;
        }

        protected void RegisterMenuScript(
            HtmlTextWriter writer,
            MenuItemCollection menu,
            bool isPopup,
            string onPopup)
        {
            MenuScript c = GetMenuScript(menu, isPopup, onPopup);
            c.RegisterInitScript(writer);
        }

        internal MenuScript GetMenuScript(MenuItemCollection menu, bool isPopup, string onPopup)
        {
            MenuScript c = CreateControl<MenuScript>();
            // The script control takes the raw collection ID, while RenderMenu writes the same ID
            // passed through GetClientID as the table id.
            c.ID = menu.ID;
            c.IsPopup = isPopup;
            c.OnPopup = onPopup;
            return c;
        }

        protected void RegisterMenuListScript(HtmlTextWriter writer)
        {
            // Two passes write every menu script before any item script; a single loop would
            // interleave them.
            foreach (MenuItemCollection items in menuList)
            {
                MenuItemCollection localItems = items;
                RegisterMenuScript(writer, localItems, false, null);
            }
            foreach (MenuItemCollection items in menuList)
            {
                MenuItemCollection localItems = items;
                RegisterMenuItemScript(writer, localItems);
            }
        }

        /// <summary>
        /// 菜单项
        /// </summary>
        public MenuItemCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// items holds the top-level menu; menuList holds only the child collections that
        /// ScanMenuItems finds.
        /// </summary>
        protected MenuItemCollection items = new MenuItemCollection();
        protected List<MenuItemCollection>  menuList = new List<MenuItemCollection>();
    }
}
