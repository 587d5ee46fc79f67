/*
 * Initialize only runs the base page setup; the page adds nothing to the context and exposes no
 * web methods.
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
using D9.BLL;
using D9.Model;

namespace D9.Master
{
    /// <summary>
    /// 账套订单排序，页面;
    /// </summary>
    public class SortPage : Galbenia.Web.Script.Page
    {

        public override void Initialize()
        {
            base.Initialize();

        }
    }
}
