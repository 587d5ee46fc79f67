/*
 * Builds the client-side script objects for menu roots, menus and menu items. Each class names its
 * client type through GetScriptTypeName and, in InitScript, calls the base first, then adds its
 * own script properties and events. MenuItemBaseScript holds a snapshot of a MenuItem's values,
 * filled by CopyPropsFrom; the containing menu sets the extra menu, submenu, popup and shortcut
 * fields through write-only setters before the script is registered.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Galbenia.Web.Script.UI {
    internal class MenuScriptBase : ScriptControl {
        
        protected override void InitScript() {
        }
        
        /// <summary>
        /// The control's ID is passed as both arguments.
        /// </summary>
        public override void RegisterInitScript(HtmlTextWriter writer) {
            String id = ID;
            RegisterInitScript(id, id);
        }
    }
    
    internal class MenuItemBaseScript : MenuScriptBase {
        private string hint;
        private string text;
        private object param;
        private string showPage;
        private string navigateUrl;
        private string onClick;
        private bool enabled;

        protected override void InitScript() {
            base.InitScript();
            AddScriptProperty("hint", hint);
            AddScriptProperty("text", text);
            AddScriptProperty("param", param);
            AddScriptProperty("langId", LangID);
            AddScriptProperty("showPage", showPage);
            AddScriptProperty("navigateUrl", navigateUrl);
            // Passed with true as its third argument, matching MenuItem's default of Enabled =
            // true.
            AddScriptProperty("enabled", enabled, true);
            AddScriptEvent("click", onClick);
        }
        
        /// <summary>
        /// Must run before InitScript, since InitScript reads only these copied fields. Icon,
        /// BeginGroup and Shortcut are not copied here.
        /// </summary>
        internal void CopyPropsFrom(MenuItem menuItem) {
            Root = menuItem.Root;
            ID = menuItem.ID;
            LangID = menuItem.LangID;
            hint = menuItem.Hint;
            text = menuItem.Text;
            param = menuItem.Param;
            navigateUrl = menuItem.NavigateUrl;
            showPage = menuItem.ShowPage;
            onClick = menuItem.OnClick;
            enabled = menuItem.Enabled;
        }
    }
    
    internal class MenuRootScript : MenuItemBaseScript {
        private string menu;

        /// <summary>
        /// MenuRoot is the script object for a top-level entry in a menu bar.
        /// </summary>
        protected override string GetScriptTypeName() {
            return "MenuRoot";
        }

        protected override void InitScript() {
            base.InitScript();
            // The menu ID is set through the Menu setter by the containing menu bar when the root
            // has children; otherwise it stays null.
            AddScriptProperty("menu", menu);
        }

        internal string Menu {
            set {
                menu = value;
            }
        }
    }

    internal class MenuScript : MenuScriptBase {
        private bool isPopup;
        private string onPopup;
        
        protected override string GetScriptTypeName() {
            return "Menu";
        }

        protected override void InitScript() {
            base.InitScript();
            // Passed with false as its third argument, matching the field's default.
            AddScriptProperty("isPopup", isPopup, false);
            AddScriptEvent("popup", onPopup);
        }

        public bool IsPopup {
            set {
                isPopup = value;
            }
        }

        public string OnPopup {
            set {
                onPopup = value;
            }
        }
    }
    
    internal class MenuItemScript : MenuItemBaseScript {
        private string subMenu;
        private Shortcut shortcut;

        protected override string GetScriptTypeName() {
            return "MenuItem";
        }

        protected override void InitScript() {
            base.InitScript();
            AddScriptProperty("subMenu", subMenu);
            // Passed with Shortcut.None as its third argument, matching the field's default.
            AddScriptProperty("shortcut", shortcut, Shortcut.None);
        }
        
        internal string SubMenu {
            set {
                subMenu = value;
            }
        }

        internal Shortcut Shortcut {
            set {
                shortcut = value;
            }
        }
    }
}
