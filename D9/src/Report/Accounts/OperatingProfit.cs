/*
 * Builds an operating-profit report. InitializeContext seeds the date defaults from the row in
 * SS_MonthProc named 本期. The data source runs UP_MF_OperatingProfitQuery and appends one computed
 * profit row. That row adds the BQTotal and Total of rows named 收入项目 and subtracts those of rows
 * named 支出项目; other rows are not counted.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using System;
using System.Web;
using D9.Interface.Model;
using StructureMap;
using D9.SQLMapper;
using System.Data;

namespace D9.Report.Accounts
{

    public class OperatingProfit : ReportParent
    {
        public override void InitializeContext()
        {
            // StartDate and BeginDate both take the period start, while both end dates stay null.
            DateTime BeginDate = GetStartDate();
            IHashObject dataSource = new HashObject();
            dataSource["StartDate"] = BeginDate;
            dataSource["EndDate"] = null;
            dataSource["BeginDate"] = BeginDate;
            dataSource["HEndDate"] = null;
            Context["DataSource"] = dataSource;
            // User id 1 sees detail outright; other users need limit 1620610.
            Context["ShowDetail"] = SessionManager.GetLoginUser().UserId == 1 || OperatorLimit.GetLimit(1620610);
        }
        public override IHashObject GetSysPlan()
        {
            return null;
        }

        private static DateTime GetStartDate()
        {
            using (var task = new Task(SessionManager.ConnectionString))
            {
                // Runs its own Task on every call and reads the first column of the single
                // returned row.
                return Convert.ToDateTime(task.ExecuteSingleRowSQL("SELECT StartDate From SS_MonthProc WHERE Name = '本期'")[0]);
            }
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new FinancePagerSource(
                (task, param) =>
                {
                    IResultData result = ObjectFactory.GetInstance<IResultData>();
                    DataTable dt = new DataTable();
                    task.AddParameter("@Period", param.GetValue<int>("Period", 0));
                    task.AddParameter("@Type", param.GetValue<int>("Type", 0));
                    // Without StartDate, the period start is read from the database again; the end
                    // falls back to DateTime.MaxValue.Date.
                    task.AddParameter("@StartDate", param.GetValue<DateTime>("StartDate", OperatingProfit.GetStartDate()));
                    task.AddParameter("@EndDate", param.GetValue<DateTime>("EndDate", DateTime.MaxValue.Date));
                    task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                    dt = task.ExecuteProcedure("UP_MF_OperatingProfitQuery");

                    // Worked example: income rows with BQTotal 100 and 50 and an expense row with
                    // 30 give a profit BQTotal of 120.
                    decimal BQTotal = 0, Total = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr["FinanceName"].ToString() == "收入项目")
                        {
                            BQTotal += Convert.ToDecimal(dr["BQTotal"]);
                            Total += Convert.ToDecimal(dr["Total"]);
                        }
                        else if (dr["FinanceName"].ToString() == "支出项目")
                        {
                            BQTotal -= Convert.ToDecimal(dr["BQTotal"]);
                            Total -= Convert.ToDecimal(dr["Total"]);
                        }
                    }
                    // The profit row is added after the loop, so it never counts toward itself;
                    // its columns other than the three set here keep their defaults.
                    DataRow drProfit = dt.NewRow();
                    drProfit["FinanceName"] = "利润";
                    drProfit["BQTotal"] = BQTotal;
                    drProfit["Total"] = Total;
                    dt.Rows.Add(drProfit);
                    result.Data = dt;
                    return result;
                }, true);
        }

        public override void InitializeQuery(Task task)
        {
        }

        protected override int GetMenuId()
        {
            return 3534;
        }
    }
}
