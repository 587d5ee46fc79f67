/*
 * Sets up a date-range picker page and checks a chosen begin date against the history setting.
 * Initialize puts into Context the default range, a title and the name of the field to focus, all
 * keyed by PageType and ContentType. CheckDate later receives the posted values and must map
 * PageType to the same begin-date key that Initialize used.
 */
using System;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.BLL;
using Galbenia.Web.Ajax;
using D9.Model;
using Galbenia.Web.Script;
using Galbenia.Task;
using StructureMap;

namespace D9.Report
{
    [NeedLogin]
    public class SelectDateRange : Page
    {
       
        public override void Initialize()
        {
            bool isExistPageType = pageParams != null && pageParams.ContainsKey("PageType");
            bool IsExistContentType = pageParams != null && pageParams.ContainsKey("ContentType");
            // A missing key gives 0, so only PageType 1 uses the StartDate/EndDate keys; 0, 2 or
            // any other value uses BillStartDate/BillEndDate.
            int pageType = isExistPageType ? Convert.ToInt32(pageParams["PageType"]) : 0;
            int cType = IsExistContentType ? Convert.ToInt32(pageParams["ContentType"]) : 0;
            string beginDate = pageType == 1 ? "StartDate" : "BillStartDate";
            string endDate = pageType == 1 ? "EndDate" : "BillEndDate";

            // The default range runs from midnight on the first of this month to now, e.g. 15
            // April 10:30 gives 1 April 00:00 to 15 April 10:30.
            var currentBeginDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            var endTime = DateTime.Now;
            var obj = new HashObject
            {
                { "PageType", pageType },
                { "ContentType", cType },
                { "BillDateType", 1 }, { "RecDetail", true },
                { beginDate, currentBeginDate }, { endDate, endTime }
            };
            Context["Info"] = obj;

            Context["title"] = isExistPageType ? (cType == 2 ? "业务日期选择" : "条件选择") : "日期范围选择";
            Context["ActiveCtl"] = beginDate;

            Context["HistoryLimit"] = ConfigData.GeteValue<bool>(ConfigKey.AllowQueryHisData, false, null);
        }

        [WebMethod]
        public IResultData CheckDate(IHashObject obj)
        {
            var res = ObjectFactory.GetInstance<IResultData>();
            res.IsSuccess = false;
            using (var task = new Task(SessionManager.ConnectionString))
            {
                // This is the same PageType mapping as Initialize, so the begin date is read under
                // the key the page sent, but it is always passed as @BillStartDate.
                var beginDate = obj.GetValue<int>("PageType") == 1 ? "StartDate" : "BillStartDate";
                task.AddParameter("@BillStartDate", obj.GetValue<DateTime>(beginDate));
                task.AddParameter("@IsHistory", obj.GetValue<bool>("IsHistory"));
                try
                {
                    // Success depends only on the call not throwing; any exception leaves
                    // IsSuccess false and puts its message in CustomData.
                    task.ExecuteReturnValueProcedure("UP_OT_CheckHistoryTime");
                    res.IsSuccess = true;
                    return res;
                }
                catch (Exception e)
                {
                    res.CustomData = e.Message;
                }
            }
            return res;
        }
    }
}
