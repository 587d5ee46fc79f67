/*
 * Sets up a report page with a begin date read from the SS_MonthProc row named '本期', an end date
 * of DateTime.MaxValue and a period of -1. It also sets two detail and compare flags: user ID 1
 * always gets them, and other users need operator limits 1620610 and 1620710. Rows come from
 * CashBankPagerSource built on pageParams.
 */
using D9.BLL;
using D9.BLL.Login;
using D9.DAL;
using Galbenia.Task;
using Galbenia.Web.Script;
using System;

namespace D9.Report.Accounts
{
    [NeedLogin]
    public class CashBankQuery : ReportParent
    {
        public override void InitializeContext()
        {
            var fieldInfo = new HashObject();
            fieldInfo["BeginDate"] = GetStartDate();
            fieldInfo["EndDate"] = DateTime.MaxValue.Date;
            fieldInfo["Period"] = -1;
            this.Context["DataSource"] = fieldInfo;
            this.Context["ShowDetail"] = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1620610);
            this.Context["ShowCompare"] = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1620710);
        }

        private DateTime GetStartDate()
        {
            using (var task = new Task(SessionManager.ConnectionString))
            {
                // The connection is opened only for this lookup and disposed on return; the first
                // column of the single row is the start date.
                return Convert.ToDateTime(task.ExecuteSingleRowSQL("SELECT StartDate From SS_MonthProc WHERE Name = '本期'")[0]);
            }
        }

        protected override int GetMenuId()
        {
            return 3538;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new CashBankPagerSource(pageParams);
        }

        public override void InitializeQuery(Task task) { }

        public override IHashObject GetSysPlan()
        {
            return null;
        }
    }
}
