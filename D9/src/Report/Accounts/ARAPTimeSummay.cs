/*
 * Builds the receipt and payment summary report over a date range. DataSource gives a
 * GridSpPagerSource two delegates. The first runs UP_MF_ARAPTimeSummary with @SumOrNot 0 to get
 * one page of rows. The second runs the same procedure with @SumOrNot 1 and turns its first row
 * into footer totals. The ReportSum configuration value sets Context["ShowFooter"] in
 * InitializeContext and also decides whether the totals query runs, so the footer and its data
 * agree. BindLimit adds two permission flags to the page context and to the Limits dictionary, and
 * GetSysPlan supplies default query values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;


namespace D9.Report.Accounts
{
    /// <summary>
    /// 收付款汇总表
    /// </summary>
    public class ARAPTimeSummay : ReportParent
    {
        /// <summary>
        /// 初始化界面上下文信息
        /// </summary>
        public override void InitializeContext()
        {
            //是否显示余额信息
            Context["ShowFooter"] = ConfigData.GeteValue(ConfigKey.ReportSum, false);
        }

        /// <summary>
        /// 计算分页查询
        /// </summary>
        /// <param name="conString">数据库连接串</param>
        /// <returns>分页查询数据</returns>
        public override IPagerDataSource DataSource(string conString)
        {
            // Both delegates read the same query keys and build the same parameter list, differing
            // only in @SumOrNot, so a parameter added to one must be added to the other or the
            // rows and totals will be filtered differently.
            return new GridSpPagerSource(pageParams, delegate(IHashObject queryParam, DbHelper task)
            {
                IResultData resultData = StructureMap.ObjectFactory.GetInstance<IResultData>();

                string order = queryParam.GetValue<string>("Order", string.Empty);
                // Desc is appended only when OrderSeq equals OrderSeq.Desc and Order is not blank.
                // Example: "BTypeCode" with Desc gives "BTypeCode Desc", any other OrderSeq gives
                // "BTypeCode " with a trailing space, and no Order gives a single space.
                string orderSeq = queryParam.GetValue<int>("OrderSeq", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order) ? "Desc" : string.Empty;
                string strOrder = string.Format("{0} {1}", order, orderSeq);

                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));
                // The default begin date is the first day of the current month: on day 17,
                // AddDays(-17 + 1) steps back 16 days to day 1. Dates are sent as strings from
                // DateTime.ToString, so their format follows the current culture.
                task.AddParameter("@BeginDate", queryParam.GetValue<string>("BeginDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                task.AddParameter("@EndDate", queryParam.GetValue<string>("EndDate", DateTime.Now.Date.ToString()));
                task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", string.Empty));
                // The key read here is "BtypeTypeID", which differs in case from the parameter
                // name.
                task.AddParameter("@BTypeTypeID", queryParam.GetValue<string>("BtypeTypeID", string.Empty));
                task.AddParameter("@AreaID", queryParam.GetValue<string>("AreaID", string.Empty));
                task.AddParameter("@IsCurrentBalance", queryParam.GetValue<int>("IsCurrentBalance", 0));
                task.AddParameter("@SumParam", queryParam.GetValue<int>("SumParam", 0));
                task.AddParameter("@SumLevel", queryParam.GetValue("SumLevel", 0));
                task.AddParameter("@OrderStr", strOrder);
                // The operator comes from the session rather than from the query, so the procedure
                // always receives the logged-in user whatever the query holds.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@SumOrNot", 0);

                // IsSuccess is set before the call; if ExecuteProcedure throws, the exception
                // leaves the delegate and no result is returned.
                resultData.IsSuccess = true;
                resultData.Data = task.ExecuteProcedure("UP_MF_ARAPTimeSummary");
                return resultData;
            }, delegate(IHashObject queryParam, DbHelper task)
            {
                HashObject sum = new HashObject();

                //判断是否显示截止日期余额信息
                if (ConfigData.GeteValue(ConfigKey.ReportSum, false))
                {
                    string order = queryParam.GetValue<string>("Order", string.Empty);
                    string orderSeq = queryParam.GetValue<int>("OrderSeq", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order) ? "Desc" : string.Empty;
                    string strOrder = string.Format("{0} {1}", order, orderSeq);

                    task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));
                    task.AddParameter("@BeginDate", queryParam.GetValue<string>("BeginDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                    task.AddParameter("@EndDate", queryParam.GetValue<string>("EndDate", DateTime.Now.Date.ToString()));
                    task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", string.Empty));
                    task.AddParameter("@BTypeTypeID", queryParam.GetValue<string>("BtypeTypeID", string.Empty));
                    task.AddParameter("@AreaID", queryParam.GetValue<string>("AreaID", string.Empty));
                    task.AddParameter("@IsCurrentBalance", queryParam.GetValue<int>("IsCurrentBalance", 0));
                    task.AddParameter("@SumParam", queryParam.GetValue<int>("SumParam", 0));
                    task.AddParameter("@SumLevel", queryParam.GetValue("SumLevel", 0));
                    task.AddParameter("@OrderStr", strOrder);
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    task.AddParameter("@SumOrNot", 1);

                    // The procedure must return at least one row, and every column read below must
                    // convert to decimal; otherwise Rows[0] or Convert.ToDecimal throws.
                    DataTable dt1 = task.ExecuteProcedure("UP_MF_ARAPTimeSummary");

                    // A total equal to zero is stored as null instead of 0, and a nonzero total
                    // keeps the original cell object rather than the converted decimal. Example:
                    // 0.00 becomes null, while 125.50 stays 125.50.
                    sum.Add("ARTotal", Convert.ToDecimal(dt1.Rows[0]["ARTotal"]) == 0 ? null : dt1.Rows[0]["ARTotal"]);
                    sum.Add("APTotal", Convert.ToDecimal(dt1.Rows[0]["APTotal"]) == 0 ? null : dt1.Rows[0]["APTotal"]);
                    sum.Add("BRTotal", Convert.ToDecimal(dt1.Rows[0]["BRTotal"]) == 0 ? null : dt1.Rows[0]["BRTotal"]);
                    sum.Add("BPTotal", Convert.ToDecimal(dt1.Rows[0]["BPTotal"]) == 0 ? null : dt1.Rows[0]["BPTotal"]);

                    sum.Add("ARAddTotal", Convert.ToDecimal(dt1.Rows[0]["ARAddTotal"]) == 0 ? null : dt1.Rows[0]["ARAddTotal"]);
                    sum.Add("ARMinusTotal", Convert.ToDecimal(dt1.Rows[0]["ARMinusTotal"]) == 0 ? null : dt1.Rows[0]["ARMinusTotal"]);
                    sum.Add("APAddTotal", Convert.ToDecimal(dt1.Rows[0]["APAddTotal"]) == 0 ? null : dt1.Rows[0]["APAddTotal"]);
                    sum.Add("APMinusTotal", Convert.ToDecimal(dt1.Rows[0]["APMinusTotal"]) == 0 ? null : dt1.Rows[0]["APMinusTotal"]);
                    sum.Add("BRAddTotal", Convert.ToDecimal(dt1.Rows[0]["BRAddTotal"]) == 0 ? null : dt1.Rows[0]["BRAddTotal"]);
                    sum.Add("BRMinusTotal", Convert.ToDecimal(dt1.Rows[0]["BRMinusTotal"]) == 0 ? null : dt1.Rows[0]["BRMinusTotal"]);
                    sum.Add("BPAddTotal", Convert.ToDecimal(dt1.Rows[0]["BPAddTotal"]) == 0 ? null : dt1.Rows[0]["BPAddTotal"]);
                    sum.Add("BPMinusTotal", Convert.ToDecimal(dt1.Rows[0]["BPMinusTotal"]) == 0 ? null : dt1.Rows[0]["BPMinusTotal"]);

                    sum.Add("ARBalance", Convert.ToDecimal(dt1.Rows[0]["ARBalance"]) == 0 ? null : dt1.Rows[0]["ARBalance"]);
                    sum.Add("APBalance", Convert.ToDecimal(dt1.Rows[0]["APBalance"]) == 0 ? null : dt1.Rows[0]["APBalance"]);
                    sum.Add("BRBalance", Convert.ToDecimal(dt1.Rows[0]["BRBalance"]) == 0 ? null : dt1.Rows[0]["BRBalance"]);
                    sum.Add("BPBalance", Convert.ToDecimal(dt1.Rows[0]["BPBalance"]) == 0 ? null : dt1.Rows[0]["BPBalance"]);
                    sum.Add("Balance", Convert.ToDecimal(dt1.Rows[0]["Balance"]) == 0 ? null : dt1.Rows[0]["Balance"]);
                }
                return sum;
            });
        }

        /// <summary>
        /// 权限控制
        /// </summary>
        protected override void BindLimit()
        {
            // The base call runs first so that Context["Limits"] already holds the dictionary this
            // method extends.
            base.BindLimit();
            IHashObject limits = (IHashObject)Context["Limits"];
            // User ID 1 skips the permission lookup and receives both flags as true.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                Context["ARAPDetail"] = true;
                Context["WLDZ"] = true;
            }
            else
            {
                int[] limitList = new int[] { 1620110, 1620310 };//收付款汇总表、往来对帐汇总表
                // Both limit IDs are fetched in one call and read back by their string form, with
                // each value passed through Convert.ToBoolean.
                var siteLimits = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, limitList);

                Context["ARAPDetail"] = Convert.ToBoolean(siteLimits["1620110"]);
                Context["WLDZ"] = Convert.ToBoolean(siteLimits["1620310"]);
            }
            ((IDictionary<string, object>)limits)["ARAPDetail"] = Context["ARAPDetail"];
            ((IDictionary<string, object>)limits)["WLDZ"] = Context["WLDZ"];
            // Both flags are written to the top-level context and to the Limits dictionary, and
            // the dictionary is then stored back under the same key.
            Context["Limits"] = limits;
        }

        protected override int GetMenuId()
        {
            return 3533;
        }

        /// <summary>
        /// 初始化查询
        /// </summary>
        /// <param name="task">Task实例</param>
        public override void InitializeQuery(Task task)
        {
        }

        /// <summary>
        /// 获取方案参数
        /// </summary>
        /// <returns>方案参数</returns>
        public override IHashObject GetSysPlan()
        {
            // The defaults cover the current month from its first day to today, sorted by
            // BTypeCode. SumParam 1 and SumLevel 6 are stored under the same keys the query
            // delegates read.
            HashObject result = new HashObject
            {
                {"BeginDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1)},
                {"EndDate", DateTime.Now.Date},
                {"SumParam", 1},
                {"SumLevel",6},
                {"Order","BTypeCode"},
                {"OrderSeq",1}
            };
       
            return result;
        }
    }
}
