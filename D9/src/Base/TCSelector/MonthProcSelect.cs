/*
 * Prepares a login-only selection page. At start it fills the context with a display flag, a fixed
 * grid size and the grid rows; GetMonthProcData gets those rows from MonthProcSelectBLL and is
 * also a web method, so the client can reload them with its own parameters.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo.TCSelector;
using Galbenia.Web.Ajax;
using System.Data;

namespace D9.Base.TCSelector
{
    [global::Galbenia.Web.Script.NeedLogin]
    public class MonthProcSelect : global::Galbenia.Web.Script.Page
    {

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Missing params become an empty object with showSelect "0". Context["showSelect"] is
            // true only for "1", and the query gets these defaults too.
            if (pageParams == null)
            {
                pageParams = new HashObject();
            }
            if (!pageParams.ContainsKey("showSelect"))
            {
                pageParams["showSelect"] = "0";
            }
            Context["showSelect"] = pageParams["showSelect"].ToString() == "1" ? true : false;
            Context["DefaultHeight"] = 300;
            Context["DefaultWidth"] = 450;
            // Runs after the defaults above are set, so the first query gets showSelect even when
            // the caller left it out.
            Context["gridData"] = GetMonthProcData(pageParams);
        }

        [WebMethodAttribute()]
        public DataTable GetMonthProcData(IHashObject param)
        {
            return new MonthProcSelectBLL().GetMonthProcData(param);
        }


    }
}
