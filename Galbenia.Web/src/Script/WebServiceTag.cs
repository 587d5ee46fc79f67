/*
 * Script control that exposes a web service client proxy on the page's form object. When its init
 * script is registered, it requires both ID and TypeName, adds the service script include for the
 * page's assembly, registers itself under its ID and emits an assignment of the type's static
 * instance.
 */
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script {
    /// <summary>
    ///     定于页面的WebServiceProxy对象
    /// </summary>
    public class WebServiceTag : ScriptControl {
        /// <summary>
        /// Left empty without calling the base, so no base script setup runs.
        /// </summary>
        protected override void InitScript() {
        }

        public override void RegisterInitScript(HtmlTextWriter writer) {
            string id = this.ID;
            if (string.IsNullOrEmpty(id)) {
                throw new MissingAttributeException("ID");
            }

            if (string.IsNullOrEmpty(typeName)) {
                throw new MissingAttributeException("TypeName");
            }
            Page.RegiserWebServiceScriptInclude(this.context.PageInfo.AssemblyName, this.typeName);
            Page.AddControl(id, this);
            // For example, ID "svc" and TypeName "My.Service" emit "form.svc =
            // My.Service._staticInstance;".
            Page.AddInitScript("form." + id + " = " + typeName + "._staticInstance;");
        }


        private string typeName;

        /// <summary>
        ///     Web服务的客户端对象名
        /// </summary>
        public string TypeName {
            get { return typeName; }
            set { typeName = value; }
        }
    }
}
