/*
 * Shows a member card's point movements for a date range, together with the balance carried in
 * from before it. CalBeforeCent is the shared core. InitializeContext uses it for the first
 * display, GetBeforeCent lets the page recompute it for another card, start balance or date, and
 * the grid data source recomputes it on each request before calling the stored procedure.
 * GetSysPlan returns an empty plan and InitializeQuery does nothing.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Interface.Model;
using Galbenia.Web.Ajax;
using D9.Model;
using Galbenia.Task;
using StructureMap;

namespace D9.Report.Vip
{
    [NeedLogin]
    public class VipCardCentDetail : ReportParent
    {
        public override void InitializeContext()
        {
            // BeginDate is formatted as yyyy-MM-dd for display, while EndDate below only gets a
            // formatted string as its default.
            var beginDate = pageParams.GetValue<DateTime>("BeginDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1));

            Context["BeginDate"] = beginDate.ToString("yyyy-MM-dd");
            Context["EndDate"] = pageParams.GetValue("EndDate", DateTime.Now.ToString("yyyy-MM-dd"));

            Context["VipCardNO"] = pageParams.GetValue("VipCardNO", string.Empty);
            Context["BeginCent"] = pageParams.GetValue("BeginCent", 0.00M);
            // This is the balance before BeginDate, built from the same pageParams so it matches
            // the start date shown.
            Context["BeforeCent"] = CalBeforeCent(pageParams);

        }

        public override void InitializeQuery(Task task)
        {

        }

        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }

        protected override int GetMenuId()
        {
            return 5007;
        }

        [WebMethod]
        public decimal GetBeforeCent(int vipcardID, decimal beginCent, DateTime startDate)
        {
            // The keys match what CalBeforeCent reads, so the web method and the page share one
            // calculation.
            var param = new HashObject
            {
                {"VipCardID", vipcardID},
                {"BeginCent", beginCent},
                {"BeginDate", startDate}
            };

            return CalBeforeCent(param);
        }

        /// <summary>
        /// 获取日期调整权限
        /// </summary>
        /// <returns>True:有操作权限 False:禁止操作</returns>
        [WebMethod]
        public bool GetAdjustLimit()
        {
            return D9.BLL.Login.OperatorLimit.GetLimit((int)LimitID.会员卡积分明细.修改期初积分);
        }

        /// <summary>
        /// Returns the opening balance: the given BeginCent plus every score row for the card dated
        /// strictly before BeginDate. For example, BeginCent 100 with earlier rows summing to 30
        /// and -5 returns 125.
        /// </summary>
        private static decimal CalBeforeCent(IHashObject param)
        {
            var vipcardID = param.GetValue<int>("VipCardID");
            var beginCent = param.GetValue<decimal>("BeginCent");
            // The default is the first day of the current month at midnight, the same begin date
            // the page shows, e.g. 15 April 10:30 gives 1 April 00:00.
            var beginDate = param.GetValue<DateTime>("BeginDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1));

            var strsql = new System.Text.StringBuilder();
            // Seven partial sums, one per bill table, live and _His, are joined by UNION ALL and
            // added by the outer SUM; SQL SUM skips the NULL partial from any table with no
            // matching rows.
            strsql.Append(" SELECT SUM(Cent) AS Cent FROM (");
            strsql.Append(" SELECT SUM(Cent) AS Cent FROM PD_VipCardBillScore VBS INNER JOIN PD_SellBill SB ON VBS.BillNo = SB.BillNo ");
            // Live tables also require IsDraft = 0, which the _His tables do not check. The strict
            // < leaves out rows dated at or after @Date, so those rows fall inside the report
            // range instead.
            strsql.Append(" WHERE SB.VipCardID = @VipCardID AND BillTypeID = 201 AND SB.IsDraft = 0 AND VBS.BillDate < @Date ");
            strsql.Append(" UNION ALL ");
            strsql.Append(" SELECT SUM(Cent) AS Cent FROM PD_VipCardBillScore VBS INNER JOIN PD_SellBill_His SB ON VBS.BillNo = SB.BillNo ");
            strsql.Append(" WHERE SB.VipCardID = @VipCardID AND BillTypeID = 201 AND VBS.BillDate < @Date ");
            strsql.Append(" UNION ALL ");
            strsql.Append(" SELECT SUM(Cent) AS Cent FROM PD_VipCardBillScore VBS INNER JOIN PD_SellRetBill SB ON VBS.BillNo = SB.BillNo ");
            strsql.Append(" WHERE SB.VipCardID = @VipCardID AND BillTypeID = 202 AND SB.IsDraft = 0 AND VBS.BillDate < @Date ");
            strsql.Append(" UNION ALL ");
            strsql.Append(" SELECT SUM(Cent) AS Cent FROM PD_VipCardBillScore VBS INNER JOIN PD_SellRetBill_His SB ON VBS.BillNo = SB.BillNo ");
            strsql.Append(" WHERE SB.VipCardID = @VipCardID AND BillTypeID = 202 AND VBS.BillDate < @Date ");
            strsql.Append(" UNION ALL ");
            strsql.Append(" SELECT SUM(Cent) AS Cent FROM PD_VipCardBillScore VBS INNER JOIN PD_InOutWhsBill SB ON VBS.BillNo = SB.BillNo ");
            // Here the score row's type must also equal the bill's own type, which the other joins
            // do not check.
            strsql.Append(" WHERE SB.VipCardID = @VipCardID AND VBS.BillTypeID = 600 AND SB.IsDraft = 0 AND VBS.BillTypeID = SB.BillTypeID AND VBS.BillDate < @Date ");
            strsql.Append(" UNION ALL ");
            strsql.Append(" SELECT SUM(Cent) AS Cent FROM PD_VipCardBillScore VBS INNER JOIN PD_InOutWhsBill_His SB ON VBS.BillNo = SB.BillNo ");
            strsql.Append(" WHERE SB.VipCardID = @VipCardID AND VBS.BillTypeID = 600 AND VBS.BillTypeID = SB.BillTypeID AND VBS.BillDate < @Date ");
            strsql.Append(" UNION ALL ");
            strsql.Append(" SELECT SUM(Cent) AS Cent FROM PD_VipCardBillScore VBS INNER JOIN VS_CentAdjust SB ON VBS.BillNo = SB.BillNo ");
            strsql.Append(" WHERE SB.VipCardID = @VipCardID AND BillTypeID = 601 AND VBS.BillDate < @Date ");
            strsql.Append(" ) A ");
            IHashObject re = new HashObject();
            using (var task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@Date", beginDate);
                task.AddParameter("@VipCardID", vipcardID);
                re = task.SelectFirstRow(strsql.ToString());
            }
            // 0.00M is the fallback passed for Cent, used when the query yields none.
            return beginCent + re.GetValue("Cent", 0.00M);
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // The first lambda is true only when the parameters carry a ClickFlag key. The second
            // binds paging, card, dates and history flag, then runs UP_VS_VipCardCentDetail.
            return new GridSpPagerSource(pageParams, (param, task) => param.ContainsKey("ClickFlag"),
                (re, task) =>
                {
                    var queryResult = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                    task.AddParameter("@VipCardID", re.GetValue<int>("VipCardID"));
                    // The balance is computed again for each request from the same re, so it stays
                    // aligned with @BeginDate. Both use the first-of-month default; if one default
                    // changes, the balance would cover a different period from where the range
                    // starts.
                    task.AddParameter("@BeforeCent", CalBeforeCent(re));
                    task.AddParameter("@BeginDate", re.GetValue<DateTime>("BeginDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)));
                    task.AddParameter("@EndDate", re.GetValue<DateTime>("EndDate", DateTime.Now));
                    task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory"));
                    queryResult.IsSuccess = true;
                    queryResult.Data = task.ExecuteProcedure("UP_VS_VipCardCentDetail");
                    return queryResult;
                });
        }
    }
}
