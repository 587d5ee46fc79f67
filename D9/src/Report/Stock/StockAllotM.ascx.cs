/*
 * Serves a report page for stock allotment request bills: a master grid lists bills and a child
 * grid lists the detail lines of one selected bill. Each grid is fed by stored procedures through
 * a paged source built from two lambdas, one returning the page rows and one returning a totals
 * hash. InitializeContext and BindLimit put captions, page height, permission flags and an empty
 * child grid into Context for the client, and GetSysPlan supplies the default query form. The web
 * methods act on a bill by BillNo or on a detail line by DID: they check archive and downstream
 * state, delete, stop or restart bills and lines, restore archived bills from the _His tables, and
 * read the audit status. The per-line stop and start and the restore run inside an explicit Task
 * transaction, and every web method except GetBuyBillLimit opens its own Task on the session
 * connection string.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galbenia.Task;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Common;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
namespace D9.Report.Stock
{
    public partial class StockAllotM : ReportParent
    {
        /// <summary>
        /// 初始化Context传回Client
        /// </summary>
        public override void InitializeContext()
        {
            // Half of the client height left after 135 is taken off, so both grids can share the
            // page; for example, a client height of 1135 gives (1135 - 135) / 2 = 500.
            Context["ClientHeight"] = (Context.GetClientHeight(1000) - 135) / 2;
            // The property captions come from configuration, with the literal text as the fallback
            // when the key is not set.
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一", null);
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二", null);
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM, null);

            // Each limit is a plain bool that the client reads to enable or hide the matching
            // action.
            Context["ViewDetailLimit"] = OperatorLimit.GetLimit(1420310);//窗口浏览:查看明细
            // 还原权限
            Context["ReductionLimit"] = OperatorLimit.GetLimit(1710910);

            // ChildDataSource returns an empty table while no BillNo is posted, so the child grid
            // starts with no rows.
            Context["ChildGridData"] = ChildDataSource(SessionManager.ConnectionString);//第一次打开界面子表数据不显示
        }

        /// <summary>
        /// 栏位权限初始化
        /// </summary>
        protected override void BindLimit()
        {
            // The base call must run first because it is what leaves the Limits hash in Context
            // for the cast on the next line.
            base.BindLimit();
            IHashObject h = (IHashObject)Context["Limits"];

            int modifyLimit = 1410710, modifyCBLimit = 1410711, deleteLimit = 1430510, stopLimit = 1430610, checkLimit = 1431110;
            // Modifying needs both permission codes; if either is missing, the client gets false.
            Context["ModifyLimit"] = (OperatorLimit.GetLimit(modifyLimit) && OperatorLimit.GetLimit(modifyCBLimit));
            Context["DeleteLimit"] = OperatorLimit.GetLimit(deleteLimit);
            Context["StopLimit"] = OperatorLimit.GetLimit(stopLimit);

            // Auditing is offered only when the operator holds the permission and the
            // DocumentAuditStatus setting is true, and that setting defaults to false when absent.
            Context["CheckLimit"] = (OperatorLimit.GetLimit(checkLimit) && ConfigData.GeteValue<bool>(ConfigKey.DocumentAuditStatus, false, null));

            // The same flags are copied into the shared Limits hash, so the client sees them both
            // as separate Context keys and inside Limits.
            h["ModifyLimit"] = Context["ModifyLimit"];
            h["DeleteLimit"] = Context["DeleteLimit"];
            h["StopLimit"] = Context["StopLimit"];
            h["CheckLimit"] = Context["CheckLimit"];

            // The hash is written back under the same key so the updated flags travel with
            // Context.
            Context["Limits"] = h;
        }

        /// <summary>
        /// 菜单点
        /// </summary>
        /// <returns></returns>
        protected override int GetMenuId()
        {
            return 2023;
        }

        /// <summary>
        /// 主Grid数据
        /// </summary>
        /// <returns></returns>
        public override IPagerDataSource DataSource(string conString)
        {          
            // The first lambda builds one page of bill rows and the second builds the totals hash
            // from the same filters. When adding a filter, add it to both lambdas so the page and
            // its totals agree.
            return new GridSpPagerSource(pageParams,
                (re, task) =>
                {
                    IResultData pagedata = ObjectFactory.GetInstance<IResultData>();

                    // Paging falls back to page 1 with 15 rows when the client sends no values.
                    task.AddParameter("@PageNo", re.GetValue("PageNo", 1));
                    task.AddParameter("@PageSize", re.GetValue("PageSize", 15));
                    // With no dates posted, the bill date range runs from the first day of the
                    // current month to today, passed as yyyy-MM-dd text to match the GetSysPlan
                    // defaults.
                    task.AddParameter("@BillStartDate", re.GetValue("BillStartDate", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")));
                    task.AddParameter("@BillEndDate", re.GetValue("BillEndDate", Utils.GetCruDate().ToString("yyyy-MM-dd")));

                    // Empty strings stand for "no filter" on these text and ID parameters; how
                    // they are applied is left to the procedure.
                    task.AddParameter("@DlvStartDate", re.GetValue("DlvStartDate", ""));
                    task.AddParameter("@DlvEndDate", re.GetValue("DlvEndDate", ""));
                    task.AddParameter("@BillCode", re.GetValue("BillCode", ""));

                    task.AddParameter("@InWhsID", re.GetValue("InWhsID", ""));
                    task.AddParameter("@OutWhsID", re.GetValue("OutWhsID", ""));
                    task.AddParameter("@DeptID", re.GetValue("DeptID", ""));
                    task.AddParameter("@ElyID", re.GetValue("ElyID", ""));
                    task.AddParameter("@GoodsID", re.GetValue("GoodsID", ""));
                    task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                    // Each Match flag travels beside its text field and defaults to 0, the same
                    // value GetSysPlan sets.
                    task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                    task.AddParameter("@AbbName", re.GetValue("AbbName", string.Empty));
                    task.AddParameter("@AbbNameMatch", re.GetValue("AbbNameMatch", 0));
                    task.AddParameter("@Brand", re.GetValue("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                    task.AddParameter("@Spec", re.GetValue("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", re.GetValue("SpecMatch", 0));
                    task.AddParameter("@BarCode", re.GetValue("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));
                    task.AddParameter("@Description", re.GetValue("Description", ""));
                    task.AddParameter("@Summary", re.GetValue("Summary", ""));
                    // StopTag defaults to the Whole member of the enum, while GetSysPlan sends 0
                    // for the first load.
                    task.AddParameter("@StopTag", re.GetValue("StopTag", (int)StopTag.Whole));
                    // IsDraft defaults to 9 here when the client omits it, whereas the default
                    // plan sends 0.
                    task.AddParameter("@IsDraft", re.GetValue("IsDraft", 9));
                    task.AddParameter("@Stt", re.GetValue("Stt", ""));
                    task.AddParameter("@IsHistory", re.GetValue("IsHistory", 0));
                    task.AddParameter("@AuditStatus", re.GetValue("AuditStatus", ""));
                    // The operator ID is always taken from the session, never from the request.
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    DataTable dt = task.ExecuteProcedure("UP_PD_QueryStockAllotMList");
                    // SttShow is added after the procedure returns, so it exists only in this
                    // table and is filled from the numeric Stt of each row.
                    dt.Columns.Add("SttShow", typeof(string));
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Stt 0, 1 and 2 each map to their own display text; any other Stt value
                        // leaves SttShow unset.
                        if (Convert.ToInt32(dr["Stt"])==0)
                        {
                            dr["SttShow"]="未调用";
                        }
                        if (Convert.ToInt32(dr["Stt"]) == 1)
                        {
                            dr["SttShow"] = "部分调用";
                        }
                        if (Convert.ToInt32(dr["Stt"]) == 2)
                        {
                            dr["SttShow"] = "已完成";
                        }
                    }
                    pagedata.Data=dt;
                    return pagedata;
                },
                (re, task) =>
                {   
                    // The totals query takes the master filters without paging, IsDraft and
                    // AuditStatus, so the totals row covers every page of the filtered bills.
                    HashObject _params = new HashObject();
                    task.AddParameter("@BillStartDate", re.GetValue("BillStartDate", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")));
                    task.AddParameter("@BillEndDate", re.GetValue("BillEndDate", Utils.GetCruDate().ToString("yyyy-MM-dd")));

                    task.AddParameter("@DlvStartDate", re.GetValue("DlvStartDate", ""));
                    task.AddParameter("@DlvEndDate", re.GetValue("DlvEndDate", ""));
                    task.AddParameter("@BillCode", re.GetValue("BillCode", ""));

                    task.AddParameter("@InWhsID", re.GetValue("InWhsID", ""));
                    task.AddParameter("@OutWhsID", re.GetValue("OutWhsID", ""));
                    task.AddParameter("@DeptID", re.GetValue("DeptID", ""));
                    task.AddParameter("@ElyID", re.GetValue("ElyID", ""));
                    task.AddParameter("@GoodsID", re.GetValue("GoodsID", ""));
                    task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                    task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                    task.AddParameter("@AbbName", re.GetValue("AbbName", string.Empty));
                    task.AddParameter("@AbbNameMatch", re.GetValue("AbbNameMatch", 0));
                    task.AddParameter("@Brand", re.GetValue("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                    task.AddParameter("@Spec", re.GetValue("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", re.GetValue("SpecMatch", 0));
                    task.AddParameter("@BarCode", re.GetValue("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));
                    task.AddParameter("@Description", re.GetValue("Description", ""));
                    task.AddParameter("@Summary", re.GetValue("Summary", ""));
                    task.AddParameter("@StopTag", re.GetValue("StopTag", (int)StopTag.Whole));
                    task.AddParameter("@Stt", re.GetValue("Stt", ""));
                    task.AddParameter("@IsHistory", re.GetValue("IsHistory", 0));
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    DataTable dt = task.ExecuteProcedure("UP_PD_QuerySAMLSum");

                    // A zero FHTotal is sent as null so the totals row shows a blank instead of 0;
                    // any other value is passed through unchanged. The procedure is expected to
                    // return at least one row.
                    _params.Add("FHTotal", Convert.ToDecimal(dt.Rows[0]["FHTotal"]) == 0 ? null : dt.Rows[0]["FHTotal"]);

                    return _params;
                });
        }

        /// <summary>
        /// 子Grid数据
        /// </summary>
        /// <returns></returns>
        public IPagerDataSource ChildDataSource(string conString)
        {
            // Same shape as the master source: a page lambda and a totals lambda, both keyed on
            // the BillNo of the selected bill.
            return new GridSpPagerSource(pageParams,
                (re, task) =>
                {
                    IResultData pagedata = ObjectFactory.GetInstance<IResultData>();
                    // A missing or zero BillNo returns an empty table without calling the
                    // database; this is the path InitializeContext takes on first open.
                    if (re.GetValue<int>("BillNo", 0) == 0)
                    {
                        pagedata.Data = new DataTable();
                        return pagedata;
                    }

                    task.AddParameter("@PageNo", re.GetValue("PageNo", 1));
                    task.AddParameter("@PageSize", re.GetValue("PageSize", 15));
                    // Only the bill number and the goods filters reach the detail procedure; date,
                    // warehouse and status filters apply to the master grid only.
                    task.AddParameter("@BillNo", re.GetValue("BillNo", 0));
                    task.AddParameter("@GoodsID", re.GetValue("GoodsID", ""));                    
                    task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                    task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                    task.AddParameter("@AbbName", re.GetValue("AbbName", string.Empty));
                    task.AddParameter("@AbbNameMatch", re.GetValue("AbbNameMatch", 0));
                    task.AddParameter("@Brand", re.GetValue("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                    task.AddParameter("@Spec", re.GetValue("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", re.GetValue("SpecMatch", 0));
                    task.AddParameter("@BarCode", re.GetValue("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));
                    task.AddParameter("@StopTag", re.GetValue("StopTag", (int)StopTag.Whole));
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    DataTable dt = task.ExecuteProcedure("UP_PD_QueryStockAllotMDetailList");

                    // Price, Stt and SttShow are computed here for each row, not returned by the
                    // procedure.
                    dt.Columns.Add("Price", typeof(decimal));
                    dt.Columns.Add("Stt", typeof(int));
                    dt.Columns.Add("SttShow", typeof(string));
                    // Convfactor starts at 1 but is overwritten from the row before any use, so
                    // every row uses its own conversion factor.
                    decimal Convfactor = 1;
                    decimal BSQty;
                    decimal FHQty;
                    decimal FHPrice;
                    foreach (DataRow dr in dt.Rows)
                    {
                        #region 针对BillCode
                        // A DBNull FHQty gives an empty string from ToString, so rows with no
                        // shipped quantity are treated as not called, with price 0.
                        if (dr["FHQty"].ToString() == "")
                        {
                            dr["Price"] =0;
                            dr["Stt"] = "0";
                            dr["SttShow"] = "未调用";
                        }
                        else
                        {
                            Convfactor = Convert.ToDecimal(dr["Convfactor"]);
                            BSQty = Convert.ToDecimal(dr["BSQty"]);
                            FHQty = Convert.ToDecimal(dr["FHQty"]);

                            // Status is chosen by comparing the raw FHQty with BSQty: zero shipped
                            // gives 0, less than BSQty gives 1 (partial), and equal or more gives
                            // 2 (completed).
                            if (FHQty == 0)
                            {
                                dr["Price"] = 0;
                                dr["Stt"] = "0";
                                dr["SttShow"] = "未调用";
                            }
                            else if (FHQty < BSQty)
                            {
                                // Price per converted unit is FHTotal / FHQty * Convfactor,
                                // rounded to 8 places with halves away from zero; for example,
                                // FHTotal 120, FHQty 24 and Convfactor 12 give 120 / 24 * 12 = 60.
                                FHPrice = Math.Round(((Convert.ToDecimal(dr["FHTotal"]) / FHQty) * Convfactor), 8, MidpointRounding.AwayFromZero);
                                dr["Price"] = FHPrice;
                                dr["Stt"] = "1";
                                dr["SttShow"] = "部分调用";

                                // FHQty is rewritten in converted units only after the comparison
                                // and price have used the raw value; in the example, 24 / 12 = 2.
                                dr["FHQty"] = FHQty / Convfactor;
                            }
                            else
                            {
                                // Same price formula as the partial case; only the status values
                                // differ.
                                FHPrice = Math.Round(((Convert.ToDecimal(dr["FHTotal"]) / FHQty) * Convfactor), 8, MidpointRounding.AwayFromZero);
                                dr["Price"] = FHPrice;
                                dr["Stt"] = "2";
                                dr["SttShow"] = "已完成";
                                // As in the partial branch, the displayed quantity is divided by
                                // Convfactor after the comparison has used the raw value.
                                dr["FHQty"] = FHQty / Convfactor;
                                
                            }
                        }
                        #endregion
                    }



                    pagedata.Data = dt;

                    return pagedata;
                },
                (re, task) =>
                {
                    // The detail totals use the same filters as the page lambda, minus paging, so
                    // the totals row covers the whole filtered bill.
                    HashObject _params = new HashObject();

                    task.AddParameter("@BillNo", re.GetValue("BillNo", 0));
                    task.AddParameter("@GoodsID", re.GetValue("GoodsID", ""));
                    task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                    task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                    task.AddParameter("@AbbName", re.GetValue("AbbName", string.Empty));
                    task.AddParameter("@AbbNameMatch", re.GetValue("AbbNameMatch", 0));
                    task.AddParameter("@Brand", re.GetValue("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                    task.AddParameter("@Spec", re.GetValue("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", re.GetValue("SpecMatch", 0));
                    task.AddParameter("@BarCode", re.GetValue("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));
                    task.AddParameter("@StopTag", re.GetValue("StopTag", (int)StopTag.Whole));
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    DataTable dt = task.ExecuteProcedure("UP_PD_QuerySAMDTLSum");

                    // As in the master totals, a zero FHTotal becomes null so the client shows a
                    // blank.
                    _params.Add("FHTotal", Convert.ToDecimal(dt.Rows[0]["FHTotal"]) == 0 ? null : dt.Rows[0]["FHTotal"]);

                    return _params;
                });
        }

        /// <summary>
        /// 查询事件
        /// </summary>
        public override void InitializeQuery(Task task)
        {
           
        }

        /// <summary>
        /// 查询条件初始化
        /// </summary>
        /// <returns></returns>
        public override IHashObject GetSysPlan()
        {
            // These values seed the query form on first load and should match the fallbacks used
            // in DataSource.
            HashObject result = new HashObject();
            // First day of the current month, built from today's year and month.
            result["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            result["BillEndDate"] = DateTime.Now;
            result["StopTag"] = 0;

            // All three status checkboxes start ticked, so every status is shown by default.
            result["Stt_1"] = true;
            result["Stt_2"] = true;
            result["Stt_3"] = true;


            // IsDraft and the match modes start at 0, the same defaults the data sources fall back
            // to.
            result["IsDraft"] = 0;

            result["ModelMatch"] = 0;
            result["AbbNameMatch"] = 0;
            result["BrandMatch"] = 0;
            result["SpecMatch"] = 0;
            result["BarCodeMatch"] = 0;
            return result;
        }

        /// <summary>
        /// Returns true when the bill is in the archive table. With isChild set, id is a detail
        /// DID: the method finds that line's BillNo in the detail archive and then checks the bill
        /// archive.
        /// </summary>
        [WebMethod]
        public bool IsHis(long id, bool isChild)
        {
            bool result = false;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                string strSql = "";
                if (isChild)
                {
                    // The subquery expects a single archived detail row per DID; if the DID is not
                    // archived, the count is 0 and the method returns false.
                    strSql = "SELECT COUNT(1)[count] FROM PD_AllotReqBill_His WHERE BillNo=(SELECT BillNo FROM PD_AllotReqDetail_His WHERE DID=@id)";
                }
                else
                {
                    strSql = "SELECT COUNT(1)[count] FROM PD_AllotReqBill_His WHERE BillNo=@id";
                }
                task.AddParameter("@id", id);
                // ExecuteFirstRowSQL reads the aliased count column, and any positive count means
                // archived.
                result = Convert.ToInt32(task.ExecuteFirstRowSQL(strSql)["count"]) > 0;
            }
            return result;
        }


        /// <summary>
        /// Returns true when any detail line of the bill is referenced by an allot detail whose
        /// allot bill has Red = 0.
        /// </summary>
        [WebMethod]
        public bool CheckBefore(int id)
        {
            bool result = false;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // EXISTS is tested for each request detail o through ReqDID, so the count is the
                // number of request lines already used downstream.
                string strSql = @"SELECT COUNT(1)[count] FROM PD_AllotReqDetail o WHERE EXISTS(SELECT 1 FROM PD_AllotDetail dtl INNER JOIN PD_AllotBill p ON p.BillNo=dtl.BillNo WHERE p.Red=0 AND dtl.ReqDID=o.DID) AND o.BillNo=@id";
                task.AddParameter("@id", id);             
                result = Convert.ToInt32(task.ExecuteFirstRowSQL(strSql)["count"]) > 0;
            }
            return result;
        }



        /// <summary>
        /// Deleting needs the same permission code that BindLimit exposes as DeleteLimit, and
        /// returns false without touching the database if it is missing.
        /// </summary>
        [WebMethod]
        public bool DeleteData(int id)
        {
            bool result = false;
            if (!OperatorLimit.GetLimit(1430510))
            {
                return result;
            }
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // One batch removes the header and then every detail line of the bill; the result
                // is true when the combined affected count is positive.
                string strSql = @"DELETE FROM PD_AllotReqBill WHERE BillNo=@id DELETE FROM PD_AllotReqDetail WHERE BillNo=@id";
                task.AddParameter("@id", id);
                result = task.ExecuteNonQuerySQL(strSql) > 0;
            }
            return result;
        }

        /// <summary>
        /// Asks the database function UF_PD_GetBillStt for the bill's status and returns true only
        /// when the function returns "2", the same value the detail grid uses for completed.
        /// </summary>
        [WebMethod]
        public bool CheckStopData(int id)
        {
            bool result = false;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                string strSql = @"SELECT dbo.UF_PD_GetBillStt(@id,3)[Stt]";
                task.AddParameter("@id", id);
                if (task.ExecuteSQL(strSql).Rows[0]["Stt"].ToString()=="2")
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Stopping and starting both use the StopLimit permission code and return false when it is
        /// not held.
        /// </summary>
        [WebMethod]
        public bool StopData(int id)
        {
            bool result = false;
            if (!OperatorLimit.GetLimit(1430610))
            {
                return result;
            }
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // The header is always marked stopped, but only detail lines with outstanding
                // quantity (BSQty - ComQty > 0) are marked; fully completed lines keep their
                // StopTag.
                string strSql = @"UPDATE PD_AllotReqBill SET StopTag=1 WHERE BillNo=@id UPDATE PD_AllotReqDetail SET StopTag=1 WHERE BSQty-ComQty>0 AND BillNo=@id";
                task.AddParameter("@id", id);
                result = task.ExecuteNonQuerySQL(strSql) > 0;
            }
            return result;
        }

        [WebMethod]
        public bool StartData(int id)
        {
            bool result = false;
            if (!OperatorLimit.GetLimit(1430610))
            {
                return result;
            }
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Restarting clears StopTag on the header and on every detail line, including
                // lines StopData left untouched.
                string strSql = @"UPDATE PD_AllotReqBill SET StopTag=0 WHERE BillNo=@id UPDATE PD_AllotReqDetail SET StopTag=0 WHERE BillNo=@id";
                task.AddParameter("@id", id);
                result = task.ExecuteNonQuerySQL(strSql) > 0;
            }
            return result;
        }

        /// <summary>
        /// Stops one detail line (id is its DID, parID its bill). Returns 3 when the line's
        /// quantity is already fully generated, 1 when only the line was stopped, 2 when it was the
        /// last open line and the header was stopped too, and 0 or another count when the update
        /// failed and was rolled back.
        /// </summary>
        [WebMethod]
        public int StopDetailData(int parID, int id)
        {
            int result=0;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // 验证是否所有数量都已生成单据
                string strSql = @"IF EXISTS (SELECT 1 FROM PD_AllotReqDetail b WHERE DID=@id) 
                                    SELECT CASE WHEN ComQty-BSQty>=0 THEN '1' ELSE '0' END AS Flag FROM PD_AllotReqDetail WHERE DID=@id
                                ELSE 
                                    SELECT '0' AS Flag ";
                task.AddParameter("@id", id);
                // The flag is "1" only when the line exists and ComQty has reached BSQty; a
                // missing DID gives "0" and falls through to an update that matches nothing.
                if (task.ExecuteSQL(strSql).Rows[0]["Flag"].ToString() == "1")
                {
                    result = 3;
                }
                if (result==0)
                {
                    // The line update, the open-line count and the header update share one
                    // transaction so the header is never stopped unless the line was.
                    task.BeginTransaction();
                    strSql = @"UPDATE PD_AllotReqDetail SET StopTag=1 WHERE DID=@id";
                    task.AddParameter("@id", id);
                    result = task.ExecuteNonQuerySQL(strSql);
                    // Any count other than 1 means the DID was not found, so the work is undone
                    // and that count is returned.
                    if (result != 1)
                    {
                        task.RollbackTransaction();
                        return result;
                    }   

                    strSql = @"SELECT COUNT(1)[count] FROM PD_AllotReqDetail WHERE BillNo=@parID AND StopTag=0";
                    task.AddParameter("@parID", parID);

                    // When no line of the bill still has StopTag 0, the header is stopped as well
                    // and result becomes 2; a failed header update leaves 0, which rolls
                    // everything back.
                    if (Convert.ToInt32(task.ExecuteFirstRowSQL(strSql)["count"]) == 0)
                    {
                        strSql = @"UPDATE PD_AllotReqBill SET StopTag=1 WHERE BillNo=@parID";
                        task.AddParameter("@parID", parID);
                        result = task.ExecuteNonQuerySQL(strSql) > 0 ? 2 : 0;
                    }

                    // When other lines are still open, result is still 1 from the line update, so
                    // this check only catches a failed header update.
                    if (result==0)
                    {
                        task.RollbackTransaction();
                        return result;
                    }

                    task.CommitTransaction();
                }
            }
            return result;
        }

        /// <summary>
        /// Restarts one detail line and, if the bill header is stopped, the header too. Returns 1
        /// when only the line changed, 2 when the header was restarted as well, and 0 or another
        /// count after a rollback.
        /// </summary>
        [WebMethod]
        public int StartDetailData(int parID, int id)
        {
            int result = 0;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.BeginTransaction();
                string strSql = @"UPDATE PD_AllotReqDetail SET StopTag=0 WHERE DID=@id";
                task.AddParameter("@id", id);
                result = task.ExecuteNonQuerySQL(strSql);

                // If the DID does not match exactly one row, nothing is committed and that count
                // goes back to the client.
                if (result != 1)
                {
                    task.RollbackTransaction();
                    return result;
                }

                strSql = @"SELECT TOP 1 StopTag FROM PD_AllotReqBill WHERE BillNo=@parID";
                task.AddParameter("@parID", parID);

                // The header is reopened only when its StopTag equals StopTag.Stop, so restarting
                // any single line reopens a stopped bill.
                if (Convert.ToInt32(task.ExecuteFirstRowSQL(strSql)["StopTag"]) == (int)StopTag.Stop)
                {
                    strSql = @"UPDATE PD_AllotReqBill SET StopTag=0 WHERE BillNo=@parID";
                    task.AddParameter("@parID", parID);
                    // A failed header update sets result to 0, which the next check turns into a
                    // rollback of the line update as well.
                    result = task.ExecuteNonQuerySQL(strSql) > 0 ? 2 : 0;
                }

                if (result == 0)
                {
                    task.RollbackTransaction();
                    return result;
                }
                task.CommitTransaction();
            }
            return result;
        }

        /// <summary>
        /// Returns the current operator's permission for whatever code the client passes in.
        /// </summary>
        [WebMethod]
        public bool GetBuyBillLimit(int id)
        {
            return OperatorLimit.GetLimit(id);
        }

        /// <summary>
        /// 还原功能
        /// </summary>
        /// <param name="BillNo"></param>
        [WebMethod]
        public string doRestore(long BillNo)
        {
            // The batch returns early with SELECT 1 when the bill is not archived. Otherwise it
            // copies the header and then the details from the _His tables into the live tables
            // with IDENTITY_INSERT on, so BillNo and DID keep their values, and it deletes each
            // set of archive rows after copying it.
            string strSql = @"IF NOT EXISTS(SELECT 1 FROM PD_AllotReqBill_His WHERE BillNo=@BillNo) 
                            BEGIN 
	                            SELECT 1 RETURN 
                            END 
                            SET IDENTITY_INSERT PD_AllotReqBill ON 
                            INSERT INTO PD_AllotReqBill(BillNo,BillCode,BillDate,InWhsID,ElyID,DeptID,DlvDate,OutWhsID,Summary,[Description],BillQty,Creator,CreateTime,StopTag,IsDraft,AuditStatus) 
	                            SELECT BillNo,BillCode,BillDate,InWhsID,ElyID,DeptID,DlvDate,OutWhsID,Summary,[Description],BillQty,Creator,CreateTime,StopTag,IsDraft,AuditStatus 
	                            FROM PD_AllotReqBill_His 
	                            WHERE BillNo=@BillNo 
                            SET IDENTITY_INSERT PD_AllotReqBill OFF 
                            DELETE FROM PD_AllotReqBill_His WHERE BillNo=@BillNo 

                            SET IDENTITY_INSERT PD_AllotReqDetail ON 
                            INSERT INTO PD_AllotReqDetail(DID,BillNo,GoodsID,BarCode,Ppt1ID,Ppt2ID,OutWhsID,OutWhsPtID,InWhsID,InWhsPtID,UnitID,Convfactor,Qty,BSQty,Remark,StopTag,ComQty,ComTotal,InspectQty,BillDate) 
	                            SELECT DID,BillNo,GoodsID,BarCode,Ppt1ID,Ppt2ID,OutWhsID,OutWhsPtID,InWhsID,InWhsPtID,UnitID,Convfactor,Qty,BSQty,Remark,StopTag,ComQty,ComTotal,InspectQty,BillDate 
	                            FROM PD_AllotReqDetail_His 
	                            WHERE BillNo=@BillNo 
                            SET IDENTITY_INSERT PD_AllotReqDetail OFF 
                            DELETE FROM PD_AllotReqDetail_His WHERE BillNo=@BillNo";
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@BillNo", BillNo);
                // Every insert and delete in the batch runs in one transaction, so a failure
                // part-way leaves both the live and archive tables as they were.
                task.BeginTransaction();
                try
                {
                    int result = task.ExecuteIntSQL(strSql);
                    task.CommitTransaction();
                    // Only the early SELECT 1 produces 1; any other value returned by the
                    // completed batch is reported as a successful restore.
                    if (result == 1)
                    {
                        return "该单据未归档，无需执行还原操作";
                    }
                    else
                    {
                        return "单据归档还原成功";
                    }
                }
                catch
                {
                    // Any exception rolls back the whole batch, and the client gets a message
                    // instead of the exception.
                    task.RollbackTransaction();
                    return "归档还原过程中出现错误";
                }
            }
        }

        /// <summary>
        /// 查询审核状态
        /// </summary>
        /// <param name="BillNo"></param>
        /// <returns></returns>
        [WebMethod]
        public int QueryAuditStauts(long BillNo)
        {
            int result = 0;
            // The {0} slot selects the table: empty for the live PD_AllotReqBill and "_His" for
            // its archive.
            string strSql = @"SELECT AuditStatus FROM dbo.PD_AllotReqBill{0} WHERE BillNo = @BillNo";
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@BillNo", BillNo);
                // The live table is read first; the archive is queried only when no live row
                // exists for the BillNo.
                IHashObject hashItem = task.SelectFirstRow(string.Format(strSql, string.Empty));
                if (hashItem == null)
                {
                    hashItem = task.SelectFirstRow(string.Format(strSql, "_His"));
                }
                // When the bill is in neither table, the method returns 0.
                if (hashItem != null)
                {
                    result = Convert.ToInt32(hashItem["AuditStatus"]);
                }
            }
            return result;
        }
    }
}
