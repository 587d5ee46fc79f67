/*
 * Pages through finance bill details from UP_MF_FinanceDetailsQuery, either as a direct query or
 * as a drill-down opened from another report. A drill-down puts its parameters in a nested hash
 * under the InParams key. GetTransferParams pulls that hash out unless CurrQuery is set, and both
 * queries merge it into the request before calling QueryData. QueryData serves three callers that
 * differ only in @isBeforeTotal: 0 for the page of rows, 2 for the footer totals and 1 for the
 * BeforeTotal web method. Whether InParams is present also decides the caption, the print button
 * and the left panel.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.Common;
using D9.DAL;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;

namespace D9.Report.Accounts
{
    /// <summary>
    /// 财务类单据查询
    /// </summary>
    [NeedLogin]
    public class FinanceDetailsQuery : ReportParent
    {
        public override void InitializeContext()
        {
            // VLeftPanel is true only when no InParams hash was passed in, that is, for a direct
            // query.
            Context["VLeftPanel"] = IsInParams(pageParams);
            Context["Title"] = FormCaption();
            Context["btPrint"] = FormPrint();
            // Extends the shared label style with extra right padding.
            Context["LabelStyle"] = D9Settings.LabelStyle + "*padding-right:12px !important;";
        }

        public override IHashObject GetSysPlan()
        {
            // Starts from the shared filter defaults, then sets OrderType 1 with ascending order.
            IHashObject queryData = utils.ReportFilterDataBind();
            queryData["OrderType"] = 1;
            queryData["OrderSeq"] = (int)OrderSeq.Asc;//Asc
            return queryData;
        }

        protected override List<int> GetConfigModuleID()
        {
            return new List<int>() { 40021 };
        }

        private string FormCaption()
        {
            // A drill-down can set its own Title inside InParams. Without one, and for direct
            // queries, the fixed caption is used.
            return !IsInParams(pageParams) ? pageParams.GetValue<IHashObject>(gotoPage).GetValue<string>("Title", "项目明细查询") : "项目明细查询";
        }

        private bool FormPrint()
        {
            // The print button shows only for a drill-down whose InParams has Print set to true.
            return !IsInParams(pageParams) && pageParams.GetValue<IHashObject>(gotoPage).GetValue<bool>("Print", false);
        }

        /// <summary>
        /// 判断是否不存在转入参数
        /// </summary>
        public bool IsInParams(IHashObject inParams)
        {
            // Returns true when the key is missing, so true means a direct query and false means a
            // drill-down.
            return !inParams.ContainsKey(gotoPage);
        }

        /// <summary>
        /// 所属滚动（向下级钻取）
        /// </summary>
        private static string gotoPage = "InParams";
        /// <summary>
        /// 得到滚动参数
        /// </summary>
        public static IHashObject GetTransferParams(IHashObject inParams)
        {
            // When CurrQuery is set, the drill-down values are not used at all. Without InParams,
            // an empty hash is returned as well.
            if (inParams.GetValue<bool>("CurrQuery", false))//当前查询，不使用转入参数
                return new HashObject();

            //默认可能存在的滚动过来的参数
            return inParams.GetValue<IHashObject>(gotoPage, new HashObject());
        }

        protected override int GetMenuId()
        {
            return 3519;
        }


        /// <summary>
        /// 查询存储过程
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, new ContinueFirstCheck((queryParams, db) =>
            {
                // The check returns true only when InParams is present.
                return queryParams.ContainsKey(gotoPage);
            }), new QueryFun<IResultData>((queryParams, db) =>
            {
                // Drill-down values are copied into queryParams before QueryData reads them, so
                // the nested filters reach the procedure.
                GetTransferParams(queryParams).CopyTo(queryParams);
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                result.IsSuccess = true;
                result.Data = QueryData(db, 0, queryParams);
                return result;
            }), new QueryFun<IHashObject>((queryParams, db) =>
            {
                GetTransferParams(queryParams).CopyTo(queryParams);
                IHashObject gridTotal = new HashObject();
                DataTable dt = QueryData(db, 2, queryParams);
                // A null result or an empty table leaves the footer empty. Otherwise row 0
                // supplies the two totals and any IndexNumberDefined columns, each blank when
                // absent.
                if (dt == null)
                {
                    return gridTotal;
                }
                if (dt.Rows.Count > 0)
                {
                    gridTotal["AddTotal"] = dt.Rows[0]["JSummaryTotal"];
                    gridTotal["MinusTotal"] = dt.Rows[0]["DSummaryTotal"];
                    gridTotal["IndexNumberDefined1"] = dt.Columns.Contains("IndexNumberDefined1") ? dt.Rows[0]["IndexNumberDefined1"] : "";
                    gridTotal["IndexNumberDefined2"] = dt.Columns.Contains("IndexNumberDefined2") ? dt.Rows[0]["IndexNumberDefined2"] : "";
                    gridTotal["IndexNumberDefined3"] = dt.Columns.Contains("IndexNumberDefined3") ? dt.Rows[0]["IndexNumberDefined3"] : "";
                    gridTotal["IndexNumberDefined4"] = dt.Columns.Contains("IndexNumberDefined4") ? dt.Rows[0]["IndexNumberDefined4"] : "";
                    gridTotal["IndexNumberDefined5"] = dt.Columns.Contains("IndexNumberDefined5") ? dt.Rows[0]["IndexNumberDefined5"] : "";
                    gridTotal["IndexNumberDefined6"] = dt.Columns.Contains("IndexNumberDefined6") ? dt.Rows[0]["IndexNumberDefined6"] : "";
                    gridTotal["IndexNumberDefined7"] = dt.Columns.Contains("IndexNumberDefined7") ? dt.Rows[0]["IndexNumberDefined7"] : "";
                    gridTotal["IndexNumberDefined8"] = dt.Columns.Contains("IndexNumberDefined8") ? dt.Rows[0]["IndexNumberDefined8"] : "";
                    gridTotal["IndexNumberDefined9"] = dt.Columns.Contains("IndexNumberDefined9") ? dt.Rows[0]["IndexNumberDefined9"] : "";
                    gridTotal["IndexNumberDefined10"] = dt.Columns.Contains("IndexNumberDefined10") ? dt.Rows[0]["IndexNumberDefined10"] : "";
                }
                return gridTotal;
            }));
        }

        /// <summary>
        /// Fills every procedure parameter from the hash, with defaults; the bill dates default to
        /// the first of the current month through the current time. The beforeTotal flag from the
        /// caller chooses what the procedure returns.
        /// </summary>
        private static DataTable QueryData(DbHelper task, int beforeTotal, IHashObject re)
        {
            task.FieldNameToLower = false;
            task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
            task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
            task.AddParameter("@BillStartDate", re.GetValue<DateTime>("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)));
            task.AddParameter("@BillEndDate", re.GetValue<DateTime>("BillEndDate", DateTime.Now));
            task.AddParameter("@BillTypeID", re.GetValue<string>("BillTypeID", "0"));
            int temp = 0;
            // FinanceID is converted only when it is non-blank, so an empty string becomes 0
            // rather than being converted.
            if (!string.IsNullOrWhiteSpace(re.GetValue<string>("FinanceID", "")))
            {
                temp = re.GetValue<Int32>("FinanceID", 0);
            }
            task.AddParameter("@FinanceID", temp);
            task.AddParameter("@BtypeID", re.GetValue<string>("BTypeID", ""));
            task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
            task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
            task.AddParameter("@ShowRed", re.GetValue<bool>("ShowRed", false));
            task.AddParameter("@OrderType", re.GetValue<int>("OrderType", 1));
            task.AddParameter("@OrderSeq", re.GetValue<int>("OrderSeq", 1));
            task.AddParameter("@isBeforeTotal", beforeTotal);
            task.AddParameter("@BtypeClassID", re.GetValue<int>("BtypeClassID", 0));
            task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
            task.AddParameter("@ExPay", re.GetValue<int>("ExPay", 0)); //表体减表头
            task.AddParameter("@OperatorID", SessionManager.UserID);
            task.AddParameter("@islimitf", re.GetValue<int>("islimitf", 1));
            return task.ExecuteProcedure("UP_MF_FinanceDetailsQuery");
        }

        public override void InitializeQuery(Task task)
        {}

        /// <summary>
        /// Runs the flag-1 query on its own connection and returns BeforeTotal from the first row,
        /// or zero when the result is null or has no rows.
        /// </summary>
        [WebMethod]
        public decimal BeforeTotal(IHashObject re)
        {
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                DataTable dt = QueryData(task, 1, re);
                if (dt == null)
                {
                    return decimal.Zero;
                }
                if (dt.Rows.Count > 0)
                {
                    return Convert.ToDecimal(dt.Rows[0]["BeforeTotal"]);
                }
                return decimal.Zero;
            }
        }
    }
}
