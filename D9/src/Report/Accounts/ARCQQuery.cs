/*
 * Produces a per-customer outstanding balance report by calling UP_MF_ARCQQuery through a
 * GridSpPagerSource. The first delegate fetches one page of rows with @SumOrNot 0. The second
 * calls the same procedure with @SumOrNot 1 and turns the first returned row into six footer
 * totals. Unlike the receipt and payment summary, this totals query runs with no configuration
 * check. GetSysPlan supplies the default sort, PaidCircle and ShowARPNUM values that the delegates
 * read.
 */
using System;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Model;
using D9.BLL;
using D9.Interface.Model;


namespace D9.Report.Accounts
{
    /// <summary>
    /// C-Q客户未收款金额表
    /// </summary>
    [NeedLogin]
    public class ARCQQuery : ReportParent
    {
        /// <summary>
        /// 计算分页查询
        /// </summary>
        /// <param name="conString">数据库连接串</param>
        /// <returns>分页查询数据</returns>
        public override IPagerDataSource DataSource(string conString)
        {
            // The two delegates build identical parameter lists apart from @SumOrNot, so the page
            // and the totals share the same filters and sorting.
            return new GridSpPagerSource(pageParams, delegate(IHashObject queryParam, DbHelper task)
            {
                IResultData resultData = StructureMap.ObjectFactory.GetInstance<IResultData>();

                string order = queryParam.GetValue<string>("Order", string.Empty);
                // Desc is added only when OrderSeq equals OrderSeq.Desc and Order is not blank.
                // For example, "BTypeCode" sorted ascending yields "BTypeCode " with a trailing
                // space.
                string orderSeq = queryParam.GetValue<int>("OrderSeq", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order) ? "Desc" : string.Empty;
                string strOrder = string.Format("{0} {1}", order, orderSeq);

                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));
                task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", string.Empty));
                task.AddParameter("@BTypeTypeID", queryParam.GetValue<string>("BtypeTypeID", string.Empty));
                task.AddParameter("@AreaID", queryParam.GetValue<string>("AreaID", string.Empty));
                // PaidCircle defaults to 0 when absent. This report takes no date range, only the
                // BTypeID, BtypeTypeID and AreaID filters.
                task.AddParameter("@PaidCircle", queryParam.GetValue<int>("PaidCircle", 0));
                task.AddParameter("@OrderStr", strOrder);
                task.AddParameter("@ShowARPNUM", queryParam.GetValue<int>("ShowARPNUM", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@SumOrNot", 0);

                // The returned table becomes the result data as it is; no rows are changed
                // afterwards.
                resultData.Data = task.ExecuteProcedure("UP_MF_ARCQQuery");
                return resultData;
            }, delegate(IHashObject queryParam, DbHelper task)
            {
                HashObject sum = new HashObject();

                string order = queryParam.GetValue<string>("Order", string.Empty);
                string orderSeq = queryParam.GetValue<int>("OrderSeq", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order) ? "Desc" : string.Empty;
                string strOrder = string.Format("{0} {1}", order, orderSeq);

                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));
                task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", string.Empty));
                task.AddParameter("@BTypeTypeID", queryParam.GetValue<string>("BtypeTypeID", string.Empty));
                task.AddParameter("@AreaID", queryParam.GetValue<string>("AreaID", string.Empty));
                task.AddParameter("@PaidCircle", queryParam.GetValue<int>("PaidCircle", 0));
                task.AddParameter("@OrderStr", strOrder);
                task.AddParameter("@ShowARPNUM", queryParam.GetValue<int>("ShowARPNUM", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@SumOrNot", 1);

                // At least one row must come back with all six columns convertible to decimal, or
                // the indexing and conversions below throw.
                var tbl = task.ExecuteProcedure("UP_MF_ARCQQuery");

                // A zero total is stored as null, and a nonzero one keeps the original cell value.
                // Example: an ARBalance of 0 becomes null, while 300 stays 300.
                sum.Add("ARBalance", Convert.ToDecimal(tbl.Rows[0]["ARBalance"]) == 0 ? null : tbl.Rows[0]["ARBalance"]);
                sum.Add("APBalance", Convert.ToDecimal(tbl.Rows[0]["APBalance"]) == 0 ? null : tbl.Rows[0]["APBalance"]);
                sum.Add("BRBalance", Convert.ToDecimal(tbl.Rows[0]["BRBalance"]) == 0 ? null : tbl.Rows[0]["BRBalance"]);
                sum.Add("BPBalance", Convert.ToDecimal(tbl.Rows[0]["BPBalance"]) == 0 ? null : tbl.Rows[0]["BPBalance"]);
                sum.Add("Balance", Convert.ToDecimal(tbl.Rows[0]["Balance"]) == 0 ? null : tbl.Rows[0]["Balance"]);
                sum.Add("CQARBalance", Convert.ToDecimal(tbl.Rows[0]["CQARBalance"]) == 0 ? null : tbl.Rows[0]["CQARBalance"]);

                return sum;
            });
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        public override void InitializeContext()
        {
        }

        protected override int GetMenuId()
        {
            return 3549;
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
            // The default plan sorts by BTypeCode with OrderSeq 1, turns ShowARPNUM on and sets
            // PaidCircle to 0. It holds no dates because the query takes none.
            HashObject param = new HashObject
            {
                {"Order","BTypeCode"},
                {"OrderSeq",1},
                {"ShowARPNUM",true},
                {"PaidCircle",0}
            };
       
            return param;
        }
    }
}
