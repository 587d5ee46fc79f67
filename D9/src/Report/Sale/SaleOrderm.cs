/*
 * Serves a sale order report. It fills the page context, feeds a master grid of orders and a
 * detail grid of their lines from stored procedures, and offers web methods that stop, restart,
 * delete, check and restore orders. InitializeContext stores settings, limits, formulas and the
 * detail grid source, and GetSysPlan supplies the default filter values. DataSource pairs a paged
 * row loader with a totals loader that take nearly the same filters, and ChildDataSource does the
 * same for one order's lines, keyed by BillNo. Each web method opens its own Task on the session
 * connection string, and the ones that stop, restart or delete whole orders first check an
 * operator limit.
 */
using System;
using System.Data;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
using System.Collections.Generic;
using Dapper;

namespace D9.Report.Sale
{
    /// <summary>
    /// Overrides the ReportParent hooks and adds the web methods the page calls. Every database
    /// call here uses SessionManager.ConnectionString, so results follow the signed-in session.
    /// </summary>
    public class SaleOrderm : ReportParent
    {
        public override void InitializeContext()
        {
            // The stored height is half of what remains after 135 is taken from the client height:
            // if GetClientHeight returns 1000, this stores (1000 - 135) / 2, that is 865 halved.
            Context["ClientHeight"] = (Context.GetClientHeight(1000) - 135) / 2;
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);
            // GetLimit yields a bool for each code, so the page receives plain true/false flags
            // for these two limits.
            Context["ViewDetailLimit"] = OperatorLimit.GetLimit(1320410);
            Context["ReductionLimit"] = OperatorLimit.GetLimit(1710910);
            // The detail grid's source is built here and stored in Context; it is the object
            // ChildDataSource returns, so changes to the detail query belong in that method.
            Context["ChildGridData"] = ChildDataSource(SessionManager.ConnectionString);
            Context["UseBtypeCode"] = ConfigData.GeteValue<bool>(ConfigKey.UseBtypeCode);
            Context["AllowQueryHisData"] = ConfigData.GeteValue<bool>(ConfigKey.AllowQueryHisData);
            
            // Formula module 20011 goes to the client as "formula" and 20012 as "formuladetail".
            // GetConfigModuleID lists the same two IDs, so change both places together.
            var formula = GetFormula(20011);
            AddClientContext("formula", formula, true);

            var detailFormula = GetFormula(20012);
            AddClientContext("formuladetail", detailFormula, true);

        }
        
        /// <summary>
        /// Default filter plan: bill dates from the first day of the current month up to now, all
        /// three Stt flags on, StopTag 0 and IsDraft 9.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            HashObject pageParams = new HashObject();
            // For a run on the 17th, the start is the 1st of that month at midnight and the end is
            // the current time, so today is covered up to now.
            pageParams["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            pageParams["BillEndDate"] = DateTime.Now;
            pageParams["Stt_1"] = true;
            pageParams["Stt_2"] = true;
            pageParams["Stt_3"] = true;
            pageParams["StopTag"] = 0;
            pageParams["IsDraft"] = 9;
            return pageParams;
        }

        /// <summary>
        /// Must list the same module IDs that InitializeContext passes to GetFormula.
        /// </summary>
        protected override List<int> GetConfigModuleID()
        {
            return new List<int> {20011, 20012};
        }

