/*
 * Defines a login-gated, paged report that calls the stored procedure UP_MF_ADJSQuery twice
 * through one GridSpPagerSource. The first delegate fetches a page of rows with @IsSum 0. The
 * second fetches the totals with @IsSum 1. Both delegates read the same request keys with the same
 * fallbacks, so the rows and the totals describe the same filter. GetSysPlan supplies the starting
 * filter values for the report.
 */
using System;
using System.Data;

using Galbenia.Web.Script;
using Galbenia.Task;

using D9.BLL.Login;
using StructureMap;
using D9.Interface.Model;
using D9.BLL;

namespace D9.Report.Accounts
{
    [NeedLogin]
    public class ADJSQuery : ReportParent
    {
        /// <summary>
        /// Left empty: this report puts nothing into Context before rendering.
        /// </summary>
        public override void InitializeContext()
        {
        }

        /// <summary>
        /// Builds the source from two delegates, each given the request values re and a task to
        /// bind parameters on.
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            IPagerDataSource ds = new GridSpPagerSource(
                pageParams,
               (re, task) =>
                {
                    // The result object is resolved from the StructureMap container rather than
                    // constructed directly.
                    IResultData result = ObjectFactory.GetInstance<IResultData>();
                    // When the request omits them, page number falls back to 1 and page size to
                    // 15, so a bare request asks for page 1 of 15 rows.
                    task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                    // Missing dates fall back to Utils.getRepDate, called with 'B' for the start
                    // and 'E' for the end.
                    task.AddParameter("@BeginDate", re.GetValue<DateTime>("BillStartDate", Utils.getRepDate('B')));
                    task.AddParameter("@EndDate", re.GetValue<DateTime>("BillEndDate", Utils.getRepDate('E')));
                    task.AddParameter("@BillStat", re.GetValue<int>("BillStat", 0));
                    task.AddParameter("@BillTypeID", re.GetValue<string>("BillTypeID", ""));
                    task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                    task.AddParameter("@BillCode", re.GetValue<string>("BillCode", ""));
                    // Each *Match flag travels beside its text value (BillCode, Summary,
                    // Description) and defaults to 0; what each value means is decided inside the
                    // procedure.
                    task.AddParameter("@BillCodeMatch", re.GetValue<int>("BillCodeMatch", 0));
                    task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));
                    task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                    task.AddParameter("@Description", re.GetValue<string>("Description", ""));
                    task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                    // Two sort levels, each a column name plus an Asc flag; when they are not
                    // sent, the name is empty and the flag is 0.
                    task.AddParameter("@OrderFirst", re.GetValue<string>("OrderFirst", ""));
                    task.AddParameter("@AscFirst", re.GetValue<int>("AscFirst", 0));
                    task.AddParameter("@OrderAgain", re.GetValue<string>("OrderAgain", ""));
                    task.AddParameter("@AscAgain", re.GetValue<int>("AscAgain", 0));
                    // @IsSum 0 selects the row result; the totals delegate below sends 1 to the
                    // same procedure.
                    task.AddParameter("@IsSum", 0);
                    task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                    // The operator id comes from the logged-in session user, not from re.
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    // IsSuccess is set before the call; if ExecuteProcedure throws, this result is
                    // never returned.
                    result.IsSuccess = true;
                    DataTable dt = task.ExecuteProcedure("UP_MF_ADJSQuery");
                    result.Data = dt;
                    return result;
                },
                (re, task) =>
                {
                    IResultData result = ObjectFactory.GetInstance<IResultData>();
                    // Unlike the row delegate, this one returns a hash of totals rather than
                    // IResultData.
                    IHashObject hash = new HashObject();
                    // Same parameter list as the row delegate except @IsSum. A change to one list
                    // has to be made in both, or the totals stop matching the rows.
                    task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BeginDate", re.GetValue<DateTime>("BillStartDate", Utils.getRepDate('B')));
                    task.AddParameter("@EndDate", re.GetValue<DateTime>("BillEndDate", Utils.getRepDate('E')));
                    task.AddParameter("@BillStat", re.GetValue<int>("BillStat", 0));
                    task.AddParameter("@BillTypeID", re.GetValue<string>("BillTypeID", ""));
                    task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                    task.AddParameter("@BillCode", re.GetValue<string>("BillCode", ""));
                    task.AddParameter("@BillCodeMatch", re.GetValue<int>("BillCodeMatch", 0));
                    task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));
                    task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                    task.AddParameter("@Description", re.GetValue<string>("Description", ""));
                    task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                    task.AddParameter("@OrderFirst", re.GetValue<string>("OrderFirst", ""));
                    task.AddParameter("@AscFirst", re.GetValue<int>("AscFirst", 0));
                    task.AddParameter("@OrderAgain", re.GetValue<string>("OrderAgain", ""));
                    task.AddParameter("@AscAgain", re.GetValue<int>("AscAgain", 0));
                    task.AddParameter("@IsSum", 1);
                    task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    DataTable dt = task.ExecuteProcedure("UP_MF_ADJSQuery");
                    // Only the first row is read, for Total and BalanceTotal; an empty table makes
                    // Rows[0] throw.
                    hash["Total"] = dt.Rows[0]["Total"];
                    hash["BalanceTotal"] = dt.Rows[0]["BalanceTotal"];
                    return hash;
                }
            );
            return ds;
        }

        public override void InitializeQuery(Task task)
        {
        }

        /// <summary>
        /// Returns this report's fixed menu id to ReportParent.
        /// </summary>
        protected override int GetMenuId()
        {
            return 3518;
        }

        /// <summary>
        /// Starting plan: BillStat 2, BillCodeMatch 1, the other match flags 0, and sorting by
        /// BillDate then PosTime with both Asc flags 1. The delegates' own fallbacks (BillStat 0,
        /// BillCodeMatch 0, no ordering) apply only when a key is absent from the request.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            IHashObject hash = new HashObject();
            hash["BillStartDate"] = Utils.getRepDate('B');
            hash["BillEndDate"] = Utils.getRepDate('E');
            hash["BillStat"] = 2;
            hash["BillCodeMatch"] = 1;
            hash["SummaryMatch"] = 0;
            hash["DescriptionMatch"] = 0;
            hash["OrderFirst"] = "BillDate";
            hash["OrderAgain"] = "PosTime";
            hash["AscFirst"] = 1;
            hash["AscAgain"] = 1;
            return hash;
        }

    }
}
