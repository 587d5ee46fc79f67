/*
 * Serves a report page over order bills and their detail lines, backed by stored procedures and
 * direct SQL on the bill, detail and history tables. InitializeContext fills the page Context with
 * layout values, captions, permission flags, two formula sets and the detail-grid source.
 * DataSource and ChildDataSource each return a GridSpPagerSource whose delegates read filters from
 * the request, run a list or sum procedure, and add status text and outstanding amounts. The web
 * methods act on one bill or line by number: status checks, stop and start, delete, archive
 * lookups and restore. Each one opens its own Task on the session connection string and reads the
 * operator from SessionManager.
 */
using System;
using System.Collections.Generic;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Model;
using StructureMap;
using System.Data;
using D9.Interface.Model;

namespace D9.Report.Buy
{
    public partial class BuyOrderm : ReportParent
    {
        /// <summary>
        /// 初始页面数据
        /// </summary>
        public override void InitializeContext()
        {
            // Keeps half of what remains after subtracting 135 from the client height (1000 is
            // passed to GetClientHeight); for example, a value of 1035 gives 450.
            Context["ClientHeight"] = (Context.GetClientHeight(1000) - 135) / 2;
            // Both captions fall back to the built-in text when the configuration has no value for
            // the key.
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);
            // Permission flags are looked up once when the page starts and travel to the client
            // inside Context.
            Context["ViewDetailLimit"] = OperatorLimit.GetLimit(1220410);
            Context["ReductionLimit"] = OperatorLimit.GetLimit(1710910);
            // The detail-grid source is built here and stored in Context, so the page carries it
            // from the start instead of asking for it later.
            Context["ChildGridData"] = ChildDataSource(SessionManager.ConnectionString);
            Context["UseBtypeCode"] = ConfigData.GeteValue<bool>(ConfigKey.UseBtypeCode, false);
            Context["AllowQueryHisData"] = ConfigData.GeteValue<bool>(ConfigKey.AllowQueryHisData, false);

            //获取业务选项
            IHashObject f = GetFormula(10011);
            // Module 10011 supplies the bill-level formula. Module 10012 below supplies the detail
            // formula. Both ids also appear in GetConfigModuleID.
            AddClientContext("formula", f);
            //获取业务选项
            IHashObject fd = GetFormula(10012);
            AddClientContext("formuladetail", fd);
        }
        /// <summary>
        /// Returns the same two module ids that InitializeContext passes to GetFormula. Keep both
        /// places in step when a module is added or removed.
        /// </summary>
        protected override System.Collections.Generic.List<int> GetConfigModuleID()
        {
            return new System.Collections.Generic.List<int>(
            new int[] { 10011, 10012 });
        }        
        /// <summary>
        /// 获取枚举存储方案
        /// </summary>
        /// <returns></returns>
        public override IHashObject GetSysPlan()
        {
            // Default filter values: bill dates run from the first day of the current month to
            // now, all three Stt flags are on, StopTag is 0, IsDraft is 9 (also the default the
            // list query uses), and every match mode is 0.
            IHashObject hash = new HashObject();
            // Midnight on day 1 of the current month. On any day in March, for example, this is
            // March 1 at 00:00.
            hash["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            hash["BillEndDate"] = DateTime.Now;
            hash["Stt_1"] = true;
            hash["Stt_2"] = true;
            hash["Stt_3"] = true;
            hash["StopTag"] = 0;
            hash["IsDraft"] = 9;
            hash["ModelMatch"] = 0;
            hash["GoodsAbbNameMatch"] = 0;
            hash["BrandMatch"] = 0;
            hash["SpecMatch"] = 0;
            hash["BarCodeMatch"] = 0;
            return hash;
        }

        /// <summary>
        /// 页面数据源
        /// </summary>
        /// <returns></returns>
        public override IPagerDataSource DataSource(string conString)
        {
            // Three delegates are passed after pageParams: a flag check, the paged row query, and
            // the sum query for the footer. Each reads its own filters from the request object re.
            return new GridSpPagerSource(pageParams,
                (re, task) =>
                {
                    // Returns the request's IsContinueFirst flag, or false when the request does
                    // not carry it.
                    return re.GetValue<bool>("IsContinueFirst", false);
                },
                (re, task) =>
                {
                    // Every filter defaults when absent. Strings default to empty, match modes to
                    // 0, the page to 1 and the page size to 15.
                    IResultData rs = ObjectFactory.GetInstance<IResultData>();
                    task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                    // Dates go to the procedure as yyyy-MM-dd strings. When the request has none,
                    // they default to the current month's first day and today.
                    task.AddParameter("@BillStartDate", re.GetValue<string>("BillStartDate", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")));
                    task.AddParameter("@BillEndDate", re.GetValue<string>("BillEndDate", Utils.GetCruDate().ToString("yyyy-MM-dd")));
                    task.AddParameter("@DlvStartDate", re.GetValue<string>("DlvStartDate", ""));
                    task.AddParameter("@DlvEndDate", re.GetValue<string>("DlvEndDate", ""));
                    task.AddParameter("@BillCode", re.GetValue<string>("BillCode", ""));
                    task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                    task.AddParameter("@WhsID", re.GetValue<string>("WhsID", ""));
                    task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", ""));

                    task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                    task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                    task.AddParameter("@GoodsAbbName", re.GetValue<string>("GoodsAbbName", string.Empty));
                    task.AddParameter("@GoodsAbbNameMatch", re.GetValue<int>("GoodsAbbNameMatch", 0));

                    task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));

                    task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));

                    task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));

