/*
 * Sets up an expenditure statistics report. InitializeContext puts a default filter (current
 * period start, DateTime.MaxValue.Date as the end, Period -1) and two permission flags into
 * Context. DataSource returns a FinancePagerSource that runs UP_MF_ExpenditureStatistics for the
 * requested period and the session user. Because that pager is built with NeedFirst false, it
 * queries on every call, including the first.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.Interface.Model;
using System.Data;
using StructureMap;
using D9.BLL;

namespace D9.Report.Accounts
{
    public class ExpenditureStatistics : ReportParent
    {
        public override void InitializeContext()
        {
            
            IHashObject dataSource = new HashObject();
            dataSource["BeginDate"] = GetStartDate();
            dataSource["EndDate"] = DateTime.MaxValue.Date;
            dataSource["Period"] = -1;
            Context["DataSource"] = dataSource;
            Context["ShowDetail"] = SessionManager.GetLoginUser().UserId == 1 || D9.BLL.Login.OperatorLimit.GetLimit(1620610);
            // Same rule as ShowDetail, but it checks limit 1620710: true for user id 1 or for a
            // holder of that limit.
            Context["ShowCompare"] = SessionManager.GetLoginUser().UserId == 1 || D9.BLL.Login.OperatorLimit.GetLimit(1620710);
        }

        public override IHashObject GetSysPlan()
        {
            return null;
        }

        private DateTime GetStartDate()
        { 
            using (Task task = new Task(SessionManager.ConnectionString))
            { 
               // Converts the first column of the single row whose Name matches the literal.
               return Convert.ToDateTime( task.ExecuteSingleRowSQL( "SELECT StartDate From SS_MonthProc WHERE Name = '本期'")[0]);
            }

        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new FinancePagerSource(
              (db, param) =>
              {
                  IResultData res = ObjectFactory.GetInstance<IResultData>();
                  // Period falls back to 0 here, while the context default is -1.
                  db.AddParameter("@Period", param.GetValue("Period", 0));
                  db.AddParameter("@UserID", SessionManager.UserID);

                  res.Data = db.ExecuteProcedure("UP_MF_ExpenditureStatistics");
                  return res;
              },
              false

              );

         
        }

        public override void InitializeQuery(Task task)
        {
        }

        protected override int GetMenuId()
        {
            return 3531;
        }
    }
}
