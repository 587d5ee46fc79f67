/*
 * Serves a batch reconciliation report of business partners' bills. A paged grid source reads the
 * rows of a stored procedure and fills in running advance-received (BR), advance-paid (BP) and
 * overall balances for each partner. A second procedure supplies the column totals. Opening
 * balances come from GetBalanceDt, one row per partner, when none or several partner ids are
 * given, and from GetBeforeBalanceService, one aggregated row, when exactly one id is given; both
 * build dynamic SQL that limits partners to those of the login user. Because running balances need
 * every earlier row, the data lambda reads from the first row to the end of the requested page and
 * trims the earlier rows after balancing. SaveDzInfo and SaveMulDz insert or update reconciliation
 * flags in BD_WLDZInfo, keyed by bill type and bill number.
 */
using System;
using System.Data;
using System.Text;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Interface.Model;
using StructureMap;

namespace D9.Report.Accounts
{
    /// <summary>
    /// Report page built on ReportParent: the overrides give the base class its menu id, client
    /// context, default filter plan and grid source, and the two balance helpers are static, so
    /// they work without a page instance.
    /// </summary>
    [Galbenia.Web.Script.NeedLoginAttribute]
    public class BatchWLDZQuery : ReportParent
    {
        public override void InitializeContext()
        {
            // The formula is fetched by a fixed id and handed to the client context under the key
            // "formula".
            var formula = GetFormula(40032);
            AddClientContext("formula", formula, true);
        }

        protected override int GetMenuId()
        {
            return 3516;
        }

        public override void InitializeQuery(Galbenia.Task.Task task)
        {
        }

