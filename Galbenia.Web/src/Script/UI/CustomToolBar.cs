/*
 * A tool bar variant that adds its own CSS class and client type and passes a configuration id to
 * the client.
 */
namespace Galbenia.Web.Script.UI {
    /// <summary>
    /// 可由用户定制的工具条：客户端按 ConfigID 保存、恢复各按钮的显示与顺序。
    /// </summary>
    public class CustomToolBar : ToolBar {
        private string configID;

        protected override string GetCssClass() {
            return base.GetCssClass() + " CustomToolBar";
        }

        protected override string GetScriptTypeName() {
            return "CustomToolBar";
        }

        protected override void InitScript() {
            base.InitScript();
            // With no ConfigID the id is just the control's GUID; otherwise the two are joined by
            // an underscore, so GUID "tb1" with ConfigID "main" gives "tb1_main".
            AddScriptProperty("configId", string.IsNullOrEmpty(configID) ? GUID : GUID + "_" + configID);
        }

        public string ConfigID {
            get { return configID; }
            set { configID = value; }
        }
    }
}
