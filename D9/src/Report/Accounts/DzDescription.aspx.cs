/*
 * Builds the title and initial text for a reconciliation note page from the page parameters.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;

using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.BLL.Master;
using D9.Model.D9Master;
using Galbenia.Web.Ajax;
using D9.Model;


namespace D9.Report.Accounts
{
    public class DzDescription :Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // Type "0" gives a per-bill title that includes BillCode; any other value gives the
            // batch title. Type, and BillCode for type "0", are read by indexer with no existence
            // check.
            Context["DzTitle"] = ((IDictionary<string, object>)pageParams)["Type"].ToString() == "0" ? string.Format("单号【{0}】对账说明如下", ((IDictionary<string, object>)pageParams)["BillCode"].ToString()) : "批量对账说明内容";
            Context["DzDescription"] = "";
            // An existing note is loaded only for type "0" and only when the key is present; a
            // null value becomes an empty string.
            if ((((IDictionary<string, object>)pageParams)["Type"].ToString() == "0") &&pageParams.ContainsKey("DzDescription")) {
                Context["DzDescription"] = ((IDictionary<string, object>)pageParams)["DzDescription"] == null ? "" : ((IDictionary<string, object>)pageParams)["DzDescription"].ToString();
            }
        }
    }
}
