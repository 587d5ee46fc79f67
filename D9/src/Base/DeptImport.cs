/*
 * Page shell for a login-required page; Initialize only runs the base setup and adds nothing to
 * the context.
 */
using Galbenia.Web.Script;
using D9.BLL;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace D9.Base {
    [NeedLogin]
    public class DeptImport : Galbenia.Web.Script.Page {

        public override void Initialize() {
            base.Initialize();
        }
    }
}
