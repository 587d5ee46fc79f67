/*
 * Runs an order-detail report page. It seeds the page context with default filters, property
 * captions, config flags and a permission flag. It also supplies a paged data source backed by two
 * stored procedures. The row loader sends the filter set to UP_PD_BuyOrderDetailQuery, then
 * derives outstanding, stopped and over-executed quantity and amount columns for each returned
 * row. The summary loader sends the same filters to UP_PD_BuyOrderDetailSum and copies its first
 * row into a hash. Sort fields from the request pass through GetOrderField before being joined
 * into one order string, and BindLimit and GetJurLimit grant access by the same rule.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.Common;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using D9.BLL.SysSet;
namespace D9.Report.Buy
{
    [NeedLogin]
    public class BuyOrderDetailQuery : ReportParent
    {
        /// <summary>
        /// 采购明细表权限
        /// </summary>
        private const int JurID = 1210010;

        /// <summary>
        /// 页面初始化上下文
        /// </summary>
        public override void InitializeContext()
        {
            // Info holds the default filter set built by InitQueryParam, the same values
            // GetSysPlan returns.
            Context["Info"] = InitQueryParam();
            //属性1-2
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一");
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二");
            // PropertyM is read without a type argument or fallback value, unlike the captions
            // above.
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);

            //是否加载报表，第一次进入的时候不加载
            Context["IsShowQuery"] = !pageParams.ContainsKey("ClickFlag");

            //是否启用业务往来编码,true启用
            Context["UseBtypeCode"] = D9.BLL.SysSet.ConfigData.GeteValue<bool>(ConfigKey.UseBtypeCode, false);

        }

        #region Load

        /// <summary>
        /// 模块ID
        /// </summary>
        /// <returns></returns>
        protected override System.Collections.Generic.List<int> GetConfigModuleID()
        {
            return new List<int>() { 10021 };
        }

        /// <summary>
        /// 创建数据源
        /// </summary>
        /// <param name="conString"></param>
        /// <returns></returns>
        public override IPagerDataSource DataSource(string conString)
        {

            // GridSpPagerSource receives pageParams and three callbacks, each given the parameter
            // hash and a task: a ClickFlag test, a row loader and a summary loader. Both loaders
            // build the same parameter list by hand, so a filter added to one must be added to the
            // other or the totals will not describe the rows shown.
            return new GridSpPagerSource(
                pageParams,
                (param, task) =>
                {
                    // Only the presence of the ClickFlag key is tested; its value is ignored.
                    return param.ContainsKey("ClickFlag");
                },
                (param, task) =>
                {
                    // Result container resolved from the StructureMap container; its Data receives
                    // the finished table at the end.
                    IResultData rd = ObjectFactory.GetInstance<IResultData>();

                    string orderStr = string.Empty;

                    // The requested sort field is reduced by GetOrderField to a bare identifier or
                    // to an empty string.
                    string order1 = GetOrderField(param.GetValue<string>("Order1", string.Empty));
                    // Desc is emitted only when OrderSeq1 equals OrderSeq.Desc and order1 survived
                    // the check, so a dropped field never leaves a lone Desc behind.
                    string orderSeq1 = param.GetValue<int>("OrderSeq1") == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order1) ? "Desc" : string.Empty;
                    string order2 = GetOrderField(param.GetValue<string>("Order2", string.Empty));
                    string orderSeq2 = param.GetValue<int>("OrderSeq2") == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order2) ? "Desc" : string.Empty;
                    // Example: order1 "BillCode" ascending and order2 "GoodsNo" descending give
                    // "BillCode ,GoodsNo Desc". The comma appears only when both fields are
                    // non-empty, and with both empty the string is just two spaces.
                    orderStr = string.Format("{0} {1}{2}{3} {4}", order1, orderSeq1, !string.IsNullOrWhiteSpace(order1) && !string.IsNullOrWhiteSpace(order2) ? "," : string.Empty, order2, orderSeq2);
                    // Paging falls back to page 1 with 15 rows when the request omits these keys.
                    task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BillStartDate", param.GetValue<DateTime>("BillStartDate"));
                    // The end date goes through Utils.GetEndDate before binding, while the start
                    // date is passed unchanged.
                    task.AddParameter("@BillEndDate", Utils.GetEndDate(param.GetValue<DateTime>("BillEndDate")));

                    // Delivery dates are bound as strings defaulting to empty, unlike the DateTime
                    // bill dates above.
                    task.AddParameter("@DlvStartDate", param.GetValue<string>("DlvStartDate", ""));
                    task.AddParameter("@DlvEndDate", param.GetValue<string>("DlvEndDate", ""));

                    task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", string.Empty));
                    task.AddParameter("@DeptID", param.GetValue<string>("DeptID", string.Empty));
                    task.AddParameter("@ElyID", param.GetValue<string>("ElyID", string.Empty));
                    task.AddParameter("@WhsID", param.GetValue<string>("WhsID", string.Empty));
                    task.AddParameter("@GoodsIDStr", param.GetValue<string>("GoodsIDStr", string.Empty));


                    // Match flags fall back to 1 for bill code and goods number and to 0 for the
                    // other text fields. The same fallbacks appear in the summary loader and in
                    // InitQueryParam.
                    task.AddParameter("@BillCodeMatch", param.GetValue<int>("BillCodeMatch", 1));
                    task.AddParameter("@BillCode", param.GetValue<string>("BillCode", string.Empty));
                    task.AddParameter("@GoodsNoMatch", param.GetValue<int>("GoodsNoMatch", 1));
                    task.AddParameter("@GoodsNo", param.GetValue<string>("GoodsNo", string.Empty));
                    task.AddParameter("@GoodsNameMatch", param.GetValue<int>("GoodsNameMatch", 0));
                    task.AddParameter("@GoodsName", param.GetValue<string>("GoodsName", string.Empty));
                    task.AddParameter("@Model", param.GetValue<string>("Model", string.Empty));
                    task.AddParameter("@ModelMatch", param.GetValue<int>("ModelMatch", 0));
                    task.AddParameter("@GoodsAbbName", param.GetValue<string>("GoodsAbbName", string.Empty));
                    task.AddParameter("@GoodsAbbNameMatch", param.GetValue<int>("GoodsAbbNameMatch", 0));
                    task.AddParameter("@Brand", param.GetValue<string>("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", param.GetValue<int>("BrandMatch", 0));
                    task.AddParameter("@Spec", param.GetValue<string>("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", param.GetValue<int>("SpecMatch", 0));
                    task.AddParameter("@BarCode", param.GetValue<string>("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", param.GetValue<int>("BarCodeMatch", 0));
                    task.AddParameter("@Ppt1Match", param.GetValue<int>("Ppt1Match", 0));
                    task.AddParameter("@Ppt1", param.GetValue<string>("Ppt1", string.Empty));
                    task.AddParameter("@Ppt2Match", param.GetValue<int>("Ppt2Match", 0));
                    task.AddParameter("@Ppt2", param.GetValue<string>("Ppt2", string.Empty));
                    task.AddParameter("@SummaryMatch", param.GetValue<int>("SummaryMatch", 0));
                    task.AddParameter("@Summary", param.GetValue<string>("Summary", string.Empty));
                    task.AddParameter("@DescMatch", param.GetValue<int>("DescMatch", 0));
                    task.AddParameter("@Description", param.GetValue<string>("Description", string.Empty));

                    task.AddParameter("@RemarkMatch", param.GetValue<int>("RemarkMatch", 0));
                    task.AddParameter("@Remark", param.GetValue<string>("Remark", string.Empty));
                    task.AddParameter("@GiftStt", param.GetValue<int>("GiftStt", 1));
                    task.AddParameter("@Stt1", param.GetValue<bool>("Stt1", true));
                    task.AddParameter("@Stt2", param.GetValue<bool>("Stt2", true));
                    task.AddParameter("@Stt3", param.GetValue<bool>("Stt3", true));
                    task.AddParameter("@StopTag", param.GetValue<int>("StopTag", 1));
                    // The order string built above, made only of fields that passed GetOrderField.
                    task.AddParameter("@OrderStr", orderStr);
                    // The operator comes from the session rather than the request parameters.
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    task.AddParameter("@IsHistory", param.GetValue<bool>("IsHistory"));
                    task.AddParameter("@GoodsTypeID", param.GetValue<int>("GoodsTypeID", 0));
                    task.AddParameter("@GoodsID", param.GetValue<int>("GoodsID", 0));
                    task.AddParameter("@BtypeTypeID", param.GetValue<int>("BtypeTypeID", 0));
                    task.AddParameter("@WhsTypeID", param.GetValue<int>("WhsTypeID", 0));
                    task.AddParameter("@AreaID", param.GetValue<int>("AreaID", 0));

                    DataTable dt = task.ExecuteProcedure("UP_PD_BuyOrderDetailQuery");

                    Type type = typeof(decimal);

                    // The six derived columns are added after the procedure runs.
                    // DataColumnCollection.Add throws DuplicateNameException if the result already
                    // has a column of that name. Any column the loop below does not set stays
                    // DBNull.
                    dt.Columns.Add(new DataColumn("NotComQty", type));//未完成数量
                    dt.Columns.Add(new DataColumn("NotComTotal", type));//未完成税额
                    dt.Columns.Add(new DataColumn("OverQty", type));//超执行数量
                    dt.Columns.Add(new DataColumn("OverTotal", type));//超执行税额
                    dt.Columns.Add(new DataColumn("StopQty", type));//作废数量
                    dt.Columns.Add(new DataColumn("StopTotal", type));//作废税额
                    foreach (DataRow row in dt.Rows)
                    {
                        // Convert.ToInt32 and Convert.ToDecimal throw on DBNull, so StopTag,
                        // BSQty, ComQty, TaxTotal and ComTotal must hold values in every returned
                        // row.
                        bool stop = Convert.ToInt32(row["StopTag"]) == (int)StopTag.Stop;
                        decimal bSqty = Convert.ToDecimal(row["BSQty"]);//下单数量
                        decimal comqty = Convert.ToDecimal(row["ComQty"]);//执行数量

                        // The remaining amount is the order amount less the executed amount,
                        // computed once and then split by sign below.
                        decimal total = Convert.ToDecimal(row["TaxTotal"]) - Convert.ToDecimal(row["ComTotal"]);//税额

                        decimal notComQty = stop ? 0 : bSqty - comqty;//非作废为（下单数量-执行数量） 
                        decimal stopQty = stop ? bSqty - comqty : 0;//作废为（下单数量-执行数量）
                        decimal diff = comqty - bSqty;//超执行为（执行数量-下单数量）

                        // At most one quantity column is filled, tested in this order. BSQty 10
                        // and ComQty 7 give NotComQty 3, or StopQty 3 on a stopped line. BSQty 10
                        // and ComQty 12 give notComQty -2, stopQty 0 and diff 2, so OverQty is 2.
                        // Equal quantities fill none of the three.
                        if (stopQty > 0)
                        {
                            row["StopQty"] = stopQty;
                        }
                        else if (notComQty > 0)
                        {
                            row["NotComQty"] = notComQty;
                        }
                        else if (diff > 0)
                        {
                            row["OverQty"] = diff;
                        }

                        // Example: TaxTotal 100 and ComTotal 70 give total 30, which goes to
                        // StopTotal on a stopped line and to NotComTotal otherwise. TaxTotal 100
                        // and ComTotal 120 give total -20, and OverTotal becomes 20.
                        if (total > 0)
                        {
                            if (stop)
                            {
                                row["StopTotal"] = total;
                            }
                            else
                            {
                                row["NotComTotal"] = total;
                            }
                        }
                        else
                        {
                            // A total of exactly zero also lands here, so a fully executed line
                            // gets OverTotal 0 rather than DBNull, unlike the quantity columns.
                            row["OverTotal"] = -total;
                        }
                    }

                    // The table, now carrying its derived columns, is handed back through the
                    // result container.
                    rd.Data = dt;
                    return rd;
                },
                (param, task) =>
                {
                    // Binds the same parameters as the row loader, paging included, and reads back
                    // a single totals row.
                    IHashObject result = new HashObject();
                    string orderStr = string.Empty;

                    string order1 = GetOrderField(param.GetValue<string>("Order1", string.Empty));
                    string orderSeq1 = param.GetValue<int>("OrderSeq1") == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order1) ? "Desc" : string.Empty;
                    string order2 = GetOrderField(param.GetValue<string>("Order2", string.Empty));
                    string orderSeq2 = param.GetValue<int>("OrderSeq2") == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order2) ? "Desc" : string.Empty;


                    // Built the same way as the row loader's order string, from the same
                    // whitelisted fields.
                    orderStr = string.Format("{0} {1}{2}{3} {4}", order1, orderSeq1, !string.IsNullOrWhiteSpace(order1) && !string.IsNullOrWhiteSpace(order2) ? "," : string.Empty, order2, orderSeq2);
                    task.AddParameter("@PageNo", param.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", param.GetValue<int>("PageSize", 15));
                    task.AddParameter("@BillStartDate", param.GetValue<DateTime>("BillStartDate"));
                    task.AddParameter("@BillEndDate", Utils.GetEndDate(param.GetValue<DateTime>("BillEndDate")));
                    task.AddParameter("@DlvStartDate", param.GetValue<string>("DlvStartDate", ""));
                    task.AddParameter("@DlvEndDate", param.GetValue<string>("DlvEndDate", ""));
                    task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", string.Empty));
                    task.AddParameter("@DeptID", param.GetValue<string>("DeptID", string.Empty));
                    task.AddParameter("@ElyID", param.GetValue<string>("ElyID", string.Empty));
                    task.AddParameter("@WhsID", param.GetValue<string>("WhsID", string.Empty));
                    task.AddParameter("@GoodsIDStr", param.GetValue<string>("GoodsIDStr", string.Empty));


                    task.AddParameter("@BillCodeMatch", param.GetValue<int>("BillCodeMatch", 1));
                    task.AddParameter("@BillCode", param.GetValue<string>("BillCode", string.Empty));
                    task.AddParameter("@GoodsNoMatch", param.GetValue<int>("GoodsNoMatch", 1));
                    task.AddParameter("@GoodsNo", param.GetValue<string>("GoodsNo", string.Empty));
                    task.AddParameter("@GoodsNameMatch", param.GetValue<int>("GoodsNameMatch", 0));
                    task.AddParameter("@GoodsName", param.GetValue<string>("GoodsName", string.Empty));
                    task.AddParameter("@Model", param.GetValue<string>("Model", string.Empty));
                    task.AddParameter("@ModelMatch", param.GetValue<int>("ModelMatch", 0));
                    task.AddParameter("@GoodsAbbName", param.GetValue<string>("GoodsAbbName", string.Empty));
                    task.AddParameter("@GoodsAbbNameMatch", param.GetValue<int>("GoodsAbbNameMatch", 0));
                    task.AddParameter("@Brand", param.GetValue<string>("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", param.GetValue<int>("BrandMatch", 0));
                    task.AddParameter("@Spec", param.GetValue<string>("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", param.GetValue<int>("SpecMatch", 0));
                    task.AddParameter("@BarCode", param.GetValue<string>("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", param.GetValue<int>("BarCodeMatch", 0));
                    task.AddParameter("@Ppt1Match", param.GetValue<int>("Ppt1Match", 0));
                    task.AddParameter("@Ppt1", param.GetValue<string>("Ppt1", string.Empty));
                    task.AddParameter("@Ppt2Match", param.GetValue<int>("Ppt2Match", 0));
                    task.AddParameter("@Ppt2", param.GetValue<string>("Ppt2", string.Empty));
                    task.AddParameter("@SummaryMatch", param.GetValue<int>("SummaryMatch", 0));
                    task.AddParameter("@Summary", param.GetValue<string>("Summary", string.Empty));
                    task.AddParameter("@DescMatch", param.GetValue<int>("DescMatch", 0));
                    task.AddParameter("@Description", param.GetValue<string>("Description", string.Empty));

                    task.AddParameter("@RemarkMatch", param.GetValue<int>("RemarkMatch", 0));
                    task.AddParameter("@Remark", param.GetValue<string>("Remark", string.Empty));
                    task.AddParameter("@GiftStt", param.GetValue<int>("GiftStt", 1));
                    task.AddParameter("@Stt1", param.GetValue<bool>("Stt1", true));
                    task.AddParameter("@Stt2", param.GetValue<bool>("Stt2", true));
                    task.AddParameter("@Stt3", param.GetValue<bool>("Stt3", true));

                    task.AddParameter("@StopTag", param.GetValue<int>("StopTag", 1));
                    task.AddParameter("@OrderStr", orderStr);
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    task.AddParameter("@IsHistory", param.GetValue<bool>("IsHistory"));
                    task.AddParameter("@GoodsTypeID", param.GetValue<int>("GoodsTypeID", 0));
                    task.AddParameter("@GoodsID", param.GetValue<int>("GoodsID", 0));
                    task.AddParameter("@BtypeTypeID", param.GetValue<int>("BtypeTypeID", 0));
                    task.AddParameter("@WhsTypeID", param.GetValue<int>("WhsTypeID", 0));
                    task.AddParameter("@AreaID", param.GetValue<int>("AreaID", 0));
                    // Expects at least one row: Rows[0] throws IndexOutOfRangeException on an
                    // empty table, and reading a named column the result lacks throws
                    // ArgumentException. Unlike in the row loader, the not-completed, stopped and
                    // over figures are read from the procedure rather than derived here.
                    DataTable dt = task.ExecuteProcedure("UP_PD_BuyOrderDetailSum");
                    result.Add("BSQty", dt.Rows[0]["BSQty"]);
                    result.Add("TaxTotal", dt.Rows[0]["TaxTotal"]);
                    result.Add("ComQty", dt.Rows[0]["ComQty"]);
                    result.Add("ComTotal", dt.Rows[0]["ComTotal"]);
                    result.Add("NotComQty", dt.Rows[0]["NotComQty"]);
                    result.Add("NotComTotal", dt.Rows[0]["NotComTotal"]);
                    result.Add("StopQty", dt.Rows[0]["StopQty"]);
                    result.Add("StopTotal", dt.Rows[0]["StopTotal"]);
                    result.Add("OverQty", dt.Rows[0]["OverQty"]);
                    result.Add("OverTotal", dt.Rows[0]["OverTotal"]);
                    // The twenty user-defined number columns are optional in the procedure output.
                    // An absent column yields an empty string, so the result always carries all
                    // twenty keys.
                    result["IndexNumberDefined1"] = dt.Columns.Contains("IndexNumberDefined1") ? dt.Rows[0]["IndexNumberDefined1"] : "";
                    result["IndexNumberDefined2"] = dt.Columns.Contains("IndexNumberDefined2") ? dt.Rows[0]["IndexNumberDefined2"] : "";
                    result["IndexNumberDefined3"] = dt.Columns.Contains("IndexNumberDefined3") ? dt.Rows[0]["IndexNumberDefined3"] : "";
                    result["IndexNumberDefined4"] = dt.Columns.Contains("IndexNumberDefined4") ? dt.Rows[0]["IndexNumberDefined4"] : "";
                    result["IndexNumberDefined5"] = dt.Columns.Contains("IndexNumberDefined5") ? dt.Rows[0]["IndexNumberDefined5"] : "";
                    result["IndexNumberDefined6"] = dt.Columns.Contains("IndexNumberDefined6") ? dt.Rows[0]["IndexNumberDefined6"] : "";
                    result["IndexNumberDefined7"] = dt.Columns.Contains("IndexNumberDefined7") ? dt.Rows[0]["IndexNumberDefined7"] : "";
                    result["IndexNumberDefined8"] = dt.Columns.Contains("IndexNumberDefined8") ? dt.Rows[0]["IndexNumberDefined8"] : "";
                    result["IndexNumberDefined9"] = dt.Columns.Contains("IndexNumberDefined9") ? dt.Rows[0]["IndexNumberDefined9"] : "";
                    result["IndexNumberDefined10"] = dt.Columns.Contains("IndexNumberDefined10") ? dt.Rows[0]["IndexNumberDefined10"] : "";

                    result["DetailNumberDefined1"] = dt.Columns.Contains("DetailNumberDefined1") ? dt.Rows[0]["DetailNumberDefined1"] : "";
                    result["DetailNumberDefined2"] = dt.Columns.Contains("DetailNumberDefined2") ? dt.Rows[0]["DetailNumberDefined2"] : "";
                    result["DetailNumberDefined3"] = dt.Columns.Contains("DetailNumberDefined3") ? dt.Rows[0]["DetailNumberDefined3"] : "";
                    result["DetailNumberDefined4"] = dt.Columns.Contains("DetailNumberDefined4") ? dt.Rows[0]["DetailNumberDefined4"] : "";
                    result["DetailNumberDefined5"] = dt.Columns.Contains("DetailNumberDefined5") ? dt.Rows[0]["DetailNumberDefined5"] : "";
                    result["DetailNumberDefined6"] = dt.Columns.Contains("DetailNumberDefined6") ? dt.Rows[0]["DetailNumberDefined6"] : "";
                    result["DetailNumberDefined7"] = dt.Columns.Contains("DetailNumberDefined7") ? dt.Rows[0]["DetailNumberDefined7"] : "";
                    result["DetailNumberDefined8"] = dt.Columns.Contains("DetailNumberDefined8") ? dt.Rows[0]["DetailNumberDefined8"] : "";
                    result["DetailNumberDefined9"] = dt.Columns.Contains("DetailNumberDefined9") ? dt.Rows[0]["DetailNumberDefined9"] : "";
                    result["DetailNumberDefined10"] = dt.Columns.Contains("DetailNumberDefined10") ? dt.Rows[0]["DetailNumberDefined10"] : "";
                    return result;
                });
        }

        /// <summary>
        /// 菜单的菜单ID
        /// </summary>
        /// <returns></returns>
        protected override int GetMenuId()
        {
            return 1510;
        }
        /// <summary>
        /// 初始化数据
        ///  task 任务进程
        /// </summary>
        /// <param name="task"></param>
        public override void InitializeQuery(Galbenia.Task.Task task)
        {
        }

        #endregion

        #region  私有方法
        /// <summary>
        /// Keeps the field only when every character is a letter, digit, underscore or dot, and
        /// returns empty otherwise. So "b.BillCode" is kept, but "BillCode desc" (space) and
        /// "BillCode,1" (comma) are dropped, and only bare or dotted names reach the order string.
        /// </summary>
        private static string GetOrderField(string field)
        {
            // Null, empty and whitespace-only input return empty before the character test runs.
            if (string.IsNullOrWhiteSpace(field))
            {
                return string.Empty;
            }
            return field.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.') ? field : string.Empty;
        }

        private IHashObject InitQueryParam()
        {
            // Starts from the shared report filter hash and overlays this report's defaults, so
            // any key set below replaces what ReportFilterDataBind stored.
            IHashObject info = utils.ReportFilterDataBind();//报表查询条件公用方法
            // ClickFlag is read from QueryParams here, while InitializeContext and the data source
            // test pageParams.
            info["ClickFlag"] = QueryParams.ContainsKey("ClickFlag");
            //预置默认值
            info["BillCodeMatch"] = 1;
            // The match flags and status values set here equal the fallbacks the two loaders use.
            // A request that omits one of them therefore filters the same way as the default plan.
            info["GoodsNoMatch"] = 1;
            info["GoodsNameMatch"] = 0;
            info["Ppt1Match"] = 0;
            info["Ppt2Match"] = 0;
            info["SummaryMatch"] = 0;
            info["DescMatch"] = 0;
            info["RemarkMatch"] = 0;
            info["GiftStt"] = 1;
            info["Stt1"] = true;
            info["Stt2"] = true;
            info["Stt3"] = true;
            info["StopTag"] = 1;
            // Default sort is bill code, then goods number, both ascending. Both names pass
            // GetOrderField, and the loaders turn them into "BillCode ,GoodsNo ". With no Order1
            // or Order2 in the request, the loaders fall back to an empty sort instead.
            info["Order1"] = "BillCode";
            info["OrderSeq1"] = (int)OrderSeq.Asc;
            info["Order2"] = "GoodsNo";
            info["OrderSeq2"] = (int)OrderSeq.Asc;

            //预置默认值
            info["ModelMatch"] = 0;
            info["GoodsAbbNameMatch"] = 0;
            info["BrandMatch"] = 0;
            info["SpecMatch"] = 0;
            info["BarCodeMatch"] = 0;
            return info;
        }
        #endregion

        /// <summary>
        /// 绑定权限
        /// </summary>
        protected override void BindLimit()
        {
            // The base call must run first, because the next line reads the Limits hash it leaves
            // in Context. The cast fails if that entry is not an IHashObject.
            base.BindLimit();
            IHashObject limit = (IHashObject)Context["Limits"];
            // User id 1 is granted without a lookup, and every other user gets the OperatorLimit
            // result for JurID. GetJurLimit applies the same rule, so the two must change
            // together.
            if (SessionManager.GetLoginUser().UserId == 1)
            {//超级管理员默认打开权限
                Context["BuyOrder"] = true;
            }
            else
            {
                Context["BuyOrder"] = D9.BLL.Login.OperatorLimit.GetLimit(BuyOrderDetailQuery.JurID);
            }
            // The flag is stored in the Limits hash and directly in Context, so both places hold
            // the same value.
            limit["BuyOrder"] = Context["BuyOrder"];
            Context["Limits"] = limit;
        }
        /// <summary>
        /// 采购订单明细表权限
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetJurLimit()
        {
            bool result = false;
            // Exposed as a web method, it recomputes on each call the same flag that BindLimit
            // stores, with the same user id 1 exception.
            if (SessionManager.GetLoginUser().UserId == 1)
            {
                result = true;
            }
            else
            {
                //采购订单明细权限编码
                result = D9.BLL.Login.OperatorLimit.GetLimit(BuyOrderDetailQuery.JurID);
            }
            return result;
        }
        /// <summary>
        /// 获取预置条件
        /// </summary>
        /// <returns></returns>
        public override IHashObject GetSysPlan()
        {
            // Returns a freshly built set of the defaults that InitializeContext stores as Info.
            return InitQueryParam();
        }
    }
}
