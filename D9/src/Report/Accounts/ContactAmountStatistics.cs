/*
 * Defines a contact amount statistics report: it sets whether details may be shown, supplies
 * default filter values, and builds a GridSpPagerSource whose two callbacks both call
 * UP_MF_ContactAmountStatistics. The first callback sends @Type 1 with paging and a sort field and
 * returns the page's rows. The second sends @Type 3 with an empty sort field and reads the totals
 * from the first returned row. Both read the same filter keys from the parameter hash, so a new
 * filter has to be added to both callbacks.
 */
using System;
using Galbenia.Web.Script;
using D9.Interface.Model;
using System.Data;
using StructureMap;
using D9.BLL;
using D9.Report;
using Galbenia.Task;
using D9.Report;
using D9.BLL;



namespace D9.Report.Accounts
{
    public class ContactAmountStatistics : ReportParent
    {
        public override void InitializeContext()
        {
            // True for user id 1 or for anyone granted limit 1620610. The || short-circuits, so
            // the limit lookup is skipped for user 1.
            Context["ShowDetail"] = SessionManager.GetLoginUser().UserId == 1 || D9.BLL.Login.OperatorLimit.GetLimit(1620610);
        }

        public override IHashObject GetSysPlan()
        {
            IHashObject param = new HashObject();

            // Subtracting Day-1 days from today gives the first of the current month. On the 17th,
            // AddDays(-16) yields the 1st, so the default range runs from the 1st to today.
            param["BillStartDate"] = DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1);
            param["BillEndDate"] = DateTime.Now.Date;
            param["CollectType"] = 1;
            param["Layer"] = 6;
            param["OrderType"] = 1;
            // Stored as an int so that it matches the (int)OrderSeq.Asc comparison in the data
            // callback.
            param["OrderSeq"] = (int)OrderSeq.Asc;
            return param;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(
                pageParams,
                (param, task) =>
                {
                    // OrderType indexes the array, so 1 picks UserCode and 7 picks ARAPTotal,
                    // while 0 gives an empty name and any value outside 0..7 throws
                    // IndexOutOfRangeException. Any OrderSeq other than Asc appends " DESC". For
                    // example, OrderType 3 with a descending sequence gives "ARTotal DESC".
                    string OrderField = new string[] { "", "UserCode", "FullName", "ARTotal", "APTotal", "BRTotal", "BPTotal", "ARAPTotal" }[param.GetValue("OrderType", 1)] + (param.GetValue("OrderSeq", 1) == (int)OrderSeq.Asc ? "" : " DESC");

                    IResultData result = ObjectFactory.GetInstance<IResultData>();
                    // Paging defaults to page 1 of 15 rows when the hash lacks PageNo or PageSize.
                    task.AddParameter("@pageNo", param.GetValue<int>("PageNo", 1));
                    task.AddParameter("@pageSize", param.GetValue<int>("PageSize", 15));
                    // The fallback dates match GetSysPlan's range but are passed as strings
                    // formatted by DateTime.ToString in the current culture.
                    task.AddParameter("@BeginDate", param.GetValue("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                    task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date.ToString()));
                    task.AddParameter("@BTypeID", param.GetValue("BTypeID", ""));
                    task.AddParameter("@BTypeTypeID", param.GetValue("BtypeTypeID", ""));
                    task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                    task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                    task.AddParameter("@CollectType", param.GetValue("CollectType", 1));
                    task.AddParameter("@Layer", param.GetValue("Layer", 1));
                    task.AddParameter("@OrderField", OrderField);
                    // Apart from the sort field, @Type 1 here versus 3 in the totals callback is
                    // the only parameter that differs between the two requests.
                    task.AddParameter("@Type", 1);
                    //暂时历史查询默认为False
                    task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));
                    task.AddParameter("@UserID", SessionManager.UserID);
                    DataTable dt = task.ExecuteProcedure("UP_MF_ContactAmountStatistics");
                    result.Data = dt;
                    return result;
                },
                (param, task) =>
                {
                    IHashObject hash = new HashObject();
                    task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BeginDate", param.GetValue("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                    task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date.ToString()));
                    task.AddParameter("@BTypeID", param.GetValue("BTypeID", ""));
                    task.AddParameter("@BTypeTypeID", param.GetValue("BtypeTypeID", ""));
                    task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                    task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                    task.AddParameter("@CollectType", param.GetValue("CollectType", 1));
                    task.AddParameter("@Layer", param.GetValue("Layer", 1));
                    // No sort field is sent because only the first row's totals are read.
                    task.AddParameter("@OrderField", "");
                    task.AddParameter("@Type", 3);
                    //暂时历史查询默认为False
                    task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));
                    task.AddParameter("@UserID", SessionManager.UserID);
                    DataTable dt = task.ExecuteProcedure("UP_MF_ContactAmountStatistics");
                    // Only row 0 is read. If the procedure returns no rows, Rows[0] throws
                    // IndexOutOfRangeException.
                    hash["ARTotal"] = dt.Rows[0]["ARTotal"];
                    hash["APTotal"] = dt.Rows[0]["APTotal"];
                    hash["BRTotal"] = dt.Rows[0]["BRTotal"];
                    hash["BPTotal"] = dt.Rows[0]["BPTotal"];
                    hash["ARAPTotal"] = dt.Rows[0]["ARAPTotal"];
                    return hash;
                }
            );
        }

        /// <summary>
        /// No preparation is needed before a query, so this override does nothing.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }

        protected override int GetMenuId()
        {
            return 3515;
        }
    }
}
