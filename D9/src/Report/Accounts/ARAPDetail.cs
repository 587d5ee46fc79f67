/*
 * Builds a reconciliation detail report for one trading unit over a date range, shown from either
 * the receivable or the payable side. InitializeContext reads the page parameters, picks the side
 * from RecDetail and stores it as DetailType, then calls GetBeforeBalance, which reads DetailType,
 * so that order must stay. The opening balances it computes are put into pageParams, and the row
 * query in DataSource reads them back to add running ABalance and BBalance columns to each page of
 * detail rows. A separate query returns the column totals for the footer.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using D9.BLL.Login;

namespace D9.Report.Accounts
{
    /// <summary>
    /// 往来对账明细表(应收或应付仅一方为往来单位时使用)
    /// </summary>
    [NeedLogin]
    public class ARAPDetail : ReportParent
    {
        /// <summary>
        /// StartDate and EndDate must be convertible to dates, because the DateRange text formats
        /// both of them.
        /// </summary>
        public override void InitializeContext()
        {
            IHashObject query = new Galbenia.Web.Script.HashObject();
            query["BTypeID"] = pageParams["BTypeID"];
            query["BTypeName"] = pageParams["BTypeName"];
            query["StartDate"] = pageParams["StartDate"];
            query["EndDate"] = pageParams["EndDate"];
            query["DateRange"] = string.Format("{0} 至 {1}", Convert.ToDateTime(pageParams["StartDate"]).ToString("yyyy-MM-dd"), Convert.ToDateTime(pageParams["EndDate"]).ToString("yyyy-MM-dd"));
            // RecDetail picks the side. When true, the title and caption swap to the receive view
            // and AAdd/BAdd map to the J columns; when false they map to the D columns. The Minus
            // keys always take the other column.
            bool isRecDetail = Convert.ToBoolean(pageParams["RecDetail"]);
            Context["title"] = isRecDetail ? "收" : "付";
            Context["caption"] = isRecDetail ? "付" : "收";
            Context["AAdd"] = isRecDetail ? "AJ" : "AD";
            Context["AMinus"] = isRecDetail ? "AD" : "AJ";
            Context["BAdd"] = isRecDetail ? "BJ" : "BD";
            Context["BMinus"] = isRecDetail ? "BD" : "BJ";
            // DetailType (1 or 2) is stored in pageParams so that both GetBeforeBalance and the
            // row query in DataSource can flip signs for the payable view.
            pageParams["DetailType"] = isRecDetail ? 1 : 2;
            GetBeforeBalance();
            // The balances go into pageParams for the row query and into the info context for
            // display.
            pageParams["BeforeAB"] = BeforeAB;
            pageParams["BeforeBB"] = BeforeBB;
            query["BeforeAB"] = BeforeAB;
            query["BeforeBB"] = BeforeBB;
            Context["info"] = query;
        }

        /// <summary>
        /// Returns a pager source with three parts: a check, a row query on UP_MF_ARAPDetail and a
        /// totals query on UP_MF_ARAPDetailSum. Both procedures receive the same BTypeID,
        /// IsShowRed, date and IsHistory parameters.
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            //调用存储过程
            return new GridSpPagerSource(pageParams, new ContinueFirstCheck((queryParam, task) =>
            {
                // The check returns true for every request, whatever the parameters hold.
                return true;
            }), new QueryFun<IResultData>((queryParam, task) =>
            {
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@PageNo", queryParam.GetValue<int>("PageNo", 1));
                task.AddParameter("@PageSize", queryParam.GetValue<int>("PageSize", 15));
                task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", string.Empty));
                task.AddParameter("@IsShowRed", queryParam.GetValue<bool>("IsShowRed", false));
                task.AddParameter("@StartDate", queryParam.GetValue<DateTime>("StartDate"));
                task.AddParameter("@EndDate", Utils.GetEndDate(queryParam.GetValue<DateTime>("EndDate")));
                task.AddParameter("@IsHistory", queryParam.GetValue<bool>("IsHistory", false));
                task.FieldNameToLower = false;
                DataTable[]  dt = task.ExecuteProcedureEx("UP_MF_ARAPDetail");
                var detailType = queryParam.GetValue<int>("DetailType", 0);
                decimal befroePageA = 0;
                decimal befroePageB = 0;
                decimal zero = decimal.Zero;
                // The opening balances come back from pageParams, where InitializeContext stored
                // them; an empty string counts as zero.
                decimal beforeAB = queryParam["BeforeAB"].ToString()==""? zero : Convert.ToDecimal(queryParam["BeforeAB"]);
                decimal beforeBB = queryParam["BeforeBB"].ToString() == "" ? zero : Convert.ToDecimal(queryParam["BeforeBB"]);
                DataTable realData = new DataTable();
                if (dt.Length > 0)
                {
                    // The last result set holds the detail rows, and Clone copies only its
                    // columns, so realData starts empty with the same schema. When exactly two
                    // sets come back, the first holds the balance carried from earlier pages, and
                    // a blank value leaves it at zero.
                    realData = dt[dt.Length - 1].Clone();
                    if (dt.Length == 2)
                    {
                        befroePageA = !string.IsNullOrEmpty(dt[0].Rows[0]["BeforePageAB"].ToString()) ? Convert.ToDecimal(dt[0].Rows[0]["BeforePageAB"]) : befroePageA;
                        befroePageB = !string.IsNullOrEmpty(dt[0].Rows[0]["BeforePageBB"].ToString()) ? Convert.ToDecimal(dt[0].Rows[0]["BeforePageBB"]) : befroePageB;
                    }
                    // For the payable view (DetailType 2) the carried amounts are negated, which
                    // matches the sign flip applied to each row below.
                    if (detailType == 2)
                    {
                        befroePageA = 0 - befroePageA;
                        befroePageB = 0 - befroePageB;
                    }
                    // The starting balance for this page is the opening balance before the period
                    // plus the movement on earlier pages. For example, beforeAB 100 and
                    // BeforePageAB 20 give 120; under DetailType 2 they give 100 - 20 = 80.
                    befroePageA = beforeAB + befroePageA;//页前期初+本期期初
                    befroePageB = beforeBB + befroePageB;//页前期初+本期期初
                    Type type = typeof(decimal);
                    realData.Columns.Add(new DataColumn("ABalance", type));
                    realData.Columns.Add(new DataColumn("BBalance", type));
                    // The source table gets the same two columns so that its ItemArray lines up
                    // position by position with realData's columns when copied.
                    dt[dt.Length - 1].Columns.Add(new DataColumn("ABalance", type));
                    dt[dt.Length - 1].Columns.Add(new DataColumn("BBalance", type));
                    // Each row adds its J minus D difference to the running balance. For example,
                    // starting at 120 with AJ 50 and AD 10, ABalance becomes 160; under DetailType
                    // 2 the row adds -40 instead. The rows are taken in the order the procedure
                    // returns them.
                    foreach (DataRow jRow in dt[dt.Length - 1].Rows)
                    {
                        DataRow row = realData.NewRow();
                        row.ItemArray = jRow.ItemArray;
                        decimal tempA = Convert.ToDecimal(jRow["AJ"]) - Convert.ToDecimal(jRow["AD"]);
                        decimal tempB = Convert.ToDecimal(jRow["BJ"]) - Convert.ToDecimal(jRow["BD"]);
                        if (detailType == 2)
                        {
                            tempA = 0 - tempA;
                            tempB = 0 - tempB;
                        }
                        befroePageA += tempA;
                        befroePageB += tempB;
                        row["ABalance"] = befroePageA;
                        row["BBalance"] = befroePageB;//欠收供付
                        realData.Rows.Add(row);
                    }
                }
                // If no result set came back, an empty table is returned.
                result.Data = realData;
                return result;//数据库数据
            }), new QueryFun<IHashObject>((queryParam, task) =>
            {
                // Footer totals come from row 0 only. Any IndexNumberDefined column the procedure
                // does not return is set to an empty string, and a null or empty result leaves the
                // hash empty.
                IHashObject gridTotal = new HashObject();

                task.AddParameter("@BTypeID", queryParam.GetValue<string>("BTypeID", string.Empty));
                task.AddParameter("@IsShowRed", queryParam.GetValue<bool>("IsShowRed", false));
                task.AddParameter("@StartDate", queryParam.GetValue<DateTime>("StartDate"));
                task.AddParameter("@EndDate", Utils.GetEndDate(queryParam.GetValue<DateTime>("EndDate")));
                task.AddParameter("@IsHistory", queryParam.GetValue<bool>("IsHistory", false));
                DataTable dt = task.ExecuteProcedure("UP_MF_ARAPDetailSum");
                if (dt != null && dt.Rows.Count > 0)
                {
                    gridTotal["AJ"] = dt.Rows[0]["AJ"];
                    gridTotal["AD"] = dt.Rows[0]["AD"];
                    gridTotal["BJ"] = dt.Rows[0]["BJ"];
                    gridTotal["BD"] = dt.Rows[0]["BD"];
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

        protected override List<int> GetConfigModuleID()
        {
            return new List<int>() { 40011 };
        }

        protected override int GetMenuId()
        {
            return -1010;
        }
        public override void InitializeQuery(Task task)
        {
        }

        /// <summary>
        /// These hold the opening balances. GetBeforeBalance fills them and InitializeContext reads
        /// them; they are instance state, so GetBeforeBalance resets them first.
        /// </summary>
        decimal BeforeAB = 0;//应收期初总额（自然月之前）
        decimal BeforeBB = 0;//应付期初总额（自然月之前）
        /// <summary>
        /// Calls UP_MF_ARAPBalance with the unit, the start date and IsHistory, then combines two
        /// result sets. The first gives QcAB/QcBB (zero when it has no rows) and the second gives
        /// BeforeAB/BeforeBB (kept at zero when blank). With any other count of sets, both balances
        /// stay zero.
        /// </summary>
        private void GetBeforeBalance()
        {
            BeforeAB = 0;
            BeforeBB = 0;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                IHashObject dct = pageParams;
                task.AddParameter("@BTypeID", dct.GetValue<int>("BTypeID", 0));
                task.AddParameter("@StartDate", dct.GetValue<DateTime>("StartDate"));
                task.AddParameter("@IsHistory", dct.GetValue<bool>("IsHistory", false));
                DataTable[] dt = task.ExecuteProcedureEx("UP_MF_ARAPBalance");
                if (dt.Length == 2)
                {
                    decimal QcAB = dt[0].Rows.Count > 0 ? Convert.ToDecimal(dt[0].Rows[0]["QcAB"]) : decimal.Zero;//期初余额（应收期初）
                    decimal QcBB = dt[0].Rows.Count > 0 ? Convert.ToDecimal(dt[0].Rows[0]["QcBB"]) : decimal.Zero;//期初余额（应付期初）
                    BeforeAB = !string.IsNullOrWhiteSpace(dt[1].Rows[0]["BeforeAB"].ToString()) ? Convert.ToDecimal(dt[1].Rows[0]["BeforeAB"]) : BeforeAB;
                    BeforeBB = !string.IsNullOrWhiteSpace(dt[1].Rows[0]["BeforeBB"].ToString()) ? Convert.ToDecimal(dt[1].Rows[0]["BeforeBB"]) : BeforeBB;
                    
                    // DetailType is expected in pageParams, since InitializeContext sets it before
                    // calling here; if it is missing, 1 is used.
                    int DetailType = dct.GetValue<int>("DetailType", 1);//往来明细查询与其他单据使用时类型不同,1收，2付往来明细查询
                    // Exactly one opening amount is negated: QcBB under type 1, QcAB under type 2,
                    // and type 2 also negates both Before amounts. For example, type 1 with QcAB
                    // 300, QcBB 50, BeforeAB 20 and BeforeBB 10 gives BeforeAB = 320 and BeforeBB
                    // = -50 + 10 = -40.
                    if (DetailType == 1)
                    {
                        QcBB = -QcBB;
                    }
                    else if (DetailType == 2)
                    {
                        QcAB = -QcAB;
                    }
                    if (DetailType == 2)
                    {
                        BeforeAB = 0 - BeforeAB;
                        BeforeBB = 0 - BeforeBB;
                    }
                    BeforeAB = QcAB + BeforeAB;
                    BeforeBB = QcBB + BeforeBB;
                }
            }
        }

        public override IHashObject GetSysPlan()
        {
            return new HashObject();
        }
    }
}