        /// <summary>
        /// Builds the master grid source from three delegates. The first returns the request's
        /// IsContinueFirst flag, or false if it is absent. The second loads one page of orders, and
        /// the third loads the footer totals. pageParams is the inherited field.
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            IPagerDataSource data = new GridSpPagerSource(pageParams, (re, task) => re.GetValue("IsContinueFirst", false), (re, task) =>
            {
                var result = ObjectFactory.GetInstance<IResultData>();
                // PageNo defaults to 1 and PageSize to 15 when the request omits them. The totals
                // delegate below sends neither.
                task.AddParameter("@PageNo", re.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue("PageSize", 15));
                // Missing bill dates fall back to the Utils dates formatted yyyy-MM-dd. The other
                // id and text filters fall back to empty strings.
                task.AddParameter("@BillStartDate", re.GetValue("BillStartDate", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")));
                task.AddParameter("@BillEndDate", re.GetValue("BillEndDate", Utils.GetCruDate().ToString("yyyy-MM-dd")));
                task.AddParameter("@DlvStartDate", re.GetValue("DlvStartDate", ""));
                task.AddParameter("@DlvEndDate", re.GetValue("DlvEndDate", ""));
                task.AddParameter("@BillCode", re.GetValue("BillCode", ""));
                task.AddParameter("@BTypeID", re.GetValue("BTypeID", ""));
                task.AddParameter("@DeptID", re.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue("ElyID", ""));
                task.AddParameter("@WhsID", re.GetValue("WhsID", ""));
                task.AddParameter("@GoodsID", re.GetValue("GoodsID", ""));
                
                // Each text filter travels with a Match flag that defaults to 0. The pairs are
                // passed as they are, and the procedure decides how to match.
                task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", re.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", re.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));

                task.AddParameter("@Description", re.GetValue("Description", ""));
                task.AddParameter("@Summary", re.GetValue("Summary", ""));
                task.AddParameter("@Stt", re.GetValue("Stt", ""));
                // StopTag defaults to StopTag.Whole when the request lacks it, while GetSysPlan's
                // plan carries 0.
                task.AddParameter("@StopTag", re.GetValue("StopTag", (int)StopTag.Whole));
                task.AddParameter("@IsDraft", re.GetValue("IsDraft", 9));
                task.AddParameter("@AuditStatus", re.GetValue("AuditStatus", ""));
                task.AddParameter("@IsHistory", re.GetValue("IsHistory", 0));
                // OperatorID is taken from the session, not the request, so the procedure always
                // receives the signed-in user.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@BtypeAddr", re.GetValue("BtypeAddr", ""));
                task.AddParameter("@BtypePhone", re.GetValue("BtypePhone", ""));
              
                // After the procedure returns, three display columns are added and filled for each
                // row: SttShow, the remaining quantity and the remaining amount.
                var dt = task.ExecuteProcedure("UP_PD_QuerySaleOrdermList");
                dt.Columns.Add("SttShow", Type.GetType("System.String"));
                dt.Columns.Add("NotComQTY", Type.GetType("System.Decimal"));
                dt.Columns.Add("NotComTotal", Type.GetType("System.Decimal"));
                foreach (DataRow row in dt.Rows)
                {
                    // Stt 0, 1 and 2 map to the not-called, partly-called and completed labels.
                    // Any other value leaves SttShow as DBNull.
                    if (Convert.ToInt32(row["Stt"]) == 0)
                    {
                        row["SttShow"] = "未调用";
                    }
                    if (Convert.ToInt32(row["Stt"]) == 1)
                    {
                        row["SttShow"] = "部分调用";
                    }
                    if (Convert.ToInt32(row["Stt"]) == 2)
                    {
                        row["SttShow"] = "已完成";
                    }
                    // Remaining equals ordered minus delivered. BillQty 10 and DHQty 4 give
                    // NotComQTY 6, and Total 500 with DHTotal 200 give NotComTotal 300.
                    row["NotComQTY"] = Convert.ToDecimal(row["BillQty"]) - Convert.ToDecimal(row["DHQty"]);
                    row["NotComTotal"] = Convert.ToDecimal(row["Total"]) - Convert.ToDecimal(row["DHTotal"]);
                }
                result.Data = dt;
                return result;
            }, (re, task) =>
            {
                // Footer totals. The filter list mirrors the page query except for PageNo,
                // PageSize and AuditStatus. Keep the two lists in step so that a new filter also
                // reaches this procedure.
                IHashObject Sumresult = new HashObject();
                task.AddParameter("@BillStartDate", re.GetValue("BillStartDate", Utils.GetCruMonthFirstDate().ToString("yyyy-MM-dd")));
                task.AddParameter("@BillEndDate", re.GetValue("BillEndDate", Utils.GetCruDate().ToString("yyyy-MM-dd")));
                task.AddParameter("@DlvStartDate", re.GetValue("DlvStartDate", ""));
                task.AddParameter("@DlvEndDate", re.GetValue("DlvEndDate", ""));
                task.AddParameter("@BillCode", re.GetValue("BillCode", ""));
                task.AddParameter("@BTypeID", re.GetValue("BTypeID", ""));
                task.AddParameter("@DeptID", re.GetValue("DeptID", ""));
                task.AddParameter("@ElyID", re.GetValue("ElyID", ""));
                task.AddParameter("@WhsID", re.GetValue("WhsID", ""));
                task.AddParameter("@GoodsID", re.GetValue("GoodsID", ""));
                
                task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", re.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", re.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));