        /// <summary>
        /// Builds the default filter plan: bill dates from day 1 of the current month at midnight
        /// up to the current time, date type 0, the 单据对账 member of DZType as reconciliation type,
        /// and ShowDZ 0.
        /// </summary>
        public override Galbenia.Web.Script.IHashObject GetSysPlan()
        {
            var param = new Galbenia.Web.Script.HashObject();
            param["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            param["BillEndDate"] = DateTime.Now;
            param["DateType"] = 0;
            param["DZType"] = (int)DZType.单据对账;
            param["ShowDZ"] = 0;
            // Only the presence of ClickFlag is checked; its value is never read.
            if (pageParams.ContainsKey("ClickFlag"))
            {
                param["BTypeID"] = pageParams.GetValue<string>("BTypeID", "");
                param["BTypeName"] = pageParams.GetValue<string>("BTypeName", "");
                // The dates here replace the DateTime defaults with strings, and they are empty
                // when the page parameter is missing.
                param["BillStartDate"] = pageParams.GetValue<string>("BeginDate", "");
                param["BillEndDate"] = pageParams.GetValue<string>("EndDate", "");
            }
            return param;
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        public override Galbenia.Web.Script.IPagerDataSource DataSource(string conString)
        {
            // Two lambdas feed GridSpPagerSource: the first returns one page of rows with running
            // balances, and the second returns the totals from a separate procedure.
            return new D9.BLL.GridSpPagerSource(pageParams,
                //GetData
                (param, task) =>
                {
                    IResultData result = ObjectFactory.GetInstance<IResultData>();
                    task.CommandTimeout = 1000;
                    // The rows of the earlier pages are read too, so that the running balances carry
                    // their bills; they are dropped before the page is returned.
                    int pageSize = param.GetValue<int>("PageSize", 15);
                    // Example: PageNo 3 with PageSize 15 gives skip 30, so page 1 of size 45 is
                    // requested and rows 0 to 44 come back; rows 30 to 44 form the page.
                    int skip = (param.GetValue<int>("PageNo", 1) - 1) * pageSize;
                    task.AddParameter("@pageNo", 1);
                    task.AddParameter("@pageSize", skip + pageSize);
                    // The default start is the first of the current month: on day 17, AddDays(-16)
                    // steps back to day 1.
                    task.AddParameter("@BeginDate", param.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                    task.AddParameter("@EndDate", param.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
                    task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
                    task.AddParameter("@ShowDZ", param.GetValue<int>("ShowDZ", 0));
                    task.AddParameter("@RedFlag", param.GetValue<int>("ShowRed", 0));
                    task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                    task.AddParameter("@UserID", SessionManager.GetLoginUser().UserId);

                    string strSQL = "UP_PD_QueryBatchWLDZ";
                    // Only the first result table of the procedure is used.
                    DataTable dt = task.ExecuteProcedureEx(strSQL)[0];
                    // The page's first row is held by reference, because the opening rows inserted
                    // below shift indices; it is null when no more than skip rows came back.
                    DataRow firstOfPage = dt.Rows.Count > skip ? dt.Rows[skip] : null;
                    // These four columns are filled below: the three balances hold decimals and
                    // DzFlag holds text.
                    dt.Columns.Add("Balance", typeof(decimal));
                    dt.Columns.Add("DzFlag");
                    dt.Columns.Add("BRBalance", typeof(decimal));
                    dt.Columns.Add("BPBalance", typeof(decimal));
                    #region 获得余额
                    // No id, or a comma-separated list, takes per-partner opening balances and
                    // gets an opening row before each partner's first bill; a single id takes the
                    // else branch, with one aggregated opening balance and no opening row.
                    if (string.IsNullOrEmpty(param.GetValue<string>("BTypeID", "")) || param.GetValue<string>("BTypeID", "").Split(new char[] { ',' }).Length > 1)
                    {
                        // The result has one row per partner the user may see, holding its four
                        // before-period totals, which are 0 when there are none.
                        DataTable dtBalance = GetBalanceDt(param);
                        // Rows of partners missing from dtBalance are never matched, so their
                        // balance columns and DzFlag stay empty.
                        foreach (DataRow dr in dtBalance.Rows)
                        {
                            // FirstIndex counts rows up to and including the partner's first
                            // matching row and stops once IsInsert is 1. Example: if that row is
                            // at index 4, FirstIndex ends at 5 and the opening row goes in at 4.
                            int FirstIndex = 0;//第一行序号
                            int IsInsert = 0;//判断得到期初栏有没有数据加入
                            decimal tmpBRBalance = decimal.Parse(dr["BeforeBRTotal"].ToString());//此前预收余额
                            decimal tmpBPBalance = decimal.Parse(dr["BeforeBPTotal"].ToString());//此前预付余额
                            decimal tmpARTatol = decimal.Parse(dr["BeforeARTotal"].ToString());//此前应收余额
                            decimal tmpAPTotal = decimal.Parse(dr["BeforeAPTotal"].ToString());//此前应付余额
                            // Opening overall balance = receivable - advance received - payable +
                            // advance paid. Example: AR 100, BR 20, AP 30 and BP 10 give 60.
                            decimal tmpBalance = tmpARTatol - tmpBRBalance - tmpAPTotal + tmpBPBalance;//往来余额
                            DataRow rq = dt.NewRow();//期初辅助行，用于首行加期初；
                            // Every row of dt is scanned for each partner, including opening rows
                            // inserted for earlier partners; those carry the earlier partner's
                            // code and do not match, since rows are matched by BTypeCode.
                            foreach (DataRow drv in dt.Rows)
                            {
                                if (IsInsert == 0)
                                    FirstIndex++;
                                if (dr["BTypeCode"].ToString() == drv["BTypeCode"].ToString())
                                {
                                    // For rows whose Red is "2", the listed amount columns are
                                    // negated in place before they are summed, so they lower the
                                    // running balances.
                                    if (drv["Red"].ToString() == "2")
                                    {
                                        drv["Qty"] = -decimal.Parse(drv["Qty"].ToString());
                                        drv["Total"] = -decimal.Parse(drv["Total"].ToString());
                                        drv["Privilege"] = -decimal.Parse(drv["Privilege"].ToString());
                                        drv["MulATotal"] = -decimal.Parse(drv["MulATotal"].ToString());
                                        drv["ARTotal"] = -decimal.Parse(drv["ARTotal"].ToString());
                                        drv["BRTotal"] = -decimal.Parse(drv["BRTotal"].ToString());
                                        drv["BPTotal"] = -decimal.Parse(drv["BPTotal"].ToString());
                                        drv["Freight"] = -decimal.Parse(drv["Freight"].ToString());
                                        drv["FreightPayTotal"] = -decimal.Parse(drv["FreightPayTotal"].ToString());
                                        drv["FreightTotal"] = -decimal.Parse(drv["FreightTotal"].ToString());
                                    }
                                    // The cast unboxes, so IsReconciled must come back as an int;
                                    // 1 shows a check mark and any other value an empty flag.
                                    drv["DzFlag"] = (int)drv["IsReconciled"] == 1 ? "√" : "";
                                    // BR and BP balances are plain running sums for each partner,
                                    // starting from its opening totals and following the order of
                                    // rows in dt.
                                    tmpBRBalance = tmpBRBalance + decimal.Parse(drv["BRTotal"].ToString());
                                    tmpBPBalance = tmpBPBalance + decimal.Parse(drv["BPTotal"].ToString());
                                    drv["BRBalance"] = tmpBRBalance;
                                    drv["BPBalance"] = tmpBPBalance;
                                    // With Property "0" a row adds ARTotal and subtracts APTotal,
                                    // and any other value does the reverse. Example: from 60, a
                                    // row with ARTotal 50 and APTotal 0 gives 110 under Property 0
                                    // and 10 under Property 1.
                                    tmpBalance = drv["Property"].ToString() == "0" ? tmpBalance + Convert.ToDecimal(drv["ARTotal"].ToString()) - Convert.ToDecimal(drv["APTotal"].ToString()) : tmpBalance + Convert.ToDecimal(drv["APTotal"].ToString()) - Convert.ToDecimal(drv["ARTotal"].ToString());
                                    drv["Balance"] = tmpBalance;
                                    // Only the partner's first matching row fills the opening row:
                                    // it copies that row's ROWCOUNT and takes the names and
                                    // before-period totals from the balance row.
                                    if (IsInsert == 0)
                                    {
                                        rq["ROWCOUNT"] = drv["ROWCOUNT"];
                                        rq["BillName"] = "期初";
                                        rq["BTypeCode"] = dr["BTypeCode"];
                                        rq["BTypeName"] = dr["BTypeName"];
                                        rq["BRBalance"] = dr["BeforeBRTotal"];
                                        rq["BPBalance"] = dr["BeforeBPTotal"];
                                        // The same opening formula as tmpBalance, recomputed from
                                        // the raw balance row.
                                        rq["Balance"] = decimal.Parse(dr["BeforeARTotal"].ToString()) - decimal.Parse(dr["BeforeBRTotal"].ToString()) - decimal.Parse(dr["BeforeAPTotal"].ToString()) + decimal.Parse(dr["BeforeBPTotal"].ToString());
                                        IsInsert = 1;
                                    }
                                }
                            }
                            // A partner with no bills in dt gets no opening row, since IsInsert
                            // stays 0.
                            if (FirstIndex != 0 && IsInsert == 1)
                                dt.Rows.InsertAt(rq, FirstIndex - 1);
                        }
                    }
                    else
                    {
                        //单个往来查询需要显示往来对账状态和期初余额
                        IHashObject BeforeBalance = GetBeforeBalanceService(param);
                        // The single-partner branch uses the default type 0, whose result carries
                        // the BR and BP before totals and their combined BeforeBalance.
                        decimal tmpBRBalance = decimal.Parse(BeforeBalance["BeforeBRTotal"].ToString());
                        decimal tmpBPBalance = decimal.Parse(BeforeBalance["BeforeBPTotal"].ToString());
                        decimal tmpBalance = decimal.Parse(BeforeBalance["BeforeBalance"].ToString());
                        // Applies the same negation, running sums and balance rule as the branch
                        // above to every row in order, with no opening row inserted.
                        for (int i = 0; i < dt.Rows.Count; ++i)
                        {
                            DataRow drv = dt.Rows[i];
                            if (drv["Red"].ToString() == "2")
                            {
                                drv["Qty"] = -decimal.Parse(drv["Qty"].ToString());
                                drv["Total"] = -decimal.Parse(drv["Total"].ToString());
                                drv["Privilege"] = -decimal.Parse(drv["Privilege"].ToString());
                                drv["MulATotal"] = -decimal.Parse(drv["MulATotal"].ToString());
                                drv["ARTotal"] = -decimal.Parse(drv["ARTotal"].ToString());
                                drv["BRTotal"] = -decimal.Parse(drv["BRTotal"].ToString());
                                drv["BPTotal"] = -decimal.Parse(drv["BPTotal"].ToString());
                                drv["Freight"] = -decimal.Parse(drv["Freight"].ToString());
                                drv["FreightPayTotal"] = -decimal.Parse(drv["FreightPayTotal"].ToString());
                                drv["FreightTotal"] = -decimal.Parse(drv["FreightTotal"].ToString());
                            }
                            tmpBRBalance = tmpBRBalance + decimal.Parse(drv["BRTotal"].ToString());
                            tmpBPBalance = tmpBPBalance + decimal.Parse(drv["BPTotal"].ToString());
                            drv["BRBalance"] = tmpBRBalance;
                            drv["BPBalance"] = tmpBPBalance;
                            tmpBalance = drv["Property"].ToString() == "0" ? tmpBalance + Convert.ToDecimal(drv["ARTotal"].ToString()) - Convert.ToDecimal(drv["APTotal"].ToString()) : tmpBalance + Convert.ToDecimal(drv["APTotal"].ToString()) - Convert.ToDecimal(drv["ARTotal"].ToString());
                            drv["Balance"] = tmpBalance;
                            drv["DzFlag"] = (int)drv["IsReconciled"] == 1 ? "√" : "";
                        }
                    }
                    #endregion
                    // On page 1 skip is 0 and nothing is trimmed.
                    if (skip > 0)
                    {
                        // The page keeps the opening row of a partner whose first bill opens it.
                        int first = firstOfPage == null ? dt.Rows.Count : dt.Rows.IndexOf(firstOfPage);
                        // Example: with skip 30, if the page's first row moved to index 33 and the
                        // row at 32 is that partner's opening row, first becomes 32 and the
                        // opening row stays.
                        if (first > 0 && dt.Rows[first - 1]["BillName"].ToString() == "期初" && dt.Rows[first - 1]["BTypeCode"].ToString() == firstOfPage["BTypeCode"].ToString())
                            first--;
                        // Removing index 0 repeatedly drops exactly first rows from the front.
                        for (int i = 0; i < first; i++)
                            dt.Rows.RemoveAt(0);
                    }
                    // The returned table can hold more than pageSize rows, because opening rows
                    // inserted inside the page are kept.
                    result.Data = dt;
                    return result;
                },
                //GetTotalSum
                (param, task) =>
                {
                    // The totals procedure gets the same filters but no paging parameters, so its
                    // sums are not limited to the page; only its first row is read, and the values
                    // are passed through as returned.
                    IResultData result = ObjectFactory.GetInstance<IResultData>();
                    Galbenia.Web.Script.HashObject hash = new Galbenia.Web.Script.HashObject();
                    task.AddParameter("@BeginDate", param.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                    task.AddParameter("@EndDate", param.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
                    task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
                    task.AddParameter("@ShowDZ", param.GetValue<int>("ShowDZ", 0));
                    task.AddParameter("@RedFlag", param.GetValue<int>("ShowRed", 0));
                    task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                    task.AddParameter("@UserID", SessionManager.GetLoginUser().UserId);
                    string strSQL = "UP_PD_QueryBatchWLDZSum";
                    DataTable dt = task.ExecuteProcedure(strSQL);
                    hash.Add("Qty", dt.Rows[0]["Qty"]);
                    hash.Add("Total", dt.Rows[0]["Total"]);
                    hash.Add("Privilege", dt.Rows[0]["Privilege"]);
                    hash.Add("MulATotal", dt.Rows[0]["MulATotal"]);
                    hash.Add("ARTotal", dt.Rows[0]["ARTotal"]);
                    hash.Add("APTotal", dt.Rows[0]["APTotal"]);
                    hash.Add("BRTotal", dt.Rows[0]["BRTotal"]);
                    hash.Add("BPTotal", dt.Rows[0]["BPTotal"]);
                    hash.Add("Freight", dt.Rows[0]["Freight"]);
                    hash.Add("FreightPayTotal", dt.Rows[0]["FreightPayTotal"]);
                    hash.Add("FreightTotal", dt.Rows[0]["FreightTotal"]);
                    hash.Add("YInvoiceQty", dt.Rows[0]["YInvoiceQty"]);
                    hash.Add("YInvoiceTotal", dt.Rows[0]["YInvoiceTotal"]);
                    // The numbered custom columns may be absent from the result; a missing one is
                    // sent as an empty string instead of failing the column lookup.
                    hash["IndexNumberDefined1"] = dt.Columns.Contains("IndexNumberDefined1") ? dt.Rows[0]["IndexNumberDefined1"] : "";
                    hash["IndexNumberDefined2"] = dt.Columns.Contains("IndexNumberDefined2") ? dt.Rows[0]["IndexNumberDefined2"] : "";
                    hash["IndexNumberDefined3"] = dt.Columns.Contains("IndexNumberDefined3") ? dt.Rows[0]["IndexNumberDefined3"] : "";
                    hash["IndexNumberDefined4"] = dt.Columns.Contains("IndexNumberDefined4") ? dt.Rows[0]["IndexNumberDefined4"] : "";
                    hash["IndexNumberDefined5"] = dt.Columns.Contains("IndexNumberDefined5") ? dt.Rows[0]["IndexNumberDefined5"] : "";
                    hash["IndexNumberDefined6"] = dt.Columns.Contains("IndexNumberDefined6") ? dt.Rows[0]["IndexNumberDefined6"] : "";
                    hash["IndexNumberDefined7"] = dt.Columns.Contains("IndexNumberDefined7") ? dt.Rows[0]["IndexNumberDefined7"] : "";
                    hash["IndexNumberDefined8"] = dt.Columns.Contains("IndexNumberDefined8") ? dt.Rows[0]["IndexNumberDefined8"] : "";
                    hash["IndexNumberDefined9"] = dt.Columns.Contains("IndexNumberDefined9") ? dt.Rows[0]["IndexNumberDefined9"] : "";
                    hash["IndexNumberDefined10"] = dt.Columns.Contains("IndexNumberDefined10") ? dt.Rows[0]["IndexNumberDefined10"] : "";
                    hash["DetailNumberDefined1"] = dt.Columns.Contains("DetailNumberDefined1") ? dt.Rows[0]["DetailNumberDefined1"] : "";
                    hash["DetailNumberDefined2"] = dt.Columns.Contains("DetailNumberDefined2") ? dt.Rows[0]["DetailNumberDefined2"] : "";
                    hash["DetailNumberDefined3"] = dt.Columns.Contains("DetailNumberDefined3") ? dt.Rows[0]["DetailNumberDefined3"] : "";
                    hash["DetailNumberDefined4"] = dt.Columns.Contains("DetailNumberDefined4") ? dt.Rows[0]["DetailNumberDefined4"] : "";
                    hash["DetailNumberDefined5"] = dt.Columns.Contains("DetailNumberDefined5") ? dt.Rows[0]["DetailNumberDefined5"] : "";
                    hash["DetailNumberDefined6"] = dt.Columns.Contains("DetailNumberDefined6") ? dt.Rows[0]["DetailNumberDefined6"] : "";
                    hash["DetailNumberDefined7"] = dt.Columns.Contains("DetailNumberDefined7") ? dt.Rows[0]["DetailNumberDefined7"] : "";
                    hash["DetailNumberDefined8"] = dt.Columns.Contains("DetailNumberDefined8") ? dt.Rows[0]["DetailNumberDefined8"] : "";
                    hash["DetailNumberDefined9"] = dt.Columns.Contains("DetailNumberDefined9") ? dt.Rows[0]["DetailNumberDefined9"] : "";
                    hash["DetailNumberDefined10"] = dt.Columns.Contains("DetailNumberDefined10") ? dt.Rows[0]["DetailNumberDefined10"] : "";
                    return hash;
                });
        }
        /// <summary>
        /// 批量往来查询期初余额
        /// </summary>
        public static DataTable GetBalanceDt(IHashObject Obj)
        {

            // When ids are given or the user's limit function does not return 2, a table variable
            // of allowed partners is filled: the split ids if the limit is 2, the user's limited
            // partners plus id 99999 if no ids are given, and otherwise the split ids that are
            // also in the user's limit. @JoinStr then inner-joins the source tables to it; if it
            // is empty, all partners are read. Each of the four totals is the bills before
            // @BeginDate for one finance id plus the opening amount from BD_ARAP, with ISNULL
            // turning missing ones into 0.
            string strSQL = @"DECLARE @sql NVARCHAR(max) = '',@JoinStr VARCHAR(max)='';
            IF @BTypeID<>'' OR dbo.UF_BD_IsAllBtypeLimit(@UserID)<>2
            BEGIN
	            SET @sql+=' DECLARE @BType Table(TypeID INT) insert into @BType '
	            IF @BTypeID<>'' AND dbo.UF_BD_IsAllBtypeLimit(@UserID)=2 
		            SET @sql+='	Select typeid from dbo.UF_OT_Split_Int(@BTypeID,'','') '
	            ELSE IF @BTypeID='' AND dbo.UF_BD_IsAllBtypeLimit(@UserID)<>2
		            SET @sql+='	Select Btypeid from dbo.UF_BD_BtypeLimit(@UserID) UNION ALL SELECT 99999 '
	            ELSE
		            SET @sql+='	Select typeid from dbo.UF_OT_Split_Int(@BTypeID,'','') a inner join dbo.UF_BD_BtypeLimit(@UserID) b ON b.BtypeID =a.typeid '

	            SET @JoinStr+=' INNER JOIN @Btype b on a.BTypeID=b.TypeID '
            END  

            set @sql += '
            select a.BTypeID,a.BTypeCode,a.BTypeName,ISNULL(BeforeARTotal,0)BeforeARTotal,ISNULL(BeforeBRTotal,0)BeforeBRTotal,ISNULL(BeforeAPTotal,0)BeforeAPTotal,ISNULL(BeforeBPTotal,0)BeforeBPTotal from BD_Btype a '+@JoinStr+'
            left join (
	            --此前应收余额
	            select BTypeID,SUM(ARTotal)BeforeARTotal from(
		            SELECT a.BTypeID,JTotal-DTotal AS ARTotal FROM PD_ListTable a '+@JoinStr+' WHERE FinanceID IN (33) AND BillDate<@BeginDate
		            UNION ALL
		            SELECT a.BTypeID,QcAR AS ARTotal FROM BD_ARAP a '+@JoinStr+'
	            )a group by BTypeID
            ) ar on a.BTypeID = ar.BTypeID
            left join (
	            --此前预收余额
	            select BTypeID,SUM(BRTotal)BeforeBRTotal from(
		            select a.BTypeID,DTotal-JTotal AS BRTotal from PD_ListTable a '+@JoinStr+' WHERE FinanceID IN (38) AND BillDate<@BeginDate 
		            UNION ALL
		            SELECT a.BTypeID,QcBR AS BRTotal FROM BD_ARAP a 
	            )a  group by BTypeID
            ) br on a.BTypeID = br.BTypeID
            left join (
	            --此前应付余额
	            select BTypeID,SUM(APTotal)BeforeAPTotal from(
		            select a.BTypeID,DTotal-JTotal AS APTotal from PD_ListTable a '+@JoinStr+' WHERE FinanceID IN (37) AND BillDate<@BeginDate
		            UNION ALL
		            SELECT a.BTypeID,QcAP AS APTotal FROM BD_ARAP a '+@JoinStr+'
	            )a  group by BTypeID
            ) ap on a.BTypeID = ap.BTypeID
            left join (
	            --此前预付余额
	            select BTypeID,SUM(BPTotal)BeforeBPTotal from(
		            select a.BTypeID,JTotal-DTotal AS BPTotal from PD_ListTable a '+@JoinStr+' WHERE FinanceID IN (34) AND BillDate<@BeginDate
		            UNION ALL
		            SELECT a.BTypeID,QcBP AS BPTotal FROM BD_ARAP a '+@JoinStr+'
	            )a group by BTypeID
            ) bp on a.BTypeID = bp.BTypeID
            ';

            exec sp_executesql @sql,N'@BeginDate DATE,@BTypeID VarChar(MAX),@UserID INT',@BeginDate,@BTypeID,@UserID;
            ";
            // A separate helper on the session connection string is opened and disposed for this
            // one query, independent of the grid's task.
            using (Galbenia.Web.Script.DbHelper task = new Galbenia.Web.Script.DbHelper(D9.BLL.SessionManager.ConnectionString))
            {
                // Only the start date, partner list and user are passed; the end date takes no
                // part in opening balances.
                task.AddParameter("@BeginDate", Obj.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                task.AddParameter("@BTypeID", Obj.GetValue<string>("BTypeID", ""));
                task.AddParameter("@UserID", D9.BLL.SessionManager.GetLoginUser().UserId);
                return task.ExecuteSQL(strSQL);
            }
        }

        /// <summary>
        /// 查询对账前的往来余额
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public IHashObject GetBeforeBalance(IHashObject Obj, int type = 0)
        {
            // Web method wrapper, so the client can ask for the opening balance through the static
            // service.
            return GetBeforeBalanceService(Obj, type);
        }

        /// <summary>
        /// 查询对账前的往来余额
        /// </summary>
        public static Galbenia.Web.Script.IHashObject GetBeforeBalanceService(Galbenia.Web.Script.IHashObject Obj, int type = 0)
        {
            // Type 0 runs the aggregated query below; any other type delegates to WLDZQuery and
            // returns only the key BeforeBalance, so callers that need the four separate totals
            // must use type 0.
            Galbenia.Web.Script.IHashObject BeforeBalance = new Galbenia.Web.Script.HashObject();
            if (type == 0)
            {
                // Uses the same partner filter as GetBalanceDt, but each total is summed over all
                // allowed partners into one variable, and the final select returns a single row
                // with 0 in place of NULL.
                string strSQL = @"DECLARE @sql NVARCHAR(max) = '',@JoinStr VARCHAR(max)='';

                IF @BTypeID<>'' OR dbo.UF_BD_IsAllBtypeLimit(@UserID)<>2
                BEGIN
	                SET @sql+=' DECLARE @BType Table(TypeID INT) insert into @BType '
	                IF @BTypeID<>'' AND dbo.UF_BD_IsAllBtypeLimit(@UserID)=2 
		                SET @sql+='	Select typeid from dbo.UF_OT_Split_Int(@BTypeID,'','') '
	                ELSE IF @BTypeID='' AND dbo.UF_BD_IsAllBtypeLimit(@UserID)<>2
		                SET @sql+='	Select Btypeid from dbo.UF_BD_BtypeLimit(@UserID) UNION ALL SELECT 99999 '
	                ELSE
		                SET @sql+='	Select typeid from dbo.UF_OT_Split_Int(@BTypeID,'','') a inner join dbo.UF_BD_BtypeLimit(@UserID) b ON b.BtypeID =a.typeid '

	                SET @JoinStr+=' INNER JOIN @Btype b on a.BTypeID=b.TypeID '
                END  
                set @sql += '
                DECLARE @BeforeARTotal numeric(20,8),@BeforeBRTotal numeric(20,8),@BeforeAPTotal numeric(20,8),@BeforeBPTotal numeric(20,8);
                --此前应收余额
                select @BeforeARTotal = SUM(ARTotal) from(
	                SELECT SUM(JTotal)-SUM(DTotal) AS ARTotal FROM PD_ListTable a '+@JoinStr+' WHERE FinanceID IN (33) AND BillDate<@BeginDate
	                UNION ALL
	                SELECT SUM(QcAR) AS ARTotal FROM BD_ARAP a '+@JoinStr+'
                )a 
                --此前预收余额
                select @BeforeBRTotal = SUM(BRTotal) from(
	                select SUM(DTotal)-SUM(JTotal) AS BRTotal from PD_ListTable a '+@JoinStr+' WHERE FinanceID IN (38) AND BillDate<@BeginDate 
	                UNION ALL
	                SELECT SUM(QcBR) AS BRTotal FROM BD_ARAP a '+@JoinStr+'
                )a 
                --此前应付余额
                select @BeforeAPTotal = SUM(APTotal) from(
	                select SUM(DTotal)-SUM(JTotal) AS APTotal from PD_ListTable a '+@JoinStr+' WHERE FinanceID IN (37) AND BillDate<@BeginDate
	                UNION ALL
	                SELECT SUM(QcAP) AS APTotal FROM BD_ARAP a '+@JoinStr+'
                )a 
                --此前预付余额
                select @BeforeBPTotal = SUM(BPTotal) from(
	                select SUM(JTotal)-SUM(DTotal) AS BPTotal from PD_ListTable a '+@JoinStr+' WHERE FinanceID IN (34) AND BillDate<@BeginDate
	                UNION ALL
	                SELECT SUM(QcBP) AS BPTotal FROM BD_ARAP a '+@JoinStr+'
                )a
                select ISNULL(@BeforeARTotal,0) AS BeforeARTotal,ISNULL(@BeforeBRTotal,0) AS BeforeBRTotal,ISNULL(@BeforeAPTotal,0) AS BeforeAPTotal,ISNULL(@BeforeBPTotal,0) AS BeforeBPTotal;
                ';

                exec sp_executesql @sql,N'@BeginDate DATE,@BTypeID VarChar(MAX),@UserID INT',@BeginDate,@BTypeID,@UserID;
                ";
                using (Galbenia.Web.Script.DbHelper task = new Galbenia.Web.Script.DbHelper(D9.BLL.SessionManager.ConnectionString))
                {
                    task.AddParameter("@BeginDate", Obj.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                    task.AddParameter("@BTypeID", Obj.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@UserID", D9.BLL.SessionManager.GetLoginUser().UserId);
                    // The returned row replaces the empty hash created above.
                    BeforeBalance = task.SelectFirstRow(strSQL);
                }
                if (BeforeBalance != null)
                {
                    // The totals are stored back as decimals and combined into BeforeBalance = AR
                    // - BR - AP + BP, the same formula the grid uses for its opening rows.
                    decimal tmpARTotal = decimal.Parse(BeforeBalance["BeforeARTotal"].ToString());
                    decimal tmpBRTotal = decimal.Parse(BeforeBalance["BeforeBRTotal"].ToString());
                    decimal tmpAPTotal = decimal.Parse(BeforeBalance["BeforeAPTotal"].ToString());
                    decimal tmpBPTotal = decimal.Parse(BeforeBalance["BeforeBPTotal"].ToString());
                    BeforeBalance["BeforeARTotal"] = tmpARTotal;
                    BeforeBalance["BeforeBRTotal"] = tmpBRTotal;
                    BeforeBalance["BeforeAPTotal"] = tmpAPTotal;
                    BeforeBalance["BeforeBPTotal"] = tmpBPTotal;
                    BeforeBalance["BeforeBalance"] = tmpARTotal - tmpBRTotal - tmpAPTotal + tmpBPTotal;
                }
            }
            else
            {
                // A fresh WLDZQuery instance computes the balance from the same filter object.
                WLDZQuery sWLDZQuery = new WLDZQuery();
                BeforeBalance["BeforeBalance"] = sWLDZQuery.GetBeforeBalance(Obj);
            }
            return BeforeBalance;
        }

        /// <summary>
        /// 保存往来对账状态
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public Boolean SaveDzInfo(Galbenia.Web.Script.IHashObject Obj)
        {
            // Inserts or updates one bill's reconciliation row, keyed by BillTypeID and BillNo,
            // and records the login user and the server time.
            using (Galbenia.Web.Script.DbHelper task = new Galbenia.Web.Script.DbHelper(D9.BLL.SessionManager.ConnectionString))
            {
                try
                {

                    task.AddParameter("@BillTypeID", Obj.GetValue<string>("BillTypeID", ""));
                    task.AddParameter("@BillNo", Obj.GetValue<string>("BillNo", ""));
                    // IsReconciled defaults to 1, so the bill is marked reconciled unless the
                    // caller sends another value.
                    task.AddParameter("@IsReconciled", Obj.GetValue<int>("IsReconciled", 1));
                    task.AddParameter("@Operator", SessionManager.GetLoginUser().UserId);
                    task.AddParameter("@DzDescription", Obj.GetValue<string>("DzDescription", ""));
                    StringBuilder strSql = new StringBuilder();
                    strSql.Append("\r\n                    if exists(select 1 from BD_WLDZInfo where BillTypeID = @BillTypeID and BillNo = @BillNo)\r\n                    begin\r\n\t                    update BD_WLDZInfo set Operator = @Operator,IsReconciled = @IsReconciled,DzDescription = @DzDescription,DzDate = GETDATE() where BillTypeID = @BillTypeID and BillNo = @BillNo;\r\n                    end\r\n                    else\r\n                    begin\r\n                        INSERT INTO BD_WLDZInfo(BillTypeID,BillNo,Operator,IsReconciled,DzDescription,DzDate) VALUES(@BillTypeID,@BillNo,@Operator,@IsReconciled,@DzDescription,GETDATE());\r\n                    end");
                    // Returns true only when the statement reports affected rows; any exception is
                    // caught and reported as false.
                    if (task.ExecuteNonQuerySQL(strSql.ToString()) > 0)
                        return true;
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 批量保存往来对账状态
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public Galbenia.Web.Script.IHashObject SaveMulDz(System.Collections.IList param, String DzDescription)
        {
            //多选对账，单据分组后分别对账，最后返回每个单据的对账结果
            Galbenia.Web.Script.IHashObject ResHash = new Galbenia.Web.Script.HashObject();
            // IsSuccess starts true and turns false on the first failed bill; Msg collects one
            // message per failed bill, headed by its BillCode.
            ResHash["IsSuccess"] = true;
            ResHash["Msg"] = "";
            // Each element is cast to IHashObject, and each bill gets its own helper and
            // statement, so a failure on one bill does not stop the later ones.
            foreach (Galbenia.Web.Script.IHashObject data in param)
            {
                using (Galbenia.Web.Script.DbHelper task = new Galbenia.Web.Script.DbHelper(D9.BLL.SessionManager.ConnectionString))
                {
                    try
                    {
                        task.AddParameter("@BillTypeID", data.GetValue<string>("BillTypeID", ""));
                        task.AddParameter("@BillNo", data.GetValue<string>("BillNo", ""));
                        task.AddParameter("@Operator", SessionManager.GetLoginUser().UserId);
                        task.AddParameter("@DzDescription", DzDescription);
                        StringBuilder strSql = new StringBuilder();
                        // Unlike SaveDzInfo, the flag is always written as 1, and the same
                        // description goes to every bill.
                        strSql.Append("\r\n                    if exists(select 1 from BD_WLDZInfo where BillTypeID = @BillTypeID and BillNo = @BillNo)\r\n                    begin\r\n\t                    update BD_WLDZInfo set Operator = @Operator,IsReconciled = 1,DzDescription = @DzDescription,DzDate = GETDATE() where BillTypeID = @BillTypeID and BillNo = @BillNo;\r\n                    end\r\n                    else\r\n                    begin\r\n                        INSERT INTO BD_WLDZInfo(BillTypeID,BillNo,Operator,IsReconciled,DzDescription,DzDate) VALUES(@BillTypeID,@BillNo,@Operator,1,@DzDescription,GETDATE());\r\n                    end");
                        if (task.ExecuteNonQuerySQL(strSql.ToString()) > 0)
                            ResHash["IsSuccess"] = Convert.ToBoolean(ResHash["IsSuccess"]);
                        else
                        {
                            ResHash["Msg"] = ResHash["Msg"] + data.GetValue<String>("BillCode") + "对账失败！";
                            ResHash["IsSuccess"] = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception message is appended directly after the bill code, with no
                        // separator.
                        ResHash["Msg"] = ResHash["Msg"] + data.GetValue<String>("BillCode") + ex.Message;
                        ResHash["IsSuccess"] = false;
                    }
                }
            }
            return ResHash;
        }
    }
}
