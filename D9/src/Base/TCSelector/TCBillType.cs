/*
 * Opens a bill type selector. Initialize sets dialog size, search text and the showSelect flag
 * from pageParams, then loads the grid rows at once through GetBillData. The client can also call
 * GetBillData to reload the rows with other parameters.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using Galbenia.Web;
using D9.Model;
using D9.BLL;
using Galbenia.Web.Ajax;
using D9.Common;
using System.Data;
using D9.Interface.BLL;
using D9.Interface.Model;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo.TCSelector;
namespace D9.Base.TCSelector
{
    [NeedLogin]
    public class TCBillType : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["DefaultHeight"] = 600;
            Context["DefaultWidth"] = 350;
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }
            // The ternary wraps the whole && expression, so the flag is true only when the key
            // exists and its text is exactly "1".
            bool showSelect = pageParams.ContainsKey("showSelect") && pageParams["showSelect"].ToString() == "1" ? true : false;
            Context["Search"] = pageParams.ContainsKey("SearchStr") ? pageParams["SearchStr"].ToString() : "";
            Context["showSelect"] = showSelect;
            Context["gridData"] = GetBillData(pageParams);
        }

        /// <summary>
        /// Passes the parameters straight to TCBillTypeBLL.GetBillData and returns its table.
        /// </summary>
        [WebMethod]
        public DataTable GetBillData(IHashObject param)
        {
            TCBillTypeBLL bill = new TCBillTypeBLL();
            return bill.GetBillData(param);
        }
    }
}
