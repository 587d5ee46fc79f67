/*
 * Web control that, after the base script setup, also registers the controlsEx.js script resource
 * on its page.
 */
using Galbenia;
namespace Galbenia.Web.Script.UI {
    public class WebControlEx : WebControl {
        internal const string ControlsExJs = "js/controlsEx.js";

        protected override void InitScript() {
            base.InitScript();
            this.Page.RegisterGalbeniaScriptResourceInclude(ControlsExJs);
        }

    }
}
