using System.Web.UI;

namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 快捷键（相当于不带 UI 的菜单项）
    /// </summary>
    public class Hotkey : ScriptControl {
        private Shortcut shortcut;
        private string onExecute;

        protected override string GetScriptTypeName() {
            return "Hotkey";
        }

        public override void RegisterInitScript(HtmlTextWriter writer) {
            RegisterInitScript(ID, null);
        }

        protected override void InitScript() {
            AddScriptProperty("id", ClientID);
            AddScriptProperty("shortcut", shortcut, Shortcut.None);
            AddScriptEvent("execute", onExecute);
        }

        /// <summary>
        /// 快捷键
        /// </summary>
        public Shortcut Shortcut {
            get { return shortcut; }
            set { shortcut = value; }
        }

        /// <summary>
        /// 执行快捷键动作之后的回调
        /// </summary>
        public string OnExecute {
            get { return onExecute; }
            set { onExecute = value; }
        }
    }
}
