/*
 * A list of menu items with an ID; without an explicit ID, it derives one from its parent item.
 */
using System;
using System.Collections.Generic;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 菜单项集合
    /// </summary>
    public sealed class MenuItemCollection : List<MenuItem> {
        private string id;
        private MenuItem parent;

        internal string ID {
            // Example: a parent "mnuRoot0" gives "mnuRoot0_menu"; this fallback requires Parent to
            // be set.
            get { return String.IsNullOrEmpty(id) ? (parent.ID + "_menu") : id; }
            set { id = value; }
        }

        internal MenuItem Parent {
            set { parent = value; }
        }
    }
}