                    task.AddParameter("@Description", re.GetValue<string>("Description", ""));
                    task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));
                    
                    // Stt is sent as a string, unlike the other status filters, which are read as
                    // int.
                    task.AddParameter("@Stt", re.GetValue<string>("Stt", ""));
                    task.AddParameter("@StopTag", re.GetValue<int>("StopTag", (int)StopTag.Whole));
                    task.AddParameter("@IsDraft", re.GetValue<int>("IsDraft", 9));
                    task.AddParameter("@AuditStatus", re.GetValue<string>("AuditStatus", ""));
                    task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                    // The operator id always comes from the session, never from the request.
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    task.AddParameter("@BtypeAddr", re.GetValue<string>("BtypeAddr", ""));
                    task.AddParameter("@BtypePhone", re.GetValue<string>("BtypePhone", ""));
                    // SttShow, NotComQTY and NotComTotal are added after the procedure returns.
                    // The procedure must not return columns with these names, or Columns.Add
                    // throws a DuplicateNameException.
                    DataTable dt = task.ExecuteProcedure("UP_PD_QueryBuyOrdermList");
                    dt.Columns.Add("SttShow", typeof(string));
                    dt.Columns.Add("NotComQTY", typeof(decimal));
                    dt.Columns.Add("NotComTotal", typeof(decimal));
                    foreach (DataRow row in dt.Rows)
                    {
                        // Stt 0, 1 and 2 each map to their own label. Any other value leaves
                        // SttShow as DBNull. Stt, BillQty, DHQty, Total and DHTotal must not be
                        // DBNull, because Convert throws an InvalidCastException on DBNull.
                        if (Convert.ToInt32(row["Stt"]) == 0)
                        {
                            row["SttShow"] = "未调用";
                        }
                        if(Convert.ToInt32(row["Stt"]) == 1)
                        {
                            row["SttShow"] = "部分调用";
                        }
                        if(Convert.ToInt32(row["Stt"]) == 2)
                        {
                            row["SttShow"] = "已完成";
                        }
                        // Outstanding values are order minus delivered. For example, BillQty 100
                        // with DHQty 40 gives NotComQTY 60, and Total 500 with DHTotal 200 gives
                        // NotComTotal 300.
                        row["NotComQTY"] = Convert.ToDecimal(row["BillQty"]) - Convert.ToDecimal(row["DHQty"]);
                        row["NotComTotal"] = Convert.ToDecimal(row["Total"]) - Convert.ToDecimal(row["DHTotal"]);
                    }
                    rs.Data = dt;
                    return rs;
                },
                (re, task) =>
                {
                    // Takes the same filters as the row query except PageNo, PageSize and
                    // AuditStatus, so the totals cover every matching bill rather than one page.
                    IHashObject hash = new HashObject();
                    task.AddParameter("@BillStartDate", re.GetValue<string>("BillStartDate", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")));
                    task.AddParameter("@BillEndDate", re.GetValue<string>("BillEndDate", Utils.GetCruDate().ToString("yyyy-MM-dd")));
                    task.AddParameter("@DlvStartDate", re.GetValue<string>("DlvStartDate", ""));
                    task.AddParameter("@DlvEndDate", re.GetValue<string>("DlvEndDate", ""));
                    task.AddParameter("@BillCode", re.GetValue<string>("BillCode", ""));
                    task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@DeptID", re.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", re.GetValue<string>("ElyID", ""));
                    task.AddParameter("@WhsID", re.GetValue<string>("WhsID", ""));
                    task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", ""));

                    task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                    task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                    task.AddParameter("@GoodsAbbName", re.GetValue<string>("GoodsAbbName", string.Empty));
                    task.AddParameter("@GoodsAbbNameMatch", re.GetValue<int>("GoodsAbbNameMatch", 0));

                    task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));

                    task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));

                    task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));

                    task.AddParameter("@Description", re.GetValue<string>("Description", ""));
                    task.AddParameter("@Summary", re.GetValue<string>("Summary", ""));
                    
                    task.AddParameter("@Stt", re.GetValue<string>("Stt", ""));
                    task.AddParameter("@StopTag", re.GetValue<int>("StopTag", (int)StopTag.Whole));
                    task.AddParameter("@IsDraft", re.GetValue<int>("IsDraft", 9));
                    task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    task.AddParameter("@BtypeAddr", re.GetValue<string>("BtypeAddr", ""));
                    task.AddParameter("@BtypePhone", re.GetValue<string>("BtypePhone", ""));
                    // Only the first row is read. The procedure must return at least one row, or
                    // Rows[0] throws.
                    DataTable dt = task.ExecuteProcedure("UP_PD_QueryBOLSum");
                    // A sum that equals zero is stored as null instead of 0.
                    hash.Add("Total", Convert.ToDecimal(dt.Rows[0]["Total"]) == decimal.Zero ? null : dt.Rows[0]["Total"]);
                    hash.Add("DHTotal", Convert.ToDecimal(dt.Rows[0]["DHTotal"]) == decimal.Zero ? null : dt.Rows[0]["DHTotal"]);
                    hash.Add("BillQty", Convert.ToDecimal(dt.Rows[0]["BillQty"]) == decimal.Zero ? null : dt.Rows[0]["BillQty"]);
                    hash.Add("DHQty", Convert.ToDecimal(dt.Rows[0]["DHQty"]) == decimal.Zero ? null : dt.Rows[0]["DHQty"]);
                    // Convert.ToDecimal(null) returns 0, so a nulled sum counts as zero here. For
                    // example, BillQty 120 with DHQty nulled from 0 gives NotComQty 120. The two
                    // difference entries are never nulled, so a fully delivered set gives 0.
                    hash.Add("NotComQty", Convert.ToDecimal(hash["BillQty"]) - Convert.ToDecimal(hash["DHQty"]));
                    hash.Add("NotComTotal", Convert.ToDecimal(hash["Total"]) - Convert.ToDecimal(hash["DHTotal"]));
                    //自定义
                    hash["IndexNumberDefined1"] = dt.Columns.Contains("IndexNumberDefined1") ? dt.Rows[0]["IndexNumberDefined1"] : "";
                    // Each custom sum IndexNumberDefined1 to IndexNumberDefined10 is copied only
                    // when the procedure returns that column, and is set to an empty string
                    // otherwise. The hash therefore always holds all ten keys.
                    hash["IndexNumberDefined2"] = dt.Columns.Contains("IndexNumberDefined2") ? dt.Rows[0]["IndexNumberDefined2"] : "";
                    hash["IndexNumberDefined3"] = dt.Columns.Contains("IndexNumberDefined3") ? dt.Rows[0]["IndexNumberDefined3"] : "";
                    hash["IndexNumberDefined4"] = dt.Columns.Contains("IndexNumberDefined4") ? dt.Rows[0]["IndexNumberDefined4"] : "";
                    hash["IndexNumberDefined5"] = dt.Columns.Contains("IndexNumberDefined5") ? dt.Rows[0]["IndexNumberDefined5"] : "";
                    hash["IndexNumberDefined6"] = dt.Columns.Contains("IndexNumberDefined6") ? dt.Rows[0]["IndexNumberDefined6"] : "";
                    hash["IndexNumberDefined7"] = dt.Columns.Contains("IndexNumberDefined7") ? dt.Rows[0]["IndexNumberDefined7"] : "";
                    hash["IndexNumberDefined8"] = dt.Columns.Contains("IndexNumberDefined8") ? dt.Rows[0]["IndexNumberDefined8"] : "";
                    hash["IndexNumberDefined9"] = dt.Columns.Contains("IndexNumberDefined9") ? dt.Rows[0]["IndexNumberDefined9"] : "";
                    hash["IndexNumberDefined10"] = dt.Columns.Contains("IndexNumberDefined10") ? dt.Rows[0]["IndexNumberDefined10"] : "";
                    return hash;
                });
        }
        /// <summary>
        /// Adds nothing to the task. Every parameter used in this class is added inside the grid
        /// delegates and the web methods.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }

        /// <summary>
        /// Supplies the detail grid for one bill. It gets only the row delegate and the sum
        /// delegate, with no flag check.
        /// </summary>
        public IPagerDataSource ChildDataSource(string conString)
        {
            return new GridSpPagerSource(pageParams,

                (re, task) =>
                {
                    IResultData rs = ObjectFactory.GetInstance<IResultData>();
                    // A missing or zero BillNo returns an empty table without running the
                    // procedure.
                    if (re.GetValue<int>("BillNo", 0) == 0)
                    {
                        rs.Data = new DataTable();
                        return rs;
                    }                        
                    task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BillNo", re.GetValue<int>("BillNo", 0));
                    task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", ""));
                    task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                    task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                    task.AddParameter("@GoodsAbbName", re.GetValue<string>("GoodsAbbName", string.Empty));
                    task.AddParameter("@GoodsAbbNameMatch", re.GetValue<int>("GoodsAbbNameMatch", 0));

                    task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));

                    task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));

                    task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));

                    task.AddParameter("@StopTag", re.GetValue<int>("StopTag", (int)StopTag.Whole));
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    DataTable dt = task.ExecuteProcedure("UP_PD_QueryBuyOrdermDetailList");
                    // Stt is computed per line below rather than read from the procedure.
                    dt.Columns.Add("Stt", typeof(int));//采购定单执行状态
                    dt.Columns.Add("SttShow", typeof(string));
                    dt.Columns.Add("NotComQTY", typeof(decimal));
                    dt.Columns.Add("NotComTotal", typeof(decimal));
                    // These two values are reassigned for every row that has a delivered quantity,
                    // so nothing carries over between rows.
                    decimal ConvfactorTemp = 1;
                    decimal QtyTemp = 0;
                    foreach (DataRow row in dt.Rows)
                    {
                        // DBNull.ToString() is an empty string, so this branch handles lines with
                        // no delivered quantity. The whole Qty and Total are outstanding, and
                        // DHTotal is not read.
                        if(row["DHQty"].ToString() == "")
                        {
                            row["Stt"] = "0";
                            row["SttShow"] = "未调用";
                            row["NotComQTY"] = Convert.ToDecimal(row["Qty"]);
                            row["NotComTotal"] = Convert.ToDecimal(row["Total"]);
                        }
                        else
                        {
                            // The delivered quantity is divided by Convfactor to put it in the
                            // line's unit. The division happens before the zero check, so
                            // Convfactor must be nonzero even when DHQty is 0, or a
                            // DivideByZeroException is thrown.
                            ConvfactorTemp = Convert.ToDecimal(row["Convfactor"]);
                            decimal DHQty = Convert.ToDecimal(row["DHQty"]);
                            QtyTemp = DHQty / ConvfactorTemp;
                            // A delivered quantity of zero keeps status 0, and DHQty stays 0.
                            if(DHQty == decimal.Zero)
                            {
                                row["Stt"] = "0";
                                row["SttShow"] = "未调用";
                            }
                            else if(QtyTemp < Convert.ToDecimal(row["Qty"]))
                            {
                                row["Stt"] = "1";
                                row["SttShow"] = "部分调用";
                                // DHQty is overwritten with the converted value, so the grid shows
                                // it and NotComQTY is computed in the line's unit.
                                row["DHQty"] = QtyTemp;
                            }
                            else
                            {
                                row["Stt"] = "2";
                                row["SttShow"] = "已完成";
                                row["DHQty"] = QtyTemp;
                            }
                            row["NotComQTY"] = Convert.ToDecimal(row["Qty"]) - Convert.ToDecimal(row["DHQty"]);
                            // DHTotal is used as returned, with no conversion. In this branch it
                            // must not be DBNull.
                            row["NotComTotal"] = Convert.ToDecimal(row["Total"]) - Convert.ToDecimal(row["DHTotal"]);
                        }
                    }
                    rs.Data = dt;
                    return rs;
                },

                (re, task) =>
                {
                    // The two null entries are removed by Clear below before the real sums go in.
                    IHashObject hash = new HashObject();
                    hash.Add("Total", null);
                    hash.Add("DHTotal", null);
                    // Unlike the row delegate, this one has no early exit. The sum procedure runs
                    // even when BillNo is 0.
                    task.AddParameter("@BillNo", re.GetValue<int>("BillNo", 0));
                    task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", ""));
                    task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                    task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                    task.AddParameter("@GoodsAbbName", re.GetValue<string>("GoodsAbbName", string.Empty));
                    task.AddParameter("@GoodsAbbNameMatch", re.GetValue<int>("GoodsAbbNameMatch", 0));

                    task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));

                    task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));

                    task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));

                    task.AddParameter("@StopTag", re.GetValue<int>("StopTag", (int)StopTag.Whole));
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    DataTable dt = task.ExecuteProcedure("UP_PD_QueryBODTLSum");
                    hash.Clear();
                    hash.Add("Total", Convert.ToDecimal(dt.Rows[0]["Total"]) == decimal.Zero ? null : dt.Rows[0]["Total"]);
                    hash.Add("DHTotal", Convert.ToDecimal(dt.Rows[0]["DHTotal"]) == decimal.Zero ? null : dt.Rows[0]["DHTotal"]);
                    // Zero sums become null here, the same way as in the bill-level totals.
                    hash.Add("Qty", Convert.ToDecimal(dt.Rows[0]["Qty"]) == decimal.Zero ? null : dt.Rows[0]["Qty"]);
                    hash.Add("DHQty", Convert.ToDecimal(dt.Rows[0]["DHQty"]) == decimal.Zero ? null : dt.Rows[0]["DHQty"]);
                    // A nulled value converts to 0. For example, Qty 50 with DHQty nulled from 0
                    // gives NotComQty 50.
                    hash.Add("NotComQty", Convert.ToDecimal(hash["Qty"]) - Convert.ToDecimal(hash["DHQty"]));
                    hash.Add("NotComTotal", Convert.ToDecimal(hash["Total"]) - Convert.ToDecimal(hash["DHTotal"]));
                    //自定义
                    hash["DetailNumberDefined1"] = dt.Columns.Contains("DetailNumberDefined1") ? dt.Rows[0]["DetailNumberDefined1"] : "";
                    // Each custom sum DetailNumberDefined1 to DetailNumberDefined10 is copied when
                    // present and set to an empty string when absent, so all ten keys are always
                    // set.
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
        /// Returns true only when UF_PD_GetBillStt(id, 1) yields "2". A NULL result converts to an
        /// empty string and gives false.
        /// </summary>
        [WebMethod]
        public bool CheckStopData(long id)
        {
            bool rlt = false;
            // The using block disposes the Task when the method returns.
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                string sql = "SELECT dbo.UF_PD_GetBillStt(@id,1)[Stt]";
                task.AddParameter("@id", id);
                if(task.ExecuteSQL(sql).Rows[0]["Stt"].ToString() == "2")
                {
                    rlt = true;
                }

            }
            return rlt;
        }

        //终止
        [WebMethod]
        public bool StopData(long id)
        {
            bool rlt = false;
            // Without permission 1230110, the method returns false and changes nothing. BindLimit
            // checks the same id for StopLimit.
            if (!OperatorLimit.GetLimit(1230110))
            {
                return rlt;
            }
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Both updates run in one batch. The bill is flagged, but only the detail lines
                // where BSQty still exceeds ComQty are flagged; finished lines keep their StopTag.
                // The method returns true when the batch reports any affected row.
                string sql = @"UPDATE PD_PchOrdBill SET StopTag=1 WHERE BillNo=@id
                               UPDATE PD_PchOrdDetail SET StopTag=1 WHERE BSQty-ComQty>0 AND BillNo=@id";
                task.AddParameter("@id", id);
                rlt = task.ExecuteNonQuerySQL(sql) > 0;
            }
            return rlt;
        }

        //开启
        [WebMethod]
        public bool StartData(long id)
        {
            bool rlt = false;
            // StartData is gated by the same permission as StopData.
            if (!OperatorLimit.GetLimit(1230110))
            {
                return rlt;
            }
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Unlike StopData, this clears StopTag on the bill and on every one of its detail
                // lines, whatever their quantities.
                string sql = @"UPDATE PD_PchOrdBill SET StopTag=0 WHERE BillNo=@id
                             UPDATE PD_PchOrdDetail SET StopTag=0 WHERE BillNo=@id";
                task.AddParameter("@id", id);
                rlt = task.ExecuteNonQuerySQL(sql) > 0;
            }
            return rlt;
        }

        //明细行终止
        [WebMethod]
        public int StopDetailData(long parID, long id)
        {
            int rlt = 0;//0：失败 1：成功 2：终止主单成功 3：已经有采购数据，不允许终止
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // Flag is '1' when ComQty has reached BSQty. For example, BSQty 10 with ComQty 10
                // gives '1', and the method returns 3 with nothing updated. An unknown DID gives
                // '0', so the update below touches no row and the method returns 0.
                string sql = @"IF EXISTS (SELECT 1 FROM PD_PchOrdDetail b WHERE DID=@id) 
                                    SELECT CASE WHEN ComQty-BSQty>=0 THEN '1' ELSE '0' END AS Flag FROM PD_PchOrdDetail WHERE DID=@id
                                ELSE 
                                    SELECT '0' AS Flag ";
                task.AddParameter("@id", id);
                if (task.ExecuteSQL(sql).Rows[0]["Flag"].ToString() == "1")
                {
                    rlt = 3;
                }
                if(rlt == 0)
                {
                    // The transaction starts only after the check passes. The check itself runs
                    // outside it.
                    task.BeginTransaction();
                    sql = @"UPDATE PD_PchOrdDetail SET StopTag=1 WHERE DID=@id";
                    task.AddParameter("@id", id);
                    rlt = task.ExecuteNonQuerySQL(sql);
                    // If the update touches a number of rows other than one, everything is rolled
                    // back and that count is returned.
                    if (rlt != 1)
                    {
                        task.RollbackTransaction();
                        return rlt;
                    }
                    // Counts the lines of the bill that are still open. When the last one has just
                    // been stopped, the bill itself is stopped and the result becomes 2. Otherwise
                    // the result stays 1 from the update above.
                    sql = @"SELECT COUNT(1)[count] FROM PD_PchOrdDetail WHERE BillNo=@parID AND StopTag=0";
                    task.AddParameter("@parID", parID);
                    if (Convert.ToInt32(task.ExecuteFirstRowSQL(sql)["count"]) == 0)
                    {
                        sql = @"UPDATE PD_PchOrdBill SET StopTag=1 WHERE BillNo=@parID";
                        task.AddParameter("@parID", parID);
                        // If stopping the bill changes no row, the result becomes 0 and the
                        // transaction is rolled back below.
                        rlt = task.ExecuteNonQuerySQL(sql) > 0 ? 2 : 0;
                    }
                    if (rlt == 0)
                    {
                        task.RollbackTransaction();
                        return rlt;
                    }
                    // The commit is reached with a result of 1 or 2.
                    task.CommitTransaction();
                }
            }
            return rlt;
        }

        //明细行开启
        [WebMethod]
        public int StartDetailData(long parID, long id)
        {
            // There is no completion check here, so any line can be reopened.
            int rlt = 0;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.BeginTransaction();
                string sql = @"UPDATE PD_PchOrdDetail SET StopTag=0 WHERE DID=@id";
                task.AddParameter("@id", id);
                rlt = task.ExecuteNonQuerySQL(sql);
                // Anything other than exactly one updated line rolls back and returns that count.
                if (rlt != 1)
                {
                    task.RollbackTransaction();
                    return rlt;
                }
                sql = @"SELECT TOP 1 StopTag FROM PD_PchOrdBill WHERE BillNo=@parID";
                task.AddParameter("@parID", parID);
                // The bill is reopened only when its StopTag equals StopTag.Stop; that success
                // gives 2. If the bill is not stopped, the result stays 1 from the line update.
                if (Convert.ToInt32(task.ExecuteFirstRowSQL(sql)["StopTag"]) == (int)StopTag.Stop)
                {
                    sql = @"UPDATE PD_PchOrdBill SET StopTag=0 WHERE BillNo=@parID";
                    task.AddParameter("@parID", parID);
                    rlt = task.ExecuteNonQuerySQL(sql) > 0 ? 2 : 0;
                }
                if (rlt == 0)
                {
                    task.RollbackTransaction();
                    return rlt;
                }
                task.CommitTransaction();
                
            }
            return rlt;
        }

        [WebMethod]
        public bool IsHis(long id, bool isChild)
        {
            // When isChild is true, id is a detail DID: the method finds that line's bill in the
            // detail history table and checks the bill history table. When isChild is false, id is
            // a BillNo. A DID missing from the detail history table makes the subquery NULL, the
            // count 0, and the result false.
            bool rlt = false;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                string sql = "";
                if (isChild)
                {
                    //当前选择是明细行，判断主单是否已经归档
                    sql = "SELECT COUNT(1)[count] FROM PD_PchOrdBill_His WHERE BillNo=(SELECT BillNo FROM PD_PchOrdDetail_His WHERE DID=@id)";
                }
                else
                {
                    sql = "SELECT COUNT(1)[count] FROM PD_PchOrdBill_His WHERE BillNo=@id";
                }
                task.AddParameter("@id", id);
                rlt = Convert.ToInt32(task.ExecuteFirstRowSQL(sql)["count"]) > 0;
            }
            return rlt;
        }

        [WebMethod]
        public bool CheckBefore(long id)
        {
            bool rlt = false;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // True when at least one detail line of the bill is referenced, through OrdDID, by
                // a detail row of a bill with Red=0.
                string sql = @"SELECT COUNT(1)[count] FROM PD_PchOrdDetail o WHERE EXISTS(SELECT 1 FROM PD_PchDetail dtl INNER JOIN PD_PchBill p ON p.BillNo=dtl.BillNo WHERE p.Red=0 AND dtl.OrdDID=o.DID) AND o.BillNo=@id";
                task.AddParameter("@id", id);
                rlt = Convert.ToInt32(task.ExecuteFirstRowSQL(sql)["count"]) > 0;
            }
            return rlt;
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns></returns>
        [WebMethod]
        public bool DeleteData(long id)
        {
            bool rlt = false;
            // Requires permission 1230010, the same id BindLimit uses for DeleteLimit. Without it,
            // the method returns false.
            if (!OperatorLimit.GetLimit(1230010))
            {
                return rlt;
            }
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // The bill and its details are deleted in one batch, and the method returns true
                // when the batch reports any affected row.
                string sql = @"DELETE FROM PD_PchOrdBill WHERE BillNo=@id 
                               DELETE FROM PD_PchOrdDetail WHERE BillNo=@id";
                task.AddParameter("@id", id);
                rlt = task.ExecuteNonQuerySQL(sql) > 0;
            }
            return rlt;
        }

        /// <summary>
        /// 获取权限
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns></returns>
        [WebMethod]
        public bool GetBuyBillLimit(int id)
        {
            // Returns the permission for whatever id the client passes.
            return OperatorLimit.GetLimit(id);
        }

        /// <summary>
        /// 归档还原
        /// </summary>
        /// <param name="BillNo">编号</param>
        /// <returns></returns>
        [WebMethod]
        public string doRestore(long BillNo)
        {
            // If the bill is not in the history table, the batch selects 1 and stops, which
            // produces the "not archived" message below. Otherwise the bill, then its details, are
            // copied back with their original BillNo and DID values and removed from history. SQL
            // Server needs the explicit column lists while IDENTITY_INSERT is on, and allows it on
            // only one table at a time, hence the OFF before the next ON. A column added to these
            // tables must be added to both lists.
            string sql = @"IF NOT EXISTS(SELECT 1 FROM PD_PchOrdBill_His WHERE BillNo=@BillNo) 
                            BEGIN 
	                            SELECT 1 RETURN 
                            END 
                            SET IDENTITY_INSERT PD_PchOrdBill ON 
                            INSERT INTO PD_PchOrdBill(BillNo,BillCode,BillDate,DlvDate,BTypeID,DeptID,ElyID,WhsID,BillQty,BTDTotal,Total,Creator,CreateTime,Summary,[Description],Stt,StopTag,AuditStatus,IsDraft) 
	                            SELECT BillNo,BillCode,BillDate,DlvDate,BTypeID,DeptID,ElyID,WhsID,BillQty,BTDTotal,Total,Creator,CreateTime,Summary,[Description],Stt,StopTag,AuditStatus,IsDraft 
	                            FROM PD_PchOrdBill_His 
	                            WHERE BillNo=@BillNo 
                            SET IDENTITY_INSERT PD_PchOrdBill OFF 
                            DELETE FROM PD_PchOrdBill_His WHERE BillNo=@BillNo 

                            SET IDENTITY_INSERT PD_PchOrdDetail ON 
                            INSERT INTO PD_PchOrdDetail(DID,BillNo,BillDate,BarCode,GoodsID,Ppt1ID,Ppt2ID,WhsID,WhsPtID,UnitID,Convfactor,Price,DiscPrice,TaxPrice,Qty,BSQty,Total,DiscTotal,TaxTotal,Discount,TaxRate,Tax,ComQty,ComTotal,Stt,Gift,StopTag,Remark,PriceID) 
	                            SELECT DID,BillNo,BillDate,BarCode,GoodsID,Ppt1ID,Ppt2ID,WhsID,WhsPtID,UnitID,Convfactor,Price,DiscPrice,TaxPrice,Qty,BSQty,Total,DiscTotal,TaxTotal,Discount,TaxRate,Tax,ComQty,ComTotal,Stt,Gift,StopTag,Remark,PriceID 
	                            FROM PD_PchOrdDetail_His 
	                            WHERE BillNo=@BillNo 
                            SET IDENTITY_INSERT PD_PchOrdDetail OFF 
                            DELETE FROM PD_PchOrdDetail_His WHERE BillNo=@BillNo";
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@BillNo",BillNo);
                // The whole batch runs in one transaction. Any exception rolls it back and returns
                // the error text.
                task.BeginTransaction();
                try
                {
                    int i = task.ExecuteIntSQL(sql);
                    // The commit happens before the result is checked, including when there was
                    // nothing to restore.
                    task.CommitTransaction();
                    if(i == 1)
                    {
                        return "该单据未归档，无需执行还原操作";
                    }
                    // Any result other than 1 is reported as a successful restore.
                    return "单据归档还原成功";
                }
                catch
                {
                    task.RollbackTransaction();
                    return "归档还原过程中出现错误";
                }
            }
        }

        protected override void BindLimit()
        {
            // The base call runs first, because the Limits hash read next is taken from Context,
            // and it must already be there for the writes below.
            base.BindLimit();
            IHashObject Limits = (IHashObject)Context["Limits"];
            int ifChangeD = 1210010;    //调用采购订单权限
            int ifChangeC = 1210011;    //修改查询已终止单据权限
            int ifDelete = 1230010;     //采购定单--删除
            int ifStop = 1230110;       //采购定单--终止
            // ModifyLimit is true only when the operator holds both permissions.
            Context["ModifyLimit"] = OperatorLimit.GetLimit(ifChangeD) && OperatorLimit.GetLimit(ifChangeC);
            Context["DeleteLimit"] = OperatorLimit.GetLimit(ifDelete);
            Context["StopLimit"] = OperatorLimit.GetLimit(ifStop);
            //重新绑定权限
            Limits["ModifyLimit"] = Context["ModifyLimit"];
            Limits["DeleteLimit"] = Context["DeleteLimit"];
            Limits["StopLimit"] = Context["StopLimit"];
            Context["Limits"] = Limits;
        }
        protected override int GetMenuId()
        {
            return 1503;
        }
    }
}
