/*
 * Login-required page that copies the userCode1 and fullName1 page parameters into CtxBag for its
 * view and does nothing else.
 */
using Galbenia.Web.Script;
using D9.BLL;
using D9.Common;
using D9.Model.BaseInfo;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
namespace D9.Base {
    [NeedLogin]
    public class DeptQuery : Page {

        public override void Initialize() {
            base.Initialize();
            CtxBag["userCode1"] = pageParams["userCode1"];
            CtxBag["fullName1"] = pageParams["fullName1"];
        }

    }
}
