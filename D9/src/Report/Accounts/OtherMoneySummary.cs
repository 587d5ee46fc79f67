/*
 * Summarises Amount and Balance per item for one period via UP_MF_OtherMoneySummary, showing up to
 * 9999 rows on one page. The row delegate rolls leaf values up into each parent row and stores the
 * grand totals in queryParam. The summary delegate reads those totals back from queryParam, so it
 * depends on the row delegate having run first on the same queryParam. BindLimit adds two
 * permission flags, FDetail and FHis, to both Context and the Limits hash.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using StructureMap;
using D9.Interface.Model;
using System;
using System.Data;

namespace D9.Report.Accounts
{
    [NeedLogin]
    public class OtherMoneySummary : ReportParent
    {
        public override void InitializeContext()
        {
            Context["PagerPageSize"] = 9999;
            Context["Info"] = utils.ReportFilterDataBind();

            // defParams replaces the Info value set just above: the start is the current period
            // start and the end is now.
            IHashObject defParams = new HashObject();
            defParams["BillStartDate"] = GetStartDate();
            defParams["BillEndDate"] = DateTime.Now;
            Context["Info"] = defParams;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // The first delegate only returns true; the rows come from the second delegate and the
            // totals from the third.
            return new GridSpPagerSource(pageParams, (queryParam, task) => { return true; },
                (queryParam, task) =>
                {
                    IResultData result = ObjectFactory.GetInstance<IResultData>();
                    // Period falls back to 0 when absent.
                    task.AddParameter("@Period", queryParam.ContainsKey("Period") ? Convert.ToInt32(queryParam["Period"]) : 0);
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    DataTable dt = task.ExecuteProcedure("UP_MF_OtherMoneySummary");

                    result.Data = dt;
                    if (dt.Rows.Count > 0)
                    {
                        // The grand totals add each row's Amount and Balance as the procedure
                        // returned them, parents included, because a parent is added before its
                        // value is replaced.
                        decimal amountTotal = 0, balanceTotal = 0;
                        int rowcount = dt.Rows.Count;

                        // Every row gets the table's total row count in a new rowcount column.
                        dt.Columns.Add("rowcount", typeof(int));
                        foreach (DataRow dr in dt.Rows)
                        {
                            dr["rowcount"] = rowcount;

                            amountTotal += Convert.ToDecimal(dr["Amount"]);
                            balanceTotal += Convert.ToDecimal(dr["Balance"]);
                            // A row with children (SonNum > 0) takes the sum over leaf rows
                            // (SonNum 0) whose Path starts with its own. For example, parent 01
                            // with leaves 0101 (Amount 5) and 0102 (Amount 7) gets Amount 12.
                            if (Convert.ToInt32(dr["SonNum"]) > 0)
                            {
                                // Single quotes in Path are doubled so the DataTable.Select filter
                                // stays well-formed.
                                string strWhere = "Path LIKE '" + dr["Path"].ToString().Replace("'", "''") + "%' AND SonNum = 0";
                                DataRow[] drArray = dt.Select(strWhere);
                                // With no matching leaves, the parent keeps its own values.
                                if (drArray.Length > 0)
                                {
                                    decimal _amount = 0, _balance = 0;
                                    foreach (DataRow dr2 in drArray)
                                    {
                                        _amount += Convert.ToDecimal(dr2["Amount"]);
                                        _balance += Convert.ToDecimal(dr2["Balance"]);
                                    }
                                    dr["Amount"] = _amount;
                                    dr["Balance"] = _balance;
                                }
                            }
                        }
                        // The totals are stored only when rows exist; for an empty table these
                        // keys are not set here.
                        queryParam["amountTotal"] = amountTotal;
                        queryParam["balanceTotal"] = balanceTotal;
                    }
                    return result;
                }, (queryParam, task) =>
                {
                    HashObject ret = new HashObject();
                    // Reads the totals that the row delegate left in queryParam.
                    ret["Amount"] = queryParam["amountTotal"];
                    ret["Balance"] = queryParam["balanceTotal"];
                    return ret;
                });
        }

        protected override void BindLimit()
        {
            base.BindLimit();
            IHashObject ret = (IHashObject)Context["Limits"];

            // User id 1 gets both flags; other users get them from OperatorLimit for ids 1620610
            // and 1620710.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                Context["FDetail"] = true;
                Context["FHis"] = true;
            }
            else
            {
                int[] ids = { 1620610, 1620710 };
                IHashObject limits = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, ids);
                Context["FDetail"] = Convert.ToBoolean(limits["1620610"]);
                Context["FHis"] = Convert.ToBoolean(limits["1620710"]);
            }
            // The flags are also copied into the Limits hash, so both Context keys and Limits
            // carry them.
            ret["FDetail"] = Context["FDetail"];
            ret["FHis"] = Context["FHis"];
            Context["Limits"] = ret;

        }

        protected override int GetMenuId()
        {
            return 3536;
        }

        public override void InitializeQuery(Task task)
        {

        }

        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }



        /// <summary>
        /// Reads the start date of the SS_MonthProc row named 本期, using a fresh Task on every call.
        /// </summary>
        private DateTime GetStartDate()
        {
            using (var task = new Task(SessionManager.ConnectionString))
            {
                return Convert.ToDateTime(task.ExecuteSingleRowSQL("SELECT StartDate From SS_MonthProc WHERE Name = '本期'")[0]);
            }
        }
    }
}
