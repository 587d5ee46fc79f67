/*
 * Runs a reconciliation report for one BTypeID. IniForm sets captions and layout; when ClickFlag
 * is present it also loads an opening balance through GetBeforeBalance into both pageParams and
 * Context. DataSource passes GridSpPagerSource three callbacks: one reports whether ClickFlag is
 * present, one fetches rows and adds a running balance starting from BeforeBalance, and one
 * fetches a totals row. Both procedure pairs are chosen by DZType. ChangeIsReconciled,
 * GetBeforeBalance and GetJDTotal are web methods that each open their own Task and call one
 * stored procedure.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.BLL;
using D9.Common;
using D9.Interface.Model;
using System.Data;
using StructureMap;

namespace D9.Report.Accounts
{
    [NeedLogin]
    public  class WLDZQuery : ReportParent
    {
        /// <summary>
        /// 初始化默认值
        /// </summary>
        public override void InitializeContext()
        {
            IniForm();
        }

        private void IniForm()
        {
            // These captions and the PropertyM switch are read from configuration, falling back to
            // the given defaults. PropertyM is true only when the stored value is 1.
            Context["Ppt1Caption"] = D9.BLL.SysSet.ConfigData.GeteValue<string>(D9.Model.ConfigKey.Ppt1Name, "属性一");
            Context["Ppt2Caption"] = D9.BLL.SysSet.ConfigData.GeteValue<string>(D9.Model.ConfigKey.Ppt2Name, "属性二");
            Context["PropertyM"] = D9.BLL.SysSet.ConfigData.GeteValue<int>(D9.Model.ConfigKey.PropertyM, 0) == 1;
            Context["FilterReport"] = true;

            // With ClickFlag, QueryFlag is false, the grid uses the full client width and the
            // opening balance is loaded at once. Without it, QueryFlag is true, the grid is 265
            // narrower and no balance is shown.
            if (pageParams.ContainsKey("ClickFlag"))
            {
                HashObject param = new HashObject();
                // BeginDate is copied into BillStartDate because that is the key GetBeforeBalance
                // reads. When absent, it defaults to the first of the current month.
                param["BillStartDate"] = pageParams.GetValue("BeginDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1));
                param["BTypeID"] = pageParams.GetValue("BTypeID", -1);
                Context["QueryFlag"] = false;
                Context["GridWidth"] = Context.GetClientWidth(1000);
                // The balance is also kept in pageParams, which DataSource hands to
                // GridSpPagerSource. The detail callback reads BeforeBalance from its param as the
                // starting point of the running total.
                pageParams["BeforeBalance"] = GetBeforeBalance(param);
                // A balance of zero is shown as an empty string rather than 0.
                Context["BeforeBalance"] = pageParams.GetValue("BeforeBalance", 0.0) == 0 ? "" : pageParams["BeforeBalance"];
            }
            else
            {
                Context["QueryFlag"] = true;
                Context["GridWidth"] = Context.GetClientWidth(1000) - 265;
                Context["BeforeBalance"] = null;
            }
        }
        /// <summary>
        /// 绑定需要授权的模块的功能权限
        /// </summary>
        /// <returns></returns>
        protected override List<int> GetConfigModuleID()
        {
            return new List<int> {40031};
        }

        /// <summary>
        /// 绑定功能菜单ID
        /// </summary>
        /// <returns></returns>
        protected override int GetMenuId()
        {
            return 3514;
        }

        /// <summary>
        /// 修改是否对冲标志
        /// </summary>
        [WebMethod]
        public void ChangeIsReconciled(IHashObject obj)
        {
            // The Task is opened on ConnectionString() and disposed by the using block. Every key
            // missing from obj is sent as 0.
            using (Task task = new Task(ConnectionString()))
            {
                task.AddParameter("@BillTypeID", obj.GetValue("BillTypeID", 0));
                task.AddParameter("@BillNo", obj.GetValue("BillNo", 0));
                task.AddParameter("@IsReconciled", obj.GetValue("IsReconciled", 0));
                task.AddParameter("@GoodsID", obj.GetValue("GoodsID", 0));
                task.AddParameter("@FinanceID", obj.GetValue("FinanceID", 0));
                task.AddParameter("@BtypeID", obj.GetValue("BtypeID", 0));
                task.AddParameter("@Ppt1ID", obj.GetValue("Ppt1ID", 0));
                task.AddParameter("@Ppt2ID", obj.GetValue("Ppt2ID", 0));
                task.ExecuteNonQueryProcedure("UP_PD_ChangeIsReconciled");
            }
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // The first callback only reports whether ClickFlag is among the parameters.
            return new GridSpPagerSource(pageParams, (param, task) => { return param.ContainsKey("ClickFlag"); }, (param, task) =>
            {
                #region 明细    
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                task.CommandTimeout = 1000;
                task.AddParameter("@pageNo", param.GetValue("PageNo", 1));
                task.AddParameter("@pageSize", param.GetValue("PageSize", 15));
                task.AddParameter("@BeginDate", param.GetValue("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString()));
                task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date.ToString()));
                // BTypeID -1 is sent when no unit has been given.
                task.AddParameter("@BTypeID", param.GetValue("BTypeID", -1));
                task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                task.AddParameter("@ShowDZ", param.GetValue("ShowDZ", 0));
                // The ShowRed key feeds the @RedFlag parameter.
                task.AddParameter("@RedFlag", param.GetValue("ShowRed", 0));
                task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));
                // DZType.单据对账, which is also the default, uses the bill procedure. Any other
                // DZType value, including 单据明细对账, uses the goods procedure.
                string procName = (param.GetValue("DZType", (int)DZType.单据对账) == (int)DZType.单据对账 ? "UP_PD_QueryBillWLDZ" : "UP_PD_QueryGoodsWLDZ");
                // Only the first returned table is used.
                DataTable[] sumDt = task.ExecuteProcedureEx(procName);
                // Without BeforeBalance, the running total starts at 0.
                decimal beforeTotal = param.GetValue("BeforeBalance", 0m);
                decimal total = beforeTotal;
                var first = true;
                // Total and DzFlag are added to the result table so the loop can fill them row by
                // row. Total takes the decimal type of the running sum.
                sumDt[0].Columns.Add("Total", total.GetType());
                sumDt[0].Columns.Add("DzFlag");
                foreach (DataRow dr in sumDt[0].Rows)
                {
                    // The first row's befortotal is added once, before that row's own movement, so
                    // the balance starts from BeforeBalance plus that value.
                    if (first)
                    {
                        total += Convert.ToDecimal(dr["befortotal"]); 
                        first = false;
                    }
                    // Example: BeforeBalance 100, first-row befortotal 20, DTotal 50 and JTotal 30
                    // give 100+20+50-30 = 140. A second row with DTotal 0 and JTotal 140 gives 0,
                    // which is stored as DBNull. The sum restarts on every call of this callback.
                    total = total + Convert.ToDecimal(dr["DTotal"].ToString()) - Convert.ToDecimal(dr["JTotal"].ToString());
                    if (total == 0) dr["Total"] = DBNull.Value;
                    else dr["Total"] = Convert.ToDecimal(total);
                    // DzFlag is filled only for DZType.单据明细对账: a check mark when IsReconciled is
                    // 1, empty otherwise. The int cast needs IsReconciled to hold a non-null int.
                    if (param.GetValue("DZType", (int)DZType.单据对账) == (int)DZType.单据明细对账)
                    {
                        dr["DzFlag"] = (int)(dr["IsReconciled"]) == 1 ? "√" : "";
                    }
                }

                result.Data = sumDt[0];
                return result;
                #endregion
            }, (param, task) => {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                HashObject yh = new HashObject();
                task.AddParameter("@BeginDate", param.GetValue("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString()));
                task.AddParameter("@EndDate", param.GetValue("BillEndDate", DateTime.Now.Date.ToString()));
                task.AddParameter("@BTypeID", param.GetValue("BTypeID", -1));
                task.AddParameter("@DeptID", param.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", param.GetValue("ElyID", ""));
                task.AddParameter("@ShowDZ", param.GetValue("ShowDZ", 0));
                task.AddParameter("@RedFlag", param.GetValue("ShowRed", 0));
                task.AddParameter("@IsHistory", param.GetValue("IsHistory", 0));
                // The sum procedure is chosen by the same DZType rule as the detail callback.
                string procName = (param.GetValue("DZType", (int)DZType.单据对账) == (int)DZType.单据对账 ? "UP_PD_QueryWLDZSum" : "UP_PD_GoodsWLDZSum");
                DataTable dt = task.ExecuteProcedure(procName);
                // qty is added only for DZType.单据明细对账, and only in that case does the sum table
                // need a Qty column.
                if (param.GetValue("DZType", (int)DZType.单据对账) == (int)DZType.单据明细对账)
                {
                    yh.Add("qty", dt.Rows[0]["Qty"]);
                }

                // Only the first row is read, so the sum procedure must return at least one row.
                yh.Add("JTotal", dt.Rows[0]["JTotal"]);
                yh.Add("DTotal", dt.Rows[0]["DTotal"]);

                // Each user-defined number total is copied when the procedure returns that column
                // and set to an empty string otherwise, so the result always holds all twenty
                // keys.
                yh["IndexNumberDefined1"] = (dt.Columns.Contains("IndexNumberDefined1") ? dt.Rows[0]["IndexNumberDefined1"] : "");
                yh["IndexNumberDefined2"] = (dt.Columns.Contains("IndexNumberDefined2") ? dt.Rows[0]["IndexNumberDefined2"] : "");
                yh["IndexNumberDefined3"] = (dt.Columns.Contains("IndexNumberDefined3") ? dt.Rows[0]["IndexNumberDefined3"] : "");
                yh["IndexNumberDefined4"] = (dt.Columns.Contains("IndexNumberDefined4") ? dt.Rows[0]["IndexNumberDefined4"] : "");
                yh["IndexNumberDefined5"] = (dt.Columns.Contains("IndexNumberDefined5") ? dt.Rows[0]["IndexNumberDefined5"] : "");
                yh["IndexNumberDefined6"] = (dt.Columns.Contains("IndexNumberDefined6") ? dt.Rows[0]["IndexNumberDefined6"] : "");
                yh["IndexNumberDefined7"] = (dt.Columns.Contains("IndexNumberDefined7") ? dt.Rows[0]["IndexNumberDefined7"] : "");
                yh["IndexNumberDefined8"] = (dt.Columns.Contains("IndexNumberDefined8") ? dt.Rows[0]["IndexNumberDefined8"] : "");
                yh["IndexNumberDefined9"] = (dt.Columns.Contains("IndexNumberDefined9") ? dt.Rows[0]["IndexNumberDefined9"] : "");
                yh["IndexNumberDefined10"] = (dt.Columns.Contains("IndexNumberDefined10") ? dt.Rows[0]["IndexNumberDefined10"] : "");

                yh["DetailNumberDefined1"] = (dt.Columns.Contains("DetailNumberDefined1") ? dt.Rows[0]["DetailNumberDefined1"] : "");
                yh["DetailNumberDefined2"] = (dt.Columns.Contains("DetailNumberDefined2") ? dt.Rows[0]["DetailNumberDefined2"] : "");
                yh["DetailNumberDefined3"] = (dt.Columns.Contains("DetailNumberDefined3") ? dt.Rows[0]["DetailNumberDefined3"] : "");
                yh["DetailNumberDefined4"] = (dt.Columns.Contains("DetailNumberDefined4") ? dt.Rows[0]["DetailNumberDefined4"] : "");
                yh["DetailNumberDefined5"] = (dt.Columns.Contains("DetailNumberDefined5") ? dt.Rows[0]["DetailNumberDefined5"] : "");
                yh["DetailNumberDefined6"] = (dt.Columns.Contains("DetailNumberDefined6") ? dt.Rows[0]["DetailNumberDefined6"] : "");
                yh["DetailNumberDefined7"] = (dt.Columns.Contains("DetailNumberDefined7") ? dt.Rows[0]["DetailNumberDefined7"] : "");
                yh["DetailNumberDefined8"] = (dt.Columns.Contains("DetailNumberDefined8") ? dt.Rows[0]["DetailNumberDefined8"] : "");
                yh["DetailNumberDefined9"] = (dt.Columns.Contains("DetailNumberDefined9") ? dt.Rows[0]["DetailNumberDefined9"] : "");
                yh["DetailNumberDefined10"] = (dt.Columns.Contains("DetailNumberDefined10") ? dt.Rows[0]["DetailNumberDefined10"] : "");
                return yh;
            });
        }
        /// <summary>
        /// 取往来单位的期初余额
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public double GetBeforeBalance(IHashObject Obj)
        {
            using (Task task = new Task(ConnectionString()))
            {

                // BillStartDate falls back to the first of the current month, as text.
                task.AddParameter("@BeginDate", Obj.GetValue("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString()));
                task.AddParameter("@BTypeID", Obj.GetValue("BTypeID", -1));
                // @IsHistory is always 1, whatever Obj contains.
                task.AddParameter("@IsHistory", 1);
                DataTable dt = task.ExecuteProcedure("UP_PD_WLDZBeforeBalance");
                return Convert.ToDouble(dt.Rows[0]["total"]);
            }
        }

        [WebMethod]
        public DataTable GetJDTotal(IHashObject Obj)
        {
            using (Task task = new Task(ConnectionString()))
            {
                task.AddParameter("@BeginDate", Obj.GetValue("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString()));
                task.AddParameter("@EndDate", Obj.GetValue("BillEndDate", DateTime.Now.Date.ToString()));
                task.AddParameter("@BTypeID", Obj.GetValue("BTypeID", -1));
                task.AddParameter("@DeptID", Obj.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", Obj.GetValue("ElyID", ""));
                task.AddParameter("@ShowDZ", Obj.GetValue("ShowDZ", 0));
                task.AddParameter("@RedFlag", Obj.GetValue("ShowRed", 0));
                task.AddParameter("@IsHistory", Obj.GetValue("IsHistory", 0));
                // Unlike DataSource, this picks the goods sum procedure only for DZType.单据明细对账
                // with ShowDZ nonzero. Every other combination uses UP_PD_QueryWLDZSum.
                string procName = (Obj.GetValue("DZType", (int)DZType.单据对账) == (int)DZType.单据明细对账 && Obj.GetValue("ShowDZ", 0)!=0) ? "UP_PD_GoodsWLDZSum" : "UP_PD_QueryWLDZSum";
                // The whole table is returned to the caller as is.
                return task.ExecuteProcedure(procName);
            }
        }

        public override void InitializeQuery(Task task)
        {

        }

        /// <summary>
        /// 定制查询块
        /// </summary>
        /// <returns></returns>
        public override IHashObject GetSysPlan()
        {
            HashObject result = new HashObject();
            // The default range runs from the first of the month to the current time, not
            // midnight, and uses bill-level reconciliation with ShowDZ off.
            result["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            result["BillEndDate"] = DateTime.Now;
            result["DateType"] = 0;
            result["DZType"]   = (int)DZType.单据对账;
            result["ShowDZ"]   = 0;
            //从往来账查明细带出的条件
            if (pageParams.ContainsKey("ClickFlag"))
            {
                // BTypeID defaults to -1, as in DataSource. A missing BeginDate or EndDate becomes
                // an empty string, replacing the month defaults set above.
                result["BTypeID"] = pageParams.GetValue("BTypeID", -1);
                result["BTypeName"] = pageParams.GetValue("BTypeName", "");
                result["BillStartDate"] = pageParams.GetValue("BeginDate", "");
                result["BillEndDate"] = pageParams.GetValue("EndDate", "");
            }
            return result;
        }
    }
}
