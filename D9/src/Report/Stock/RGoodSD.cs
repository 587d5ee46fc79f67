/*
 * Serves the goods stock-detail ledger report page. InitializeContext prepares display flags and,
 * once a query has been submitted, opening totals; GetSysPlan supplies default criteria;
 * DataSource wires three callbacks into a pager that gates, pages and totals the rows. Every query
 * runs a stored procedure through a Task, with parameters read from the request hash and each
 * given a fallback default. A ClickFlag key in the page parameters separates a first page load
 * from a submitted query, and both InitializeContext and the pager gate check it. CheckHistoryTime
 * and BeforeBalanceData are also exposed as web methods that can be called on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.Model;
using D9.BLL;
using OneV.HttpSDK;
using D9.Interface.Model;
using D9.Interface;
using Galbenia.Task;
using D9.BLL.Login;
using D9.BLL.SysSet;
using StructureMap;

namespace D9.Report.Stock
{
    [NeedLogin]
    public class RGoodSD : ReportParent
    {


        /// <summary>
        /// Fills the page Context read by the report view. Opening totals are computed only after a
        /// query has been submitted; on a first load Total1 and Total2 are empty strings.
        /// </summary>
        public override void InitializeContext()
        {
            // Only the presence of these keys matters, not their values: a ClickFlag of 0 still
            // counts as a submitted query.
            var clickFlag = this.pageParams.ContainsKey("ClickFlag");
            var IsShowQuery = this.pageParams.ContainsKey("IsShowQuery");
            if (clickFlag)
            {

                // Reuses the BeforeBalanceData web method with the page parameters, so the header
                // totals follow the same filters. The code assumes the returned table has at least
                // one row and reads BFQty and BFTotal from row 0.
                var data = BeforeBalanceData(this.pageParams).Data as DataTable;

                double total1 = Convert.ToDouble(data.Rows[0]["BFQty"]);
                double total2 = Convert.ToDouble(data.Rows[0]["BFTotal"]);
                
                if (total1 > -1 && total1 < 1)//比如0.8
                {
                    total1 = Convert.ToDouble(total1.ToString("0.####"));
                }
                else
                {
                    total1 = Convert.ToDouble(total1.ToString("#.####"));
                }
                // Same rounding as total1, applied to the opening amount.
                if (total2 > -1 && total2 < 1) //比如0.8
                {
                    total2 = Convert.ToDouble(total2.ToString("0.####"));
                }
                else
                {
                    total2 = Convert.ToDouble(total2.ToString("#.####"));
                }
                this.Context["Total1"] = total1;
                this.Context["Total2"] = total2;
            }
            else
            {
                this.Context["Total1"] = "";
                this.Context["Total2"] = "";
            }

            this.Context["ClickFlag"] = clickFlag ? 1 : 0;
            this.Context["HasWhsPt"] = ConfigData.GeteValue<int>(ConfigKey.HasWhsPt, 1); //是否启用货位
            this.Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一"); //属性一标题
            this.Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二"); //属性二标题
            this.Context["PropertyM"] = ConfigData.GeteValue<int>(ConfigKey.PropertyM, 1);  //启用属性 --key：PropertyM
            // Shows the query panel whenever the request carries an IsShowQuery key, and otherwise
            // only on a first load. No keys gives true; ClickFlag alone gives false.
            this.Context["IsShowQuery"] = IsShowQuery ? IsShowQuery : !clickFlag ;   //是否显示查询面板
            this.Context["CostLimit"] = OperatorLimit.GetLimit(1131610);    //单据含税成本查看
            this.Context["ShowBtype"] = OperatorLimit.GetLimit(1431310);    //往来单位ID显示 
            
            bool flag = ConfigData.GeteValue<bool>(ConfigKey.AllowQueryHisData, false);
            this.Context["AllowQueryHisData"] = flag ;  //是否只能查历史库数据 true是
            // Shared report settings from ReportParent are copied in last, so a setting whose key
            // matches one assigned above is the value left in Context.
            var dictionary = new Dictionary<string, object>();
            ReportParent.CustomSettings(dictionary);
            foreach (var item in dictionary)
            {
                this.Context[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// Returns a one-element list; the module number is passed to the base class as is.
        /// </summary>
        protected override List<int> GetConfigModuleID()
        {
            return new List<int>() { 30011 };
        }

        /// <summary>
        /// Default query plan: the current month from its first day to today, goods-number matching
        /// on (1) and every other match flag off, and sort type 1 then 0, both ascending.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            var hash = new HashObject();
            hash["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1); //账簿当月指：月初日期到查询当日日期
            hash["BillEndDate"] = DateTime.Now.Date;
            hash["GoodsNoMatch"] = 1;
            hash["GoodsNameMatch"] = 0;
            hash["SpecMatch"] = 0;
            hash["ModelMatch"] = 0;
            hash["AbbNameMatch"] = 0;
            hash["BrandMatch"] = 0;
            hash["BarCodeMatch"] = 0;
            hash["orderType1"] = 1;
            hash["orderType2"] = 0;
            hash["OrderSeq1"] = (int)OrderSeq.Asc;
            hash["OrderSeq2"] = (int)OrderSeq.Asc;

            return hash;
        }

        public override IPagerDataSource DataSource(string conString)
        {
            return new GridSpPagerSource(pageParams, (re,task) => {
                return re.ContainsKey("ClickFlag");
            }, (re, task) =>
            {
                IResultData rData = ObjectFactory.GetInstance<IResultData>();
                // Raised timeout of 600, the same as in BeforeBalanceData; the totals callback
                // leaves the task's timeout as given.
                task.CommandTimeout = 600;
                // Page number defaults to 1 and page size to 15 when the request omits them.
                task.AddParameter("@pageNo", re.GetValue<int>("PageNo", 1));
                task.AddParameter("@pageSize", re.GetValue<int>("PageSize", 15));
                // Missing dates fall back to the first of the current month and to today. They are
                // sent as DateTime.ToString() text, so their format follows the current culture.
                task.AddParameter("@BillStartDate", re.GetValue<string>("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString()));
                task.AddParameter("@BillEndDate", re.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
                task.AddParameter("@WhsTypeID", re.GetValue<int>("WhsTypeID", 0));
                task.AddParameter("@WhsID", re.GetValue<string>("WhsID", ""));
                task.AddParameter("@BtypeTypeID", re.GetValue<int>("BtypeTypeID", 0));
                task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));

                task.AddParameter("@GoodsTypeID", re.GetValue<int>("GoodsTypeID", 0));
                task.AddParameter("@GoodsID", re.GetValue<int>("GoodsID", 0));
                task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", ""));

                task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", ""));

                task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@Spec", re.GetValue<string>("Spec", ""));

                task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@Model", re.GetValue<string>("Model", ""));

                task.AddParameter("@AbbName", re.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", re.GetValue<int>("AbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@IsShowRed", re.GetValue<int>("IsShowRed", 0));
                task.AddParameter("@IsShowBalanceQTY", re.GetValue<int>("IsShowBalanceQTY", 0));  //只显示结存数量不为0的明细
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                // Taken from the session rather than from the request hash.
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@ClickFlag", re.GetValue<int>("ClickFlag", 0));

                task.AddParameter("@orderType1", re.GetValue<int>("orderType1", 1));
                task.AddParameter("@OrderSeq1", re.GetValue<int>("OrderSeq1", 0));
                task.AddParameter("@orderType2", re.GetValue<int>("orderType2", 0));
                task.AddParameter("@OrderSeq2", re.GetValue<int>("OrderSeq2", 0));
                
                rData.IsSuccess = true;
                // ExecuteProcedureEx returns several tables, and only index 1, the detail page, is
                // used. AddCustVal works on that same table before it is returned, so a change in
                // the procedure's result-set order affects both.
                var dTables = task.ExecuteProcedureEx("UP_PD_RGoodSDList");

                AddCustVal(dTables[1]);

                rData.Data = dTables[1];  //数据表0为期初余额

                return rData;
            }, (re, task) =>
            {
                // Totals are read from row 0 of the summary table.
                IHashObject result = new HashObject(); //求期初余额、总计
                task.AddParameter("@BillStartDate", re.GetValue<string>("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString()));
                task.AddParameter("@BillEndDate", re.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
                task.AddParameter("@WhsTypeID", re.GetValue<int>("WhsTypeID", 0));
                task.AddParameter("@WhsID", re.GetValue<string>("WhsID", ""));
                task.AddParameter("@BtypeTypeID", re.GetValue<int>("BtypeTypeID", 0));
                task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", ""));
                task.AddParameter("@GoodsTypeID", re.GetValue<int>("GoodsTypeID", 0));
                task.AddParameter("@GoodsID", re.GetValue<int>("GoodsID", 0));
                task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", ""));
                task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", ""));
                task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@Spec", re.GetValue<string>("Spec", ""));
                task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@Model", re.GetValue<string>("Model", ""));
                task.AddParameter("@AbbName", re.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", re.GetValue<int>("AbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@ClickFlag", re.GetValue<int>("ClickFlag", 0));
                var table = task.ExecuteProcedure("UP_PD_RGoodSDLSum");

                // Zero quantity totals become null instead of 0. For example, an InBSQty of 0
                // yields null, while 12.5 is passed through as the raw cell value.
                result.Add("InBSQty", Convert.ToDecimal(table.Rows[0]["InBSQty"]) == 0 ? null : table.Rows[0]["InBSQty"]);
                result.Add("OutBSQty", Convert.ToDecimal(table.Rows[0]["OutBSQty"]) == 0 ? null : table.Rows[0]["OutBSQty"]);
                result.Add("DeputyUnitQty", Convert.ToDecimal(table.Rows[0]["DeputyUnitQty"]) == 0 ? null : table.Rows[0]["DeputyUnitQty"]);
                // The custom numeric total columns are optional in the procedure's result. Each
                // one present is copied from row 0, and each absent one is set to an empty string,
                // so all twenty keys are always in the result.
                result["IndexNumberDefined1"] = table.Columns.Contains("IndexNumberDefined1") ? table.Rows[0]["IndexNumberDefined1"] : "";
                result["IndexNumberDefined2"] = table.Columns.Contains("IndexNumberDefined2") ? table.Rows[0]["IndexNumberDefined2"] : "";
                result["IndexNumberDefined3"] = table.Columns.Contains("IndexNumberDefined3") ? table.Rows[0]["IndexNumberDefined3"] : "";
                result["IndexNumberDefined4"] = table.Columns.Contains("IndexNumberDefined4") ? table.Rows[0]["IndexNumberDefined4"] : "";
                result["IndexNumberDefined5"] = table.Columns.Contains("IndexNumberDefined5") ? table.Rows[0]["IndexNumberDefined5"] : "";
                result["IndexNumberDefined6"] = table.Columns.Contains("IndexNumberDefined6") ? table.Rows[0]["IndexNumberDefined6"] : "";
                result["IndexNumberDefined7"] = table.Columns.Contains("IndexNumberDefined7") ? table.Rows[0]["IndexNumberDefined7"] : "";
                result["IndexNumberDefined8"] = table.Columns.Contains("IndexNumberDefined8") ? table.Rows[0]["IndexNumberDefined8"] : "";
                result["IndexNumberDefined9"] = table.Columns.Contains("IndexNumberDefined9") ? table.Rows[0]["IndexNumberDefined9"] : "";
                result["IndexNumberDefined10"] = table.Columns.Contains("IndexNumberDefined10") ? table.Rows[0]["IndexNumberDefined10"] : "";

                result["DetailNumberDefined1"] = table.Columns.Contains("DetailNumberDefined1") ? table.Rows[0]["DetailNumberDefined1"] : "";
                result["DetailNumberDefined2"] = table.Columns.Contains("DetailNumberDefined2") ? table.Rows[0]["DetailNumberDefined2"] : "";
                result["DetailNumberDefined3"] = table.Columns.Contains("DetailNumberDefined3") ? table.Rows[0]["DetailNumberDefined3"] : "";
                result["DetailNumberDefined4"] = table.Columns.Contains("DetailNumberDefined4") ? table.Rows[0]["DetailNumberDefined4"] : "";
                result["DetailNumberDefined5"] = table.Columns.Contains("DetailNumberDefined5") ? table.Rows[0]["DetailNumberDefined5"] : "";
                result["DetailNumberDefined6"] = table.Columns.Contains("DetailNumberDefined6") ? table.Rows[0]["DetailNumberDefined6"] : "";
                result["DetailNumberDefined7"] = table.Columns.Contains("DetailNumberDefined7") ? table.Rows[0]["DetailNumberDefined7"] : "";
                result["DetailNumberDefined8"] = table.Columns.Contains("DetailNumberDefined8") ? table.Rows[0]["DetailNumberDefined8"] : "";
                result["DetailNumberDefined9"] = table.Columns.Contains("DetailNumberDefined9") ? table.Rows[0]["DetailNumberDefined9"] : "";
                result["DetailNumberDefined10"] = table.Columns.Contains("DetailNumberDefined10") ? table.Rows[0]["DetailNumberDefined10"] : "";
                return result;
            });
        }

        /// <summary>
        /// Empty override: the queries are built in DataSource and in the web methods instead.
        /// </summary>
        public override void InitializeQuery(Task task)
        {

        }

        protected override int GetMenuId()
        {
            return (int)EnumLocalMenuCode.RGoodSD;
        }

        //判断开始日期是否为账簿提取的历史库；做历史库数据抽取
        [WebMethod]
        public bool CheckHistoryTime(IHashObject obj)
        {
            // An aggregate without GROUP BY always returns one row, so Rows[0] exists. The method
            // returns true when no SS_MonthProc row has State = 1 (MAX yields NULL, read here as
            // an empty string), or when the start date falls strictly after the latest such
            // EndDate. A start on or before that date returns false. For example, if that EndDate
            // is the 31st of a month, a start on the 1st of the next month returns true and a
            // start on the 31st returns false.
            bool falg = false;
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                DataTable dt = task.ExecuteSQL("SELECT Max(EndDate)[EndDate] FROM SS_MonthProc WHERE [State]=1 ");
                if (dt.Rows[0]["EndDate"].ToString() == "")
                {
                    falg = true;
                    return falg;
                }
                // A missing BillStartDate defaults to the first day of the current month, the same
                // default the report queries use.
                DateTime StartTime = obj.GetValue<DateTime>("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1));
                DateTime EndTime = Convert.ToDateTime(dt.Rows[0]["EndDate"]);

                if (StartTime > EndTime) //开始时间在结账之前
                {
                    falg = true;
                }
            }
            return falg;
        }

        /// <summary>
        /// Returns the table produced by UP_PD_RGoodSDBBData for the given filters;
        /// InitializeContext reads BFQty and BFTotal from its first row. Only the start date is
        /// sent. The method uses its own Task in a using block, so the Task is disposed even though
        /// the return happens inside it. IsSuccess is set before the procedure runs, so a failing
        /// call surfaces as an exception rather than as IsSuccess false.
        /// </summary>
        [WebMethod]
        public IResultData BeforeBalanceData(IHashObject obj)
        {
            IResultData data = ObjectFactory.GetInstance<IResultData>();
            using (Task task = new Task(D9.BLL.SessionManager.ConnectionString))
            {
                task.CommandTimeout = 600;
                task.AddParameter("@BillStartDate", obj.GetValue<string>("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString()));
                task.AddParameter("@WhsTypeID", obj.GetValue<int>("WhsTypeID", 0));
                task.AddParameter("@WhsID", obj.GetValue<string>("WhsID", ""));
                task.AddParameter("@GoodsTypeID", obj.GetValue<int>("GoodsTypeID", 0));
                task.AddParameter("@GoodsID", obj.GetValue<int>("GoodsID", 0));
                task.AddParameter("@GoodsNoMatch", obj.GetValue<int>("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", obj.GetValue<string>("GoodsNo", ""));

                task.AddParameter("@GoodsNameMatch", obj.GetValue<int>("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", obj.GetValue<string>("GoodsName", ""));

                task.AddParameter("@SpecMatch", obj.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@Spec", obj.GetValue<string>("Spec", ""));
                task.AddParameter("@ModelMatch", obj.GetValue<int>("ModelMatch", 0));
                task.AddParameter("@Model", obj.GetValue<string>("Model", ""));

                task.AddParameter("@AbbName", obj.GetValue<string>("AbbName", string.Empty));
                task.AddParameter("@AbbNameMatch", obj.GetValue<int>("AbbNameMatch", 0));
                task.AddParameter("@Brand", obj.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", obj.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@BarCode", obj.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", obj.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@IsHistory", obj.GetValue<int>("IsHistory", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);
                task.AddParameter("@ClickFlag", obj.GetValue<int>("ClickFlag", 0));

                data.IsSuccess = true;

                data.Data = task.ExecuteProcedure("UP_PD_RGoodSDBBData");

                return data;
            }
        }
    }
}