                task.AddParameter("@Description", re.GetValue("Description", ""));
                task.AddParameter("@Summary", re.GetValue("Summary", ""));
                task.AddParameter("@Stt", re.GetValue("Stt", ""));
                task.AddParameter("@IsDraft", re.GetValue("IsDraft", 9));
                task.AddParameter("@StopTag", re.GetValue("StopTag", (int)StopTag.Whole));
                task.AddParameter("@IsHistory", re.GetValue("IsHistory", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@BtypeAddr", re.GetValue("BtypeAddr", ""));
                task.AddParameter("@BtypePhone", re.GetValue("BtypePhone", ""));
              
                // Only the first row of the procedure's result is read.
                var dt = task.ExecuteProcedure("UP_PD_QuerySOLSum");
                // A zero total is stored as null rather than 0.
                Sumresult.Add("Total", Convert.ToDecimal(dt.Rows[0]["Total"]) == 0 ? null : dt.Rows[0]["Total"]);
                Sumresult.Add("DHTotal", Convert.ToDecimal(dt.Rows[0]["DHTotal"]) == 0 ? null : dt.Rows[0]["DHTotal"]);

                Sumresult.Add("BillQty", Convert.ToDecimal(dt.Rows[0]["BillQty"]) == 0 ? null : dt.Rows[0]["BillQty"]);
                Sumresult.Add("DHQty", Convert.ToDecimal(dt.Rows[0]["DHQty"]) == 0 ? null : dt.Rows[0]["DHQty"]);
                // Convert.ToDecimal turns a null entry into 0, so the difference still works.
                // BillQty 12 with DHQty 0 (stored as null) gives NotComQty 12 - 0 = 12, and two
                // nulls give 0.
                Sumresult.Add("NotComQty", Convert.ToDecimal(Sumresult["BillQty"]) - Convert.ToDecimal(Sumresult["DHQty"]));
                Sumresult.Add("NotComTotal", Convert.ToDecimal(Sumresult["Total"]) - Convert.ToDecimal(Sumresult["DHTotal"]));
                // The ten custom number totals are copied when the procedure returns those
                // columns. A missing column yields an empty string, so all ten keys are always
                // present.
                Sumresult["IndexNumberDefined1"] = dt.Columns.Contains("IndexNumberDefined1") ? dt.Rows[0]["IndexNumberDefined1"] : "";
                Sumresult["IndexNumberDefined2"] = dt.Columns.Contains("IndexNumberDefined2") ? dt.Rows[0]["IndexNumberDefined2"] : "";
                Sumresult["IndexNumberDefined3"] = dt.Columns.Contains("IndexNumberDefined3") ? dt.Rows[0]["IndexNumberDefined3"] : "";
                Sumresult["IndexNumberDefined4"] = dt.Columns.Contains("IndexNumberDefined4") ? dt.Rows[0]["IndexNumberDefined4"] : "";
                Sumresult["IndexNumberDefined5"] = dt.Columns.Contains("IndexNumberDefined5") ? dt.Rows[0]["IndexNumberDefined5"] : "";
                Sumresult["IndexNumberDefined6"] = dt.Columns.Contains("IndexNumberDefined6") ? dt.Rows[0]["IndexNumberDefined6"] : "";
                Sumresult["IndexNumberDefined7"] = dt.Columns.Contains("IndexNumberDefined7") ? dt.Rows[0]["IndexNumberDefined7"] : "";
                Sumresult["IndexNumberDefined8"] = dt.Columns.Contains("IndexNumberDefined8") ? dt.Rows[0]["IndexNumberDefined8"] : "";
                Sumresult["IndexNumberDefined9"] = dt.Columns.Contains("IndexNumberDefined9") ? dt.Rows[0]["IndexNumberDefined9"] : "";
                Sumresult["IndexNumberDefined10"] = dt.Columns.Contains("IndexNumberDefined10") ? dt.Rows[0]["IndexNumberDefined10"] : "";

                return Sumresult;
            });
            return data;
        }

        public override void InitializeQuery(Task task)
        {
        }

        /// <summary>
        /// Detail grid source for one order's lines, built from two delegates: one loads a page and
        /// the other loads the totals, both filtered by the request's BillNo. Unlike DataSource, no
        /// IsContinueFirst delegate is passed.
        /// </summary>
        public IPagerDataSource ChildDataSource(string conString)
        {
            IPagerDataSource data = new GridSpPagerSource(pageParams, (re, task) =>
            {
                var result = ObjectFactory.GetInstance<IResultData>();
                // When BillNo is absent or 0, no procedure runs and an empty DataTable without
                // columns is returned.
                if (re.GetValue("BillNo", 0) == 0)
                {
                    result.Data = new DataTable();
                    return result;
                }
                task.AddParameter("@PageNo", re.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue("PageSize", 15));
                task.AddParameter("@BillNo", re.GetValue("BillNo", 0));
                task.AddParameter("@GoodsID", re.GetValue("GoodsID", ""));
                
                task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", re.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", re.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));
                
                task.AddParameter("@StopTag", re.GetValue("StopTag", (int)StopTag.Whole));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                var dt = task.ExecuteProcedure("UP_PD_QuerySaleOrdermDetailList");
                // Stt is derived here in code from the delivered quantity, whereas in the master
                // grid the procedure supplies it.
                dt.Columns.Add("Stt", Type.GetType("System.Int32"));
                dt.Columns.Add("SttShow", Type.GetType("System.String"));
                dt.Columns.Add("NotComQTY", Type.GetType("System.Decimal"));
                dt.Columns.Add("NotComTotal", Type.GetType("System.Decimal"));
                // ConvFactor carries over between rows, but it is reassigned before each use.
                decimal ConvFactor = 1;
                decimal DHQty;
                foreach (DataRow row in dt.Rows)
                {
                    // DBNull prints as an empty string, so this branch handles lines with no
                    // delivered quantity. Such a line gets status 0, and its remaining quantity
                    // and amount equal its Qty and Total.
                    if (row["DHQty"].ToString()=="")
                    {
                        row["Stt"] = "0";
                        row["SttShow"] = "未调用";
                        row["NotComQTY"] = row["Qty"];
                        row["NotComTotal"] = row["Total"];
                    } 
                    else
                    {
                        // DHQty is divided by Convfactor before comparing with Qty. For example,
                        // Convfactor 12 and DHQty 24 give 2.
                        ConvFactor = Convert.ToDecimal(row["Convfactor"]);
                        DHQty = Convert.ToDecimal(row["DHQty"]);
                        //调用主单位数量
                        decimal SaleOrderDHQty = DHQty / ConvFactor;
                        // A zero DHQty gives status 0 and stays 0. DHQty is overwritten with the
                        // converted figure only in the other two branches.
                        if (DHQty == 0)
                        {
                            row["Stt"] = "0";
                            row["SttShow"] = "未调用";
                        }
                        else if (SaleOrderDHQty < Convert.ToDecimal(row["Qty"]))
                        {
                            row["Stt"] = "1";
                            row["SttShow"] = "部分调用";
                            row["DHQty"] = SaleOrderDHQty;
                        }
                        else
                        {
                            row["Stt"] = "2";
                            row["SttShow"] = "已完成";
                            row["DHQty"] = SaleOrderDHQty;
                        }

                        row["NotComQTY"] = Convert.ToDecimal(row["Qty"]) - Convert.ToDecimal(row["DHQty"]);
                        // DHTotal is used as returned, with no Convfactor step.
                        row["NotComTotal"] = Convert.ToDecimal(row["Total"]) - Convert.ToDecimal(row["DHTotal"]);
                    }
                 
                }
                result.Data = dt;
                return result;
            }, (re, task) =>
            {
                // The two entries added here are removed by Clear once the procedure has run, and
                // the totals are then added again from its first row.
                IHashObject Sumresult = new HashObject();
                Sumresult.Add("Total", null);
                Sumresult.Add("DHTotal", null);
                task.AddParameter("@BillNo", re.GetValue("BillNo", 0));
                task.AddParameter("@GoodsID", re.GetValue("GoodsID", ""));
                
                task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", re.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", re.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue("BarCodeMatch", 0));

                task.AddParameter("@StopTag", re.GetValue("StopTag", (int)StopTag.Whole));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                var dt = task.ExecuteProcedure("UP_PD_QuerySODTLSum");
                Sumresult.Clear();
                // Uses the same null-for-zero rule as the master footer. Qty 8 with DHQty 0 gives
                // NotComQty 8 - 0 = 8.
                Sumresult.Add("Total", Convert.ToDecimal(dt.Rows[0]["Total"]) == 0 ? null : dt.Rows[0]["Total"]);
                Sumresult.Add("DHTotal", Convert.ToDecimal(dt.Rows[0]["DHTotal"]) == 0 ? null : dt.Rows[0]["DHTotal"]);
                Sumresult.Add("Qty", Convert.ToDecimal(dt.Rows[0]["Qty"]) == 0 ? null : dt.Rows[0]["Qty"]);
                Sumresult.Add("DHQty", Convert.ToDecimal(dt.Rows[0]["DHQty"]) == 0 ? null : dt.Rows[0]["DHQty"]);
                Sumresult.Add("NotComQty", Convert.ToDecimal(Sumresult["Qty"]) - Convert.ToDecimal(Sumresult["DHQty"]));
                Sumresult.Add("NotComTotal", Convert.ToDecimal(Sumresult["Total"]) - Convert.ToDecimal(Sumresult["DHTotal"]));
                // DetailNumberDefined1 to 10 follow the same rule: copied when the column exists,
                // an empty string otherwise.
                Sumresult["DetailNumberDefined1"] = dt.Columns.Contains("DetailNumberDefined1") ? dt.Rows[0]["DetailNumberDefined1"] : "";
                Sumresult["DetailNumberDefined2"] = dt.Columns.Contains("DetailNumberDefined2") ? dt.Rows[0]["DetailNumberDefined2"] : "";
                Sumresult["DetailNumberDefined3"] = dt.Columns.Contains("DetailNumberDefined3") ? dt.Rows[0]["DetailNumberDefined3"] : "";
                Sumresult["DetailNumberDefined4"] = dt.Columns.Contains("DetailNumberDefined4") ? dt.Rows[0]["DetailNumberDefined4"] : "";
                Sumresult["DetailNumberDefined5"] = dt.Columns.Contains("DetailNumberDefined5") ? dt.Rows[0]["DetailNumberDefined5"] : "";
                Sumresult["DetailNumberDefined6"] = dt.Columns.Contains("DetailNumberDefined6") ? dt.Rows[0]["DetailNumberDefined6"] : "";
                Sumresult["DetailNumberDefined7"] = dt.Columns.Contains("DetailNumberDefined7") ? dt.Rows[0]["DetailNumberDefined7"] : "";
                Sumresult["DetailNumberDefined8"] = dt.Columns.Contains("DetailNumberDefined8") ? dt.Rows[0]["DetailNumberDefined8"] : "";
                Sumresult["DetailNumberDefined9"] = dt.Columns.Contains("DetailNumberDefined9") ? dt.Rows[0]["DetailNumberDefined9"] : "";
                Sumresult["DetailNumberDefined10"] = dt.Columns.Contains("DetailNumberDefined10") ? dt.Rows[0]["DetailNumberDefined10"] : "";
                return Sumresult;
            });
            return data;
        }

        /// <summary>
        /// Returns true only when UF_PD_GetBillStt(id, 2) yields 2 for the order, compared as text
        /// through ToString. Any other status gives false.
        /// </summary>
        [WebMethod]
        public bool CheckStopData(int id) 
        {
            bool result = false;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                string strSql = @"SELECT dbo.UF_PD_GetBillStt(@id,2)[Stt]";
                task.AddParameter("@id", id);
                DataTable dt = task.ExecuteSQL(strSql);
                if (dt.Rows[0]["Stt"].ToString() == "2")
                {
                    result=true;
                }
                
            }
            return result;
        }

        /// <summary>
        /// Stops a whole order. Without limit 1330110 it returns false and changes nothing. The
        /// batch sets StopTag on the header and only on lines whose BSQty - ComQty is above 0, so
        /// the other lines keep their tag. The result is true when the batch reports affected rows.
        /// </summary>
        [WebMethod]
        public bool StopData(int id)
        {
            bool result = false;
            if (!OperatorLimit.GetLimit(1330110))
            {
                return result;
            }
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                string strSql = @"UPDATE PD_SellOrdBill SET StopTag=1 WHERE BillNo=@id UPDATE PD_SellOrdDetail SET StopTag=1 WHERE BSQty-ComQty>0 AND BillNo=@id";
                task.AddParameter("@id", id);
                result = task.ExecuteNonQuerySQL(strSql) > 0; 
            }
            return result;
        }

        /// <summary>
        /// Restarts an order under the same 1330110 limit. It clears StopTag on the header and on
        /// every line of the order, including lines that StopData left untouched.
        /// </summary>
        [WebMethod]
        public bool StartData(int id)
        {
            bool result = false;
            if (!OperatorLimit.GetLimit(1330110))
            {
                return result;
            }
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                string strSql = @"UPDATE PD_SellOrdBill SET StopTag=0 WHERE BillNo=@id UPDATE PD_SellOrdDetail SET StopTag=0 WHERE BillNo=@id";
                task.AddParameter("@id", id);
                result = task.ExecuteNonQuerySQL(strSql) > 0;
            }
            return result;

        }

        /// <summary>
        /// Stops line DID = id of order parID and returns a code. 3 means the line's ComQty already
        /// reaches BSQty, so nothing is changed. 0 means no row was updated and the work was rolled
        /// back. 2 means the last running line was stopped and the header was stopped with it. Any
        /// other value is the row count from the line update.
        /// </summary>
        [WebMethod]
        public int StopDetailData(int parID, int id)
        {
            int result = 0;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // A missing line also yields Flag 0, so the update step then finds no row and the
                // method returns 0.
                string strSql = @"IF EXISTS (SELECT 1 FROM PD_SellOrdDetail b WHERE DID=@id) 
                                    SELECT CASE WHEN ComQty-BSQty>=0 THEN '1' ELSE '0' END AS Flag FROM PD_SellOrdDetail WHERE DID=@id
                                ELSE 
                                    SELECT '0' AS Flag ";
                task.AddParameter("@id", id);
                DataTable dt = task.ExecuteSQL(strSql);
                if (dt.Rows[0]["Flag"].ToString() == "1")
                {
                    result = 3;
                }
                
                if (result == 0)
                {
                    task.BeginTransaction();
                    strSql = @"UPDATE PD_SellOrdDetail SET StopTag=1 WHERE DID=@id";
                    task.AddParameter("@id", id);
                    result = task.ExecuteNonQuerySQL(strSql);
                    if (result == 0)
                    {
                        task.RollbackTransaction();
                        return result;
                    }
                    // Counts the lines of the order that are still running. The header gets
                    // StopTag 1 only when none remain, within the same transaction.
                    strSql = @"SELECT COUNT(1)[count] FROM PD_SellOrdDetail WHERE BillNo=@parID AND StopTag=0";
                    task.AddParameter("@parID", parID);
                    if (Convert.ToInt32(task.ExecuteFirstRowSQL(strSql)["count"]) == 0)
                    {
                        strSql = @"UPDATE PD_SellOrdBill SET StopTag=1 WHERE BillNo=@parID";
                        task.AddParameter("@parID", parID);
                        result = task.ExecuteNonQuerySQL(strSql) > 0 ? 2 : 0;
                    }
                    // If the header update touches nothing, the line update is rolled back too, so
                    // the line and the header change together.
                    if (result == 0)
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
        /// Restarts line DID = id and returns 1 when only the line changed, or 2 when the order
        /// header was stopped and has been restarted as well. On a failed update it rolls back and
        /// returns the affected count.
        /// </summary>
        [WebMethod]
        public int StartDetailData(int parID, int id)
        {
            int result = 0;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.BeginTransaction();
                string strSql = @"UPDATE PD_SellOrdDetail SET StopTag=0 WHERE DID=@id";
                task.AddParameter("@id", id);
                result = task.ExecuteNonQuerySQL(strSql);
                // Exactly one row must change. Zero or several rows roll back the transaction and
                // return that count.
                if (result != 1)
                {
                    task.RollbackTransaction();
                    return result;
                }

                strSql = @"SELECT TOP 1 StopTag FROM PD_SellOrdBill WHERE BillNo=@parID";
                task.AddParameter("@parID", parID);
                // The header is restarted only if its StopTag equals StopTag.Stop, so restarting
                // any line of a stopped order restarts the order itself.
                if (Convert.ToInt32(task.ExecuteFirstRowSQL(strSql)["StopTag"]) == (int)StopTag.Stop)
                {
                    strSql = @"UPDATE PD_SellOrdBill SET StopTag=0 WHERE BillNo=@parID";
                    task.AddParameter("@parID", parID);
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
        /// Looks in the archive tables. With isChild, id is a line DID whose BillNo is taken from
        /// the archived lines; otherwise id is the BillNo. Returns true when the archived header
        /// exists.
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
                    strSql = @"SELECT COUNT(1)[count] FROM PD_SellOrdBill_His WHERE BillNo=(SELECT BillNo FROM PD_SellOrdDetail_His WHERE DID=@id)";

                }
                else
                {
                    strSql = @"SELECT COUNT(1)[count] FROM PD_SellOrdBill_His WHERE BillNo=@id";

                }
                task.AddParameter("@id", id);
                result =Convert.ToInt32(task.ExecuteFirstRowSQL(strSql)["count"]) > 0;
            }
            return result;
        }

        [WebMethod]
        public bool CheckBefore(int id)
        {
            bool result = false;
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                // True when any line of the order is referenced through OrdDID by a sale line
                // whose sale bill has Red = 0.
                string strSql = @"SELECT COUNT(1)[count] FROM PD_SellOrdDetail o WHERE EXISTS(SELECT 1 FROM PD_SellDetail dtl INNER JOIN PD_SellBill p ON p.BillNo=dtl.BillNo WHERE p.Red=0 AND dtl.OrdDID=o.DID) AND o.BillNo=@id";

                task.AddParameter("@id", id);
                result = Convert.ToInt32(task.ExecuteFirstRowSQL(strSql)["count"]) > 0;
            }
            return result;
        }

        /// <summary>
        /// Deletes the header and all lines of the order, gated by limit 1330010. The result is
        /// true when the batch reports affected rows.
        /// </summary>
        [WebMethod]
        public bool DeleteData(int id)
        {
            bool result = false;
            if (!OperatorLimit.GetLimit(1330010))
            {
                return result;
            }
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                string strSql = "DELETE FROM PD_SellOrdBill WHERE BillNo=@id " +
                                "DELETE FROM PD_SellOrdDetail WHERE BillNo=@id";
                task.AddParameter("@id", id);
                result = task.ExecuteNonQuerySQL(strSql) > 0;
            }
            return result;
        }

        /// <summary>
        /// Lets the page check any limit code on the server and returns OperatorLimit.GetLimit for
        /// the given id.
        /// </summary>
        [WebMethod]
        public bool GetSaleBillLimit(int id)
        {
            return D9.BLL.Login.OperatorLimit.GetLimit(id);

        }

        /// <summary>
        /// 对数据进行归档还原操作
        /// </summary>
        /// <param name="BillNo"></param>
        /// <returns></returns>
        [WebMethod]
        public string doRestore(long BillNo)
        {
            //判断数据是是否存在归档表中，若不存在则进行返回提示，否则插入数据，并删除历史数据
            string sql = @"IF NOT EXISTS(SELECT 1 FROM PD_SellOrdBill_His WHERE BillNo=@BillNo) 
                            BEGIN 
	                            SELECT 1 RETURN 
                            END 
                            SET IDENTITY_INSERT PD_SellOrdBill ON 
                            INSERT INTO PD_SellOrdBill(BillNo,BillCode,BillDate,DlvDate,BTypeID,DeptID,ElyID,WhsID,BillQty,BTDTotal,Total,Creator,CreateTime,Summary,[Description],Stt,StopTag,IsDraft,AuditStatus) 
	                            SELECT BillNo,BillCode,BillDate,DlvDate,BTypeID,DeptID,ElyID,WhsID,BillQty,BTDTotal,Total,Creator,CreateTime,Summary,[Description],Stt,StopTag,IsDraft,AuditStatus
	                            FROM PD_SellOrdBill_His 
	                            WHERE BillNo=@BillNo 
                            SET IDENTITY_INSERT PD_SellOrdBill OFF 
                            DELETE FROM PD_SellOrdBill_His WHERE BillNo=@BillNo 

                            SET IDENTITY_INSERT PD_SellOrdDetail ON 
                            INSERT INTO PD_SellOrdDetail(DID,BillNo,BillDate,BarCode,GoodsID,Ppt1ID,Ppt2ID,WhsID,WhsPtID,UnitID,Convfactor,Price,DiscPrice,TaxPrice,Qty,BSQty,Total,DiscTotal,TaxTotal,Discount,TaxRate,Tax,ComQty,ComTotal,Stt,Gift,StopTag,Remark,PriceID) 
	                            SELECT DID,BillNo,BillDate,BarCode,GoodsID,Ppt1ID,Ppt2ID,WhsID,WhsPtID,UnitID,Convfactor,Price,DiscPrice,TaxPrice,Qty,BSQty,Total,DiscTotal,TaxTotal,Discount,TaxRate,Tax,ComQty,ComTotal,Stt,Gift,StopTag,Remark,PriceID 
	                            FROM PD_SellOrdDetail_His 
	                            WHERE BillNo=@BillNo 
                            SET IDENTITY_INSERT PD_SellOrdDetail OFF 
                            DELETE FROM PD_SellOrdDetail_His WHERE BillNo=@BillNo";
            // The script runs as one batch inside a transaction. If the archived header is absent,
            // it selects 1 and returns early. Otherwise it copies the header and then the lines
            // back with IDENTITY_INSERT on, so BillNo and DID keep their values, and deletes each
            // archived copy after inserting it.
            using (Task task = new Task(SessionManager.ConnectionString))
            {
                task.AddParameter("@BillNo", BillNo);
                //开始事务   
                task.BeginTransaction();
                try
                {
                    // A result of 1 means the early exit. The commit comes before this check, and
                    // in that case it commits no changes.
                    int result = task.ExecuteIntSQL(sql);
                    task.CommitTransaction();
                    if (result == 1)
                    {
                        return "该单据未归档，无需执行还原操作";
                    }
                    return "单据归档还原成功";
                }
                catch
                {
                    //事务回滚
                    task.RollbackTransaction();
                    // Any exception rolls back the header and lines together and returns an error
                    // message instead of rethrowing.
                    return "归档还原过程中出现错误";
                }
            }

        }

        /// <summary>
        /// Adds the page's own limit flags to the Limits hash. This relies on base.BindLimit having
        /// placed an IHashObject in Context["Limits"] beforehand.
        /// </summary>
        protected override void BindLimit()
        {
            base.BindLimit();
            IHashObject limits = (IHashObject)Context["Limits"];
            int modifyLimit = 1310010;
            int modifyDetailLimit = 1310011;
            int deleteLimit = 1330010;
            int stopLimit = 1330110;


            // Modify needs both codes: holding 1310010 without 1310011 gives false.
            Context["ModifyLimit"] = OperatorLimit.GetLimit(modifyLimit) && OperatorLimit.GetLimit(modifyDetailLimit);
            // deleteLimit and stopLimit repeat the codes checked in DeleteData, StopData and
            // StartData, so change them together.
            Context["DeleteLimit"] = OperatorLimit.GetLimit(deleteLimit);
            Context["StopLimit"] = OperatorLimit.GetLimit(stopLimit);

            // Each flag is written to Context and also into the Limits hash, which is then stored
            // back.
            limits["ModifyLimit"] = Context["ModifyLimit"];
            limits["DeleteLimit"] = Context["DeleteLimit"];
            limits["StopLimit"] = Context["StopLimit"];
            Context["Limits"] = limits;
        }

        protected override int GetMenuId()
        {
            return 1002;
        }
    }
}
