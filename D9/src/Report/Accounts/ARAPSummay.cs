/*
 * Lists receivable and payable balances summarized per trading unit, paged, from the
 * UP_MF_ARAPSummary procedure. The row query and the footer query send identical filter, grouping
 * and ordering parameters and differ only in @SumOrNot: 0 returns the page of rows and 1 returns a
 * single totals row. The footer query runs only when the ReportSum setting is on, the same flag
 * InitializeContext exposes as ShowFooter. BindLimit adds two drill-through permissions to the
 * page limits, and GetSysPlan supplies the default grouping and sort order that these queries
 * read.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.DAL;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
using System;
using System.Data;

namespace D9.Report.Accounts
{
    [NeedLogin]
    public class ARAPSummay : ReportParent
    {
        public override void InitializeContext()
        {
            Context["ShowFooter"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.ReportSum, false);
        }

        public override IPagerDataSource DataSource(string conString)
        {
            //调用存储过程
            return new GridSpPagerSource(pageParams, new QueryFun<IResultData>((queryParam, task) =>
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                string order = queryParam.GetValue<string>("Order", string.Empty);
                // Desc is appended only when OrderSeq equals Desc and an Order column is given.
                // BTypeCode with Desc gives "BTypeCode Desc", BTypeCode with Asc gives "BTypeCode
                // " and no Order at all gives a single space.
                string orderSeq = queryParam.GetValue<int>("OrderSeq", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order) ? "Desc" : string.Empty;
                string orderStr = string.Format("{0} {1}",order, orderSeq);
                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", string.Empty));
                task.AddParameter("@BTypeTypeID", queryParam.GetValue<string>("BtypeTypeID", string.Empty));
                task.AddParameter("@AreaID", queryParam.GetValue<string>("AreaID", string.Empty));
                task.AddParameter("@IsCurrentBalance", queryParam.GetValue<int>("IsCurrentBalance", 0));
                task.AddParameter("@SumParam",  queryParam.GetValue<int>("SumParam", 0));
                task.AddParameter("@SumLevel", queryParam.GetValue<int>("SumLevel", 0));
                task.AddParameter("@OrderStr", orderStr);
                // The operator ID comes from the session, not from the request parameters.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@SumOrNot", 0);
                result.IsSuccess = true;
                result.Data = task.ExecuteProcedure("UP_MF_ARAPSummary");
                return result;//数据库数据
            }), new QueryFun<IHashObject>((queryParam, task) =>
            {
                IHashObject gridTotal = new HashObject();
                // When ReportSum is off, the footer is an empty hash and the procedure is not
                // called.
                if (D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.ReportSum, false))
                {
                    string order = queryParam.GetValue<string>("Order", string.Empty);
                    string orderSeq = queryParam.GetValue<int>("OrderSeq", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order) ? "Desc" : string.Empty;
                    string orderStr = string.Format("{0} {1}", order, orderSeq);
                    task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", string.Empty));
                    task.AddParameter("@BTypeTypeID", queryParam.GetValue<string>("BtypeTypeID", string.Empty));
                    task.AddParameter("@AreaID", queryParam.GetValue<string>("AreaID", string.Empty));
                    task.AddParameter("@IsCurrentBalance", queryParam.GetValue<int>("IsCurrentBalance", 0));
                    task.AddParameter("@SumParam", queryParam.GetValue<int>("SumParam", 0));
                    task.AddParameter("@SumLevel", queryParam.GetValue<int>("SumLevel", 0));
                    task.AddParameter("@OrderStr", orderStr);
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    task.AddParameter("@SumOrNot", 1);
                    DataTable temp = task.ExecuteProcedure("UP_MF_ARAPSummary");
                    // Each total that equals zero is stored as null so the footer shows it blank.
                    // Row 0 is read directly, so the summary call is expected to return at least
                    // one row.
                    gridTotal.Add("ARBalance", Convert.ToDecimal(temp.Rows[0]["ARBalance"]) == decimal.Zero ? null : temp.Rows[0]["ARBalance"]);
                    gridTotal.Add("APBalance", Convert.ToDecimal(temp.Rows[0]["APBalance"]) == decimal.Zero ? null : temp.Rows[0]["APBalance"]);
                    gridTotal.Add("BRBalance", Convert.ToDecimal(temp.Rows[0]["BRBalance"]) == decimal.Zero ? null : temp.Rows[0]["BRBalance"]);
                    gridTotal.Add("BPBalance", Convert.ToDecimal(temp.Rows[0]["BPBalance"]) == decimal.Zero ? null : temp.Rows[0]["BPBalance"]);
                    gridTotal.Add("Balance", Convert.ToDecimal(temp.Rows[0]["Balance"]) == decimal.Zero ? null : temp.Rows[0]["Balance"]);
                }
                return gridTotal;
            }));
        }

        /// <summary>
        /// User ID 1 gets both permissions directly, and other users get them from OperatorLimit
        /// for the two listed IDs. The results are written both to Context and into the Limits hash
        /// that base.BindLimit filled, so the base call must run first.
        /// </summary>
        protected override void BindLimit()
        {
            base.BindLimit();
            IHashObject ls = (IHashObject)Context["Limits"];
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                Context["ARAPDetail"] = true;
                Context["WLDZ"] = true;
            }
            else
            {
                int[] limits = new int[] { 1620110, 1620310 };
                IHashObject limit = OperatorLimit.GetLimit(OperatorLimit.LimitKey.jurID, limits);
                Context["ARAPDetail"] = Convert.ToBoolean(limit["1620110"]);
                Context["WLDZ"] = Convert.ToBoolean(limit["1620310"]);
            }
            ls["ARAPDetail"] = Context["ARAPDetail"];
            ls["WLDZ"] = Context["WLDZ"];
            Context["Limits"] = ls;
        }

        protected override int GetMenuId()
        {
            return 3530;
        }

        public override void InitializeQuery(Task task)
        {
        }

        //获取方案设置的默认值
        public override IHashObject GetSysPlan()
        {
            // These defaults feed SumParam, SumLevel, Order and OrderSeq, which DataSource reads,
            // so the first load sorts ascending by BTypeCode.
            IHashObject obj = new HashObject();
            obj["SumParam"] = 1;//分类依据，往来单位
            obj["SumLevel"] = 6;//级次，单位编号
            obj["Order"] = "BTypeCode";
            obj["OrderSeq"] = (int)OrderSeq.Asc;//Asc
            return obj;
        }
    }
}
