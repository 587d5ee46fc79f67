/*
 * A page with no server-side logic of its own; Initialize only runs the base page setup.
 */
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Model.D9Master;
using D9.BLL.Master;
using System.Web.UI;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using Galbenia.Web.UI;

namespace D9.Master
{
    public class PromotionLink : Galbenia.Web.Script.Page
    {

        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
