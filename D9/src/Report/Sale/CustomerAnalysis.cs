/*
 * Serves a customer analysis report that sets a current period against a historical period, plus
 * two Ajax methods that write back to dbo.BD_Btype. DataSource gives GridSpPagerSource three
 * delegates. One reads IsContinueFirst, one runs UP_PD_QueryCustomerAnalysis for the page of rows,
 * and one runs UP_PD_QueryCustomerAnalysisSum for the totals; the two query delegates are built
 * from the same query parameters. Initialize fills page Context flags. One of them,
 * IsShowUpdateAlertDays, comes from limit key 1330710, the same key UpdateAlertDays checks before
 * writing. UpdateAlertDays and UpdateLastSalesDay each filter the posted rows, build one SQL
 * batch, run it in a single call and report the outcome in an IResultData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Script;
using Galbenia.Task;
using D9.BLL;
using Galbenia.Web.Ajax;
using System.Web.UI;

namespace D9.Report.Sale
{
    /// <summary>
    /// 客户分析
    /// 存储过程:
    /// [D9].[dbo].[UP_PD_QueryCustomerAnalysis] 
    /// [D9].[dbo].[UP_PD_QueryCustomerAnalysisSum]
    /// </summary>
    public class CustomerAnalysis : ReportParent
    {
        /// <summary>
        /// 更新提醒天数
        /// </summary>
        /// <param name="list"></param>
        /// <param name="adddays"></param>
        /// <param name="type">1-按原设置提醒天数更新，2-按原设置提醒天数增加adddays更新</param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Interface.Model.IResultData UpdateAlertDays(List<IHashObject> list, int adddays, int type)
        {
            // The result object comes from the StructureMap container, and every exit of this
            // method returns this same object.
            Interface.Model.IResultData re = StructureMap.ObjectFactory.GetInstance<Interface.Model.IResultData>();
            // Without limit 1330710 the method returns at once, before any database work, with the
            // result object as the container created it; IsSuccess and Msg are not set on this
            // path.
            if (!BLL.Login.OperatorLimit.GetLimit(1330710))
            {
                return re;
            }
            try
            {
                // Only rows whose IntervalDays is present and above zero are written; rows with a
                // null, zero or negative value are skipped and keep their stored AlertDays.
                var reList = list.FindAll(a => a["IntervalDays"] != null && a.GetValue<int>("IntervalDays") > 0);//客户管理中发生业务到提醒天数
                // With nothing to write the call still counts as success, and Msg reports "0" in
                // the same count format as the normal path.
                if (reList.Count == 0)
                {
                    re.IsSuccess = true;
                    re.Msg = "0";
                    return re;
                }
                // Each selected row appends one UPDATE statement to this string, so all rows reach
                // the database together in one batch.
                string strSql = "";
                int result = 0;
                using (DbHelper h = new DbHelper(SessionManager.ConnectionString))
                {
                    foreach (var p in reList)
                    {
                        // A row without BTypeID falls back to 0 as the key.
                        int intervaldays = p.GetValue<int>("IntervalDays", 0);
                        int btypeid = p.GetValue<int>("BTypeID", 0);
                        // Type 2 shifts each row by adddays: IntervalDays 30 with adddays 5 stores
                        // 35. Any other type value stores IntervalDays unchanged and ignores
                        // adddays.
                        if (type == 2)
                            intervaldays += adddays;
                        // Both formatted values are ints, so the statement text receives only
                        // digits and a possible minus sign.
                        strSql += string.Format(" UPDATE dbo.BD_Btype SET AlertDays={0} WHERE BTypeID={1} ", intervaldays, btypeid);
                    }
                    // The whole batch runs in one execution, and the value it returns is sent back
                    // to the caller as text in Msg.
                    result = h.ExecuteNonQuerySQL(strSql);
                }
                re.IsSuccess = true;
                re.Msg = result.ToString();
            }
            catch (Exception ex)
            {
                // Any exception from reading the rows or running the batch becomes IsSuccess false
                // with the exception message, so the Ajax caller gets a result object instead of
                // an error.
                re.IsSuccess = false;
                re.Msg = ex.Message;
            }
            return re;
        }

        /// <summary>
        /// 更新最后交易日期
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public Interface.Model.IResultData UpdateLastSalesDay(List<IHashObject> list)
        {
            Interface.Model.IResultData re = StructureMap.ObjectFactory.GetInstance<Interface.Model.IResultData>();
            try
            {
                // Rows with a null or empty LastTradingDay are dropped, so blank values never
                // overwrite the stored LastSalesDay.
                var reList = list.FindAll(a => a["LastTradingDay"] != null && a.GetValue<string>("LastTradingDay") != string.Empty);
                if (reList.Count == 0)
                {
                    // With no dates to write, IsSuccess is true and Msg is left as the container
                    // set it, whereas UpdateAlertDays sends "0" in the same case.
                    re.IsSuccess = true;
                    return re;
                }
                string strSql = "";
                int result = 0;
                using (DbHelper h = new DbHelper(SessionManager.ConnectionString))
                {
                    // index numbers the parameters so each statement in the shared batch binds its
                    // own date: the first row uses @LastSalesDay0, the second @LastSalesDay1, and
                    // so on.
                    int index = 0;
                    foreach (var p in reList)
                    {
                        string lastsalesday = p.GetValue<string>("LastTradingDay", "");
                        int btypeid = p.GetValue<int>("BTypeID", 0);
                        // The date travels as a parameter, while the int BTypeID is written into
                        // the statement text.
                        strSql += string.Format(" UPDATE dbo.BD_Btype SET LastSalesDay=@LastSalesDay{0} WHERE BTypeID={1} ", index, btypeid);
                        // This parameter name must match the placeholder formatted into the
                        // statement just above with the same index.
                        h.AddParameter("@LastSalesDay" + index, lastsalesday);
                        index++;
                    }
                    // All statements and all their parameters run in one execution on the same
                    // DbHelper.
                    result = h.ExecuteNonQuerySQL(strSql);
                }
                re.IsSuccess = true;
                re.Msg = result.ToString();
            }
            catch (Exception ex)
            {
                // Failures return IsSuccess false with the exception message.
                re.IsSuccess = false;
                re.Msg = ex.Message;
            }
            return re;
        }

        /// <summary>
        /// 数据源
        /// </summary>
        /// <param name="conString"></param>
        /// <returns></returns>
        public override IPagerDataSource DataSource(string conString)
        {
            // The two query delegates below add identical parameter lists. A filter added to one
            // must also be added to the other, or the totals will stop matching the grid rows.
            return new BLL.GridSpPagerSource(pageParams, (re, task) =>
            {
                // Returns IsContinueFirst from the object the pager source passes in, or false
                // when it is absent.
                return re.GetValue<bool>("IsContinueFirst", false);
            }, (queryParam, task) =>
            {
                // Each date arrives as date-only text, and appending 00:00:00 or 23:59:59 widens
                // it to the whole day. The defaults run from the first day of the current month to
                // today, formatted yyyy-MM-dd before the time is added. Text that already carries
                // a time would make Convert.ToDateTime throw.
                DateTime StratTime = Convert.ToDateTime(queryParam.GetValue<string>("StratTime", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")).ToString() + " 00:00:00");//当前开始时间默认本月月初
                DateTime EndTime = Convert.ToDateTime(queryParam.GetValue<string>("EndTime", Utils.GetCruDate().ToString("yyyy-MM-dd")).ToString() + " 23:59:59");//当前结束时间默认今日
                // The historical range is read and defaulted the same way as the current range,
                // but independently of it.
                DateTime HisStratTime = Convert.ToDateTime(queryParam.GetValue<string>("HisStratTime", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")).ToString() + " 00:00:00");//历史开始时间默认本月月初
                DateTime HisEndTime = Convert.ToDateTime(queryParam.GetValue<string>("HisEndTime", Utils.GetCruDate().ToString("yyyy-MM-dd")).ToString() + " 23:59:59");//历史结束时间默认今日
                var re = StructureMap.ObjectFactory.GetInstance<Interface.Model.IResultData>();
                // Paging defaults to page 1 with 15 rows.
                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                task.AddParameter("@StratTime", StratTime);
                task.AddParameter("@EndTime", EndTime);
                task.AddParameter("@HisStratTime", HisStratTime);
                task.AddParameter("@HisEndTime", HisEndTime);
                // Id filters are passed through as text, with an empty string when not given.
                task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", ""));
                task.AddParameter("@ElyID", queryParam.GetValue<string>("ElyID", ""));
                task.AddParameter("@DeptID", queryParam.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID2", queryParam.GetValue<string>("ElyID2", ""));
                task.AddParameter("@WhsID", queryParam.GetValue<string>("WhsID", ""));
                task.AddParameter("@Summary", queryParam.GetValue<string>("Summary", ""));
                task.AddParameter("@SummaryMatch", queryParam.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Description", queryParam.GetValue<string>("Description", ""));
                task.AddParameter("@DescriptionMatch", queryParam.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@OrderType", queryParam.GetValue<int>("OrderType", 1));
                task.AddParameter("@Order", queryParam.GetValue<int>("Order", 2));
                task.AddParameter("@IdleDay", queryParam.GetValue<int>("IdleDay", 0));
                task.AddParameter("@IdleDaysMatch", queryParam.GetValue<int>("IdleDaysMatch", 0));
                task.AddParameter("@IsIdleDays", queryParam.GetValue<int>("IsIdleDays", 0));
                task.AddParameter("@IsIdleAlertDays", queryParam.GetValue<int>("IsIdleAlertDays", 0));
                task.AddParameter("@IsRecords", queryParam.GetValue<int>("IsRecords", 1));
                // The operator id comes from the session, not from the posted parameters.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                // The returned table becomes the grid rows through re.Data.
                DataTable dt = task.ExecuteProcedure("UP_PD_QueryCustomerAnalysis");
                re.Data = dt;
                return re;
            }, (queryParam, task) =>
            {
                // Uses the same date handling as the row query, so both procedures see identical
                // ranges.
                DateTime StratTime = Convert.ToDateTime(queryParam.GetValue<string>("StratTime", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")).ToString() + " 00:00:00");//当前开始时间默认本月月初
                DateTime EndTime = Convert.ToDateTime(queryParam.GetValue<string>("EndTime", Utils.GetCruDate().ToString("yyyy-MM-dd")).ToString() + " 23:59:59");//当前结束时间默认今日
                DateTime HisStratTime = Convert.ToDateTime(queryParam.GetValue<string>("HisStratTime", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")).ToString() + " 00:00:00");//历史开始时间默认本月月初
                DateTime HisEndTime = Convert.ToDateTime(queryParam.GetValue<string>("HisEndTime", Utils.GetCruDate().ToString("yyyy-MM-dd")).ToString() + " 23:59:59");//历史结束时间默认今日
                // Totals go into a plain hash keyed by name, and it stays empty if the procedure
                // returns no rows.
                IHashObject re = new HashObject();
                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                task.AddParameter("@StratTime", StratTime);
                task.AddParameter("@EndTime", EndTime);
                task.AddParameter("@HisStratTime", HisStratTime);
                task.AddParameter("@HisEndTime", HisEndTime);
                task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", ""));
                task.AddParameter("@ElyID", queryParam.GetValue<string>("ElyID", ""));
                task.AddParameter("@DeptID", queryParam.GetValue<string>("DeptID", ""));
                task.AddParameter("@ElyID2", queryParam.GetValue<string>("ElyID2", ""));
                task.AddParameter("@WhsID", queryParam.GetValue<string>("WhsID", ""));
                task.AddParameter("@Summary", queryParam.GetValue<string>("Summary", ""));
                task.AddParameter("@SummaryMatch", queryParam.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Description", queryParam.GetValue<string>("Description", ""));
                task.AddParameter("@DescriptionMatch", queryParam.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@OrderType", queryParam.GetValue<int>("OrderType", 1));
                task.AddParameter("@Order", queryParam.GetValue<int>("Order", 2));
                task.AddParameter("@IdleDay", queryParam.GetValue<int>("IdleDay", 0));
                task.AddParameter("@IdleDaysMatch", queryParam.GetValue<int>("IdleDaysMatch", 0));
                task.AddParameter("@IsIdleDays", queryParam.GetValue<int>("IsIdleDays", 0));
                task.AddParameter("@IsIdleAlertDays", queryParam.GetValue<int>("IsIdleAlertDays", 0));
                task.AddParameter("@IsRecords", queryParam.GetValue<int>("IsRecords", 1));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                DataTable dt = task.ExecuteProcedure("UP_PD_QueryCustomerAnalysisSum");
                // Only the first row of the sum result is read.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Each amount follows the same steps. An empty cell, including a DBNull whose
                    // text is empty, is replaced by 0 and written back into the row. The value is
                    // then formatted with N2 and parsed back to a decimal, which rounds it to two
                    // places: 1234.567 becomes "1,234.57", then 1234.57. decimal.Parse accepts the
                    // group separator that N2 inserts.
                    re["CurrentSales"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["CurrentSales"] = (string.IsNullOrEmpty(dt.Rows[0]["CurrentSales"].ToString()) ? 0 : dt.Rows[0]["CurrentSales"])));
                    re["CurrentRetSales"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["CurrentRetSales"] = (string.IsNullOrEmpty(dt.Rows[0]["CurrentRetSales"].ToString()) ? 0 : dt.Rows[0]["CurrentRetSales"])));
                    re["CurrentActualSale"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["CurrentActualSale"] = (string.IsNullOrEmpty(dt.Rows[0]["CurrentActualSale"].ToString()) ? 0 : dt.Rows[0]["CurrentActualSale"])));
                    re["CurrentActualCost"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["CurrentActualCost"] = (string.IsNullOrEmpty(dt.Rows[0]["CurrentActualCost"].ToString()) ? 0 : dt.Rows[0]["CurrentActualCost"])));
                    re["CurrentActualGrossProfit"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["CurrentActualGrossProfit"] = (string.IsNullOrEmpty(dt.Rows[0]["CurrentActualGrossProfit"].ToString()) ? 0 : dt.Rows[0]["CurrentActualGrossProfit"])));
                    // The margin is read from the CurrentActualGrossMarginSum column but stored
                    // under the key CurrentActualGrossMargin.
                    re["CurrentActualGrossMargin"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["CurrentActualGrossMarginSum"] = (string.IsNullOrEmpty(dt.Rows[0]["CurrentActualGrossMarginSum"].ToString()) ? 0 : dt.Rows[0]["CurrentActualGrossMarginSum"])));
                    // Quantities skip the N2 round trip; after the empty check they keep the
                    // cell's own value and type.
                    re["CurrentSaleQty"] = dt.Rows[0]["CurrentSaleQty"] = (string.IsNullOrEmpty(dt.Rows[0]["CurrentSaleQty"].ToString()) ? 0 : dt.Rows[0]["CurrentSaleQty"]);
                    re["CurrentRetQty"] = dt.Rows[0]["CurrentRetQty"] = (string.IsNullOrEmpty(dt.Rows[0]["CurrentRetQty"].ToString()) ? 0 : dt.Rows[0]["CurrentRetQty"]);
                    re["CurrentActualQty"] = dt.Rows[0]["CurrentActualQty"] = (string.IsNullOrEmpty(dt.Rows[0]["CurrentActualQty"].ToString()) ? 0 : dt.Rows[0]["CurrentActualQty"]);

                    // The history totals repeat the current block column for column, using the
                    // History prefix.
                    re["HistorySales"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["HistorySales"] = (string.IsNullOrEmpty(dt.Rows[0]["HistorySales"].ToString()) ? 0 : dt.Rows[0]["HistorySales"])));
                    re["HistoryRetSales"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["HistoryRetSales"] = (string.IsNullOrEmpty(dt.Rows[0]["HistoryRetSales"].ToString()) ? 0 : dt.Rows[0]["HistoryRetSales"])));
                    re["HistoryActualSale"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["HistoryActualSale"] = (string.IsNullOrEmpty(dt.Rows[0]["HistoryActualSale"].ToString()) ? 0 : dt.Rows[0]["HistoryActualSale"])));
                    re["HistoryActualCost"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["HistoryActualCost"] = (string.IsNullOrEmpty(dt.Rows[0]["HistoryActualCost"].ToString()) ? 0 : dt.Rows[0]["HistoryActualCost"])));
                    re["HistoryActualGrossProfit"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["HistoryActualGrossProfit"] = (string.IsNullOrEmpty(dt.Rows[0]["HistoryActualGrossProfit"].ToString()) ? 0 : dt.Rows[0]["HistoryActualGrossProfit"])));
                    // As with the current margin, the Sum column is stored under a key without
                    // that suffix.
                    re["HistoryActualGrossMargin"] = decimal.Parse(string.Format("{0:N2}", dt.Rows[0]["HistoryActualGrossMarginSum"] = (string.IsNullOrEmpty(dt.Rows[0]["HistoryActualGrossMarginSum"].ToString()) ? 0 : dt.Rows[0]["HistoryActualGrossMarginSum"])));
                    re["HistorySaleQty"] = dt.Rows[0]["HistorySaleQty"] = (string.IsNullOrEmpty(dt.Rows[0]["HistorySaleQty"].ToString()) ? 0 : dt.Rows[0]["HistorySaleQty"]);
                    re["HistoryRetQty"] = dt.Rows[0]["HistoryRetQty"] = (string.IsNullOrEmpty(dt.Rows[0]["HistoryRetQty"].ToString()) ? 0 : dt.Rows[0]["HistoryRetQty"]);
                    re["HistoryActualQty"] = dt.Rows[0]["HistoryActualQty"] = (string.IsNullOrEmpty(dt.Rows[0]["HistoryActualQty"].ToString()) ? 0 : dt.Rows[0]["HistoryActualQty"]);
                }
                return re;
            });
        }

        /// <summary>
        /// 绑定页面
        /// </summary>
        private void BindContext()
        {
            // Cost columns are enabled for user id 1 or for an operator holding limit 1131610.
            bool _hasCost = D9.BLL.SessionManager.GetLoginUser().UserId == 1 || D9.BLL.Login.OperatorLimit.GetLimit(1131610);
            Context["CostText"] = _hasCost;
            //是否含有调整提醒天数的权限
            Context["IsShowUpdateAlertDays"] = D9.BLL.Login.OperatorLimit.GetLimit(1330710);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            BindContext();
            base.Initialize();
        }


        /// <summary>
        /// Left empty, so this report adds nothing to the context beyond what BindContext sets.
        /// </summary>
        public override void InitializeContext()
        {
        }

        /// <summary>
        /// Left empty, so no extra query setup is done.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }
        protected override int GetMenuId()
        {
            //客户分析
            return 1013;
        }

        /// <summary>
        /// 获取系统方案: the report has no system plan of its own.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }
    }
}
