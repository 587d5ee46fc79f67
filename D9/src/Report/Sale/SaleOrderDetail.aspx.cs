/*
 * Serves a paged sales-order detail report by turning request filters into stored-procedure
 * parameters and shaping the returned rows for a grid. GetSysPlan builds the initial filter set:
 * it copies the incoming page parameters when ClickFlag is present, otherwise it fills default
 * match modes, and in both cases it then forces sort and status values. DataSource gives
 * GridSpPagerSource three delegates: a check for ClickFlag, a page query, and a summary query. The
 * page query's rows pass through OperateInfo, which adds derived quantity and total columns, and
 * GetOrderStr with IsSafeOrderField builds its @OrderStr parameter. The summary query maps the
 * first result row into a hash of totals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galbenia.Task;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.Login;
using D9.BLL.SysSet;
using Utils = D9.Utils;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
namespace D9.Report.Sale
{
    public partial class SaleOrderDetail : ReportParent
    {
        /// <summary>
        /// Publishes values to Context for the page's rendering: the two property captions, the
        /// PropertyM setting, whether to show the query panel, a permission flag and the
        /// UseBtypeCode switch.
        /// </summary>
        public override void InitializeContext()
        {
            // Only the presence of the ClickFlag key matters here, not its value.
            var isClik = pageParams.ContainsKey("ClickFlag");
            // The quoted text is the caption used when the configuration has no value for this
            // key.
            String ppt1Cpt = ConfigData.GeteValue<String>(ConfigKey.Ppt1Caption, "属性一");
            String ppt2Cpt = ConfigData.GeteValue<String>(ConfigKey.Ppt2Caption, "属性二");
            Context["Ppt1Caption"] = ppt1Cpt;
            Context["Ppt2Caption"] = ppt2Cpt;

            // The same two captions are stored again under shorter keys, so either key name
            // resolves to the same text.
            Context["Ppt1Cpt"] = ppt1Cpt;
            Context["Ppt2Cpt"] = ppt2Cpt;

            // Unlike the other settings, PropertyM is read with no type argument and no fallback
            // value.
            Context["PropertyM"] = ConfigData.GeteValue(ConfigKey.PropertyM);

            // The query panel is hidden exactly when the request carries ClickFlag.
            Context["IsShowQuery"] = !isClik;

            //限制权限
            Context["ShowLimit"] = OperatorLimit.GetLimit(1310010);
            // Falls back to false when the setting is not configured.
            Context["UseBtypeCode"] = ConfigData.GeteValue<bool>(ConfigKey.UseBtypeCode, false);
        }
        /// <summary>
        /// Hands the base class a single configuration module id, 20021.
        /// </summary>
        protected override List<int> GetConfigModuleID()
        {
            return new List<int>() { 20021 };
        }
        /// <summary>
        /// Builds the initial filter object for the report. It starts from ReportFilterDataBind,
        /// then either takes the caller's parameters or applies fresh-open defaults. After that it
        /// overwrites a fixed set of keys in both cases.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            // obj is the object returned and later read as filter state, so every default below is
            // written into it.
            var obj = utils.ReportFilterDataBind();
            var clickFlag = pageParams.ContainsKey("ClickFlag");
            // A request with ClickFlag keeps its caller's filters instead of the defaults in the
            // else branch.
            if (clickFlag) pageParams.CopyTo(obj);
            else
            {
                // These defaults apply only when the page is opened without ClickFlag.
                obj["BillDateType"] = (int)BillDateType.BillDate;

                // Goods number defaults to Forword matching, while the other text fields in this
                // block default to Vague.
                obj["GoodsNoMatch"] = (int)LikeType.Forword;
                obj["GoodsNameMatch"] = (int)LikeType.Vague;
                obj["ModelMatch"] = (int)LikeType.Vague;
                obj["GoodsAbbNameMatch"] = (int)LikeType.Vague;
                obj["BrandMatch"] = (int)LikeType.Vague;
                obj["SpecMatch"] = (int)LikeType.Vague;
                obj["BarCodeMatch"] = (int)LikeType.Vague;
                obj["SummaryMatch"] = (int)LikeType.Vague;
                obj["DescriptionMatch"] = (int)LikeType.Vague;
                obj["RemarkMatch"] = (int)LikeType.Vague;

                // Gift filter starts at OrderGift.Whole.
                obj["GiftStt"] = (int)OrderGift.Whole;
            }
            // Written as a bool in both branches, so the returned plan always contains the
            // ClickFlag key.
            obj["ClickFlag"] = clickFlag;
            // Everything from here on runs after CopyTo. On a ClickFlag request it replaces any
            // copied BillCodeMatch, property match, status, stop-tag and sort values with these
            // fixed ones.
            obj["BillCodeMatch"] = (int)LikeType.Forword;
            obj["Ppt1Match"] = obj["Ppt2Match"] = (int)LikeType.Vague;
            // All three status flags start as true, matching the true defaults DataSource uses
            // when they are absent.
            obj["Stt_1"] = obj["Stt_2"] = obj["Stt_3"] = true;
            obj["StopTag"] = (int)StopTag.Whole;
            // The default sort is BillCode then GoodsNo, both ascending. This is the same order
            // GetOrderStr returns when neither sort field is usable.
            obj["Order1"] = "BillCode";
            obj["OrderSeq1"] = (int)OrderSeq.Asc;
            obj["Order2"] = "GoodsNo";
            obj["OrderSeq2"] = (int)OrderSeq.Asc;
            return obj;
        }

        /// <summary>
        /// Returns a pager source built on pageParams. The first delegate reports whether the
        /// request carries ClickFlag. The second runs the paged detail query. The third runs the
        /// totals query with the same filters.
        /// </summary>
        public override IPagerDataSource DataSource(string conString)
        {
            //关于存储过程的参数.全部都在这里设置
            return new GridSpPagerSource(pageParams,
                (re, task) => re.ContainsKey("ClickFlag"),
                (re, task) =>
                {
                    // A fresh IResultData is resolved from the StructureMap container on every
                    // page request.
                    var data = ObjectFactory.GetInstance<IResultData>();

                    // Missing paging values fall back to page 1 with 15 rows.
                    task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                    task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));

                    task.AddParameter("@BillDateType", re.GetValue<int>("BillDateType", (int)BillDateType.BillDate));
                    // With no start date, the range begins on the first day of the current month.
                    // For example, a request made on the 17th starts from the 1st of that month.
                    task.AddParameter("@BillStartDate", re.GetValue<DateTime>("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)));
                    // The end date, which defaults to today's date with no time, is passed through
                    // Utils.GetEndDate before use.
                    task.AddParameter("@BillEndDate", Utils.GetEndDate(re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date)));

                    // Delivery dates are read untyped and default to empty strings rather than
                    // DateTime values.
                    task.AddParameter("@DlvStartDate", re.GetValue("DlvStartDate", ""));
                    task.AddParameter("@DlvEndDate", re.GetValue("DlvEndDate", ""));

                    // The Vague fallback applies only when the key is absent. Plans built by
                    // GetSysPlan always set BillCodeMatch to Forword.
                    task.AddParameter("@BillCodeMatch", re.GetValue<int>("BillCodeMatch", (int)LikeType.Vague));
                    task.AddParameter("@BillCode", re.GetValue<string>("BillCode", string.Empty));
                    task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", string.Empty));
                    task.AddParameter("@DeptID", re.GetValue<string>("DeptID", string.Empty));
                    task.AddParameter("@ElyID", re.GetValue<string>("ElyID", string.Empty));
                    task.AddParameter("@WhsID", re.GetValue<string>("WhsID", string.Empty));
                    task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", string.Empty));
                    // Each text filter is sent as a pair: the entered value and an int LikeType
                    // telling the procedure how to match it.
                    task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", (int)LikeType.Vague));
                    task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", string.Empty));
                    task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", (int)LikeType.Vague));
                    task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", string.Empty));
                    task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                    task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", (int)LikeType.Vague));
                    task.AddParameter("@GoodsAbbName", re.GetValue<string>("GoodsAbbName", string.Empty));
                    task.AddParameter("@GoodsAbbNameMatch", re.GetValue<int>("GoodsAbbNameMatch", (int)LikeType.Vague));
                    task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", (int)LikeType.Vague));
                    task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", (int)LikeType.Vague));
                    task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", (int)LikeType.Vague));

                    task.AddParameter("@Ppt1Match", re.GetValue<int>("Ppt1Match", (int)LikeType.Vague));
                    task.AddParameter("@Ppt1", re.GetValue<string>("Ppt1", string.Empty));
                    task.AddParameter("@Ppt2Match", re.GetValue<int>("Ppt2Match", (int)LikeType.Vague));
                    task.AddParameter("@Ppt2", re.GetValue<string>("Ppt2", string.Empty));

                    task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", (int)LikeType.Vague));
                    task.AddParameter("@Summary", re.GetValue<string>("Summary", string.Empty));
                    task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", (int)LikeType.Vague));
                    task.AddParameter("@Description", re.GetValue<string>("Description", string.Empty));
                    task.AddParameter("@RemarkMatch", re.GetValue<int>("RemarkMatch", (int)LikeType.Vague));
                    task.AddParameter("@Remark", re.GetValue<string>("Remark", string.Empty));
                    // Gift filtering defaults to OrderGift.Whole when not supplied.
                    task.AddParameter("@GiftStt", re.GetValue<int>("GiftStt", (int)OrderGift.Whole));

                    //过滤
                    task.AddParameter("@Stt_1", re.GetValue<bool>("Stt_1", true));
                    // Missing status flags are sent as true.
                    task.AddParameter("@Stt_2", re.GetValue<bool>("Stt_2", true));
                    task.AddParameter("@Stt_3", re.GetValue<bool>("Stt_3", true));
                    // Stop-tag filtering defaults to StopTag.Whole.
                    task.AddParameter("@StopTag", re.GetValue<int>("StopTag", (int)StopTag.Whole));

                    //排序
                    task.AddParameter("@OrderStr", GetOrderStr(re));

                    //是否是历史订单点击
                    task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                    // The operator id is taken from the session, not from the request parameters
                    // in re.
                    task.AddParameter("@OperatorID", D9.BLL.SessionManager.UserID);

                    //全局查询GoodsTypeIDMAX、GoodsIDMAX、BtypeTypeIDMAX、BTypeIDMAX、WhsTypeIDMAX、WhsIDMAX 、AreaIDMAX
                    //深度限制权限审核
                    task.AddParameter("@GoodsTypeID_mx", re.GetValue<int>("GoodsTypeID_mx"));
                    // The _mx values are read with no explicit fallback, unlike the filters above.
                    task.AddParameter("@GoodsID_mx", re.GetValue<int>("GoodsID_mx"));
                    task.AddParameter("@BtypeTypeID_mx", re.GetValue<int>("BtypeTypeID_mx"));
                    task.AddParameter("@BTypeID_mx", re.GetValue<int>("BTypeID_mx"));
                    task.AddParameter("@WhsTypeID_mx", re.GetValue<int>("WhsTypeID_mx"));
                    task.AddParameter("@WhsID_mx", re.GetValue<int>("WhsID_mx"));
                    task.AddParameter("@AreaID_mx", re.GetValue<int>("AreaID_mx"));
                    task.AddParameter("@DeptID_mx", re.GetValue<int>("DeptID_mx"));
                    task.AddParameter("@ElyID_mx", re.GetValue<int>("ElyID_mx"));
                    // The result table comes back from the procedure and OperateInfo adds the six
                    // derived columns to it before it is stored as the page data.
                    var dt = task.ExecuteProcedure("UP_PD_QuerySaleOrderDetail");
                    data.Data = OperateInfo(dt);

                    return data;
                },
                (re, task) =>
                {
                    // The totals delegate returns a plain HashObject rather than an IResultData.
                    var data = new HashObject();

                    //关于存储过程的参数.全部都在这里设置
                    task.AddParameter("@PageNo", re.GetValue<int>("PageNo", 1));
                    // This delegate sends the same filter parameters as the page query but no
                    // @OrderStr, since the order does not affect totals.
                    task.AddParameter("@PageSize", re.GetValue<int>("PageSize", 15));

                    task.AddParameter("@BillDateType", re.GetValue<int>("BillDateType", (int)BillDateType.BillDate));
                    task.AddParameter("@BillStartDate", re.GetValue<DateTime>("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)));
                    task.AddParameter("@BillEndDate", Utils.GetEndDate(re.GetValue<DateTime>("BillEndDate", DateTime.Now.Date)));

                    task.AddParameter("@DlvStartDate", re.GetValue("DlvStartDate", ""));
                    task.AddParameter("@DlvEndDate", re.GetValue("DlvEndDate", ""));

                    task.AddParameter("@BillCodeMatch", re.GetValue<int>("BillCodeMatch", (int)LikeType.Vague));
                    task.AddParameter("@BillCode", re.GetValue<string>("BillCode", string.Empty));
                    task.AddParameter("@BTypeID", re.GetValue<string>("BTypeID", string.Empty));
                    task.AddParameter("@DeptID", re.GetValue<string>("DeptID", string.Empty));
                    task.AddParameter("@ElyID", re.GetValue<string>("ElyID", string.Empty));
                    task.AddParameter("@WhsID", re.GetValue<string>("WhsID", string.Empty));
                    task.AddParameter("@GoodsID", re.GetValue<string>("GoodsID", string.Empty));
                    task.AddParameter("@GoodsNoMatch", re.GetValue<int>("GoodsNoMatch", (int)LikeType.Vague));
                    task.AddParameter("@GoodsNo", re.GetValue<string>("GoodsNo", string.Empty));
                    task.AddParameter("@GoodsNameMatch", re.GetValue<int>("GoodsNameMatch", (int)LikeType.Vague));
                    task.AddParameter("@GoodsName", re.GetValue<string>("GoodsName", string.Empty));
                    task.AddParameter("@Model", re.GetValue<string>("Model", string.Empty));
                    task.AddParameter("@ModelMatch", re.GetValue<int>("ModelMatch", (int)LikeType.Vague));
                    task.AddParameter("@GoodsAbbName", re.GetValue<string>("GoodsAbbName", string.Empty));
                    task.AddParameter("@GoodsAbbNameMatch", re.GetValue<int>("GoodsAbbNameMatch", (int)LikeType.Vague));
                    task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", (int)LikeType.Vague));
                    task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", (int)LikeType.Vague));
                    task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", (int)LikeType.Vague));

                    task.AddParameter("@Ppt1Match", re.GetValue<int>("Ppt1Match", (int)LikeType.Vague));
                    task.AddParameter("@Ppt1", re.GetValue<string>("Ppt1", string.Empty));
                    task.AddParameter("@Ppt2Match", re.GetValue<int>("Ppt2Match", (int)LikeType.Vague));
                    task.AddParameter("@Ppt2", re.GetValue<string>("Ppt2", string.Empty));

                    task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", (int)LikeType.Vague));
                    task.AddParameter("@Summary", re.GetValue<string>("Summary", string.Empty));
                    task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", (int)LikeType.Vague));
                    task.AddParameter("@Description", re.GetValue<string>("Description", string.Empty));
                    task.AddParameter("@RemarkMatch", re.GetValue<int>("RemarkMatch", (int)LikeType.Vague));
                    task.AddParameter("@Remark", re.GetValue<string>("Remark", string.Empty));
                    task.AddParameter("@GiftStt", re.GetValue<int>("GiftStt", (int)OrderGift.Whole));

                    //过滤
                    task.AddParameter("@Stt_1", re.GetValue<bool>("Stt_1", true));
                    task.AddParameter("@Stt_2", re.GetValue<bool>("Stt_2", true));
                    task.AddParameter("@Stt_3", re.GetValue<bool>("Stt_3", true));
                    task.AddParameter("@StopTag", re.GetValue<int>("StopTag", (int)StopTag.Whole));

                    //是否是历史订单点击
                    task.AddParameter("@IsHistory", re.GetValue<int>("IsHistory", 0));
                    task.AddParameter("@OperatorID", D9.BLL.SessionManager.UserID);

                    //全局查询GoodsTypeIDMAX、GoodsIDMAX、BtypeTypeIDMAX、BTypeIDMAX、WhsTypeIDMAX、WhsIDMAX 、AreaIDMAX
                    //深度限制权限审核
                    task.AddParameter("@GoodsTypeID_mx", re.GetValue<int>("GoodsTypeID_mx"));
                    task.AddParameter("@GoodsID_mx", re.GetValue<int>("GoodsID_mx"));
                    task.AddParameter("@BtypeTypeID_mx", re.GetValue<int>("BtypeTypeID_mx"));
                    task.AddParameter("@BTypeID_mx", re.GetValue<int>("BTypeID_mx"));
                    task.AddParameter("@WhsTypeID_mx", re.GetValue<int>("WhsTypeID_mx"));
                    task.AddParameter("@WhsID_mx", re.GetValue<int>("WhsID_mx"));
                    task.AddParameter("@AreaID_mx", re.GetValue<int>("AreaID_mx"));
                    task.AddParameter("@DeptID_mx", re.GetValue<int>("DeptID_mx"));
                    task.AddParameter("@ElyID_mx", re.GetValue<int>("ElyID_mx"));

                    // Only the first row of the result is read, so the procedure is expected to
                    // return a single row of totals. Its column names match those OperateInfo adds
                    // to detail rows.
                    var dt = task.ExecuteProcedure("UP_PD_SaleOrderDetailSum");
                    data["BSQty"] = dt.Rows[0]["BSQty"];
                    data["TaxTotal"] = dt.Rows[0]["TaxTotal"];
                    data["ComQty"] = dt.Rows[0]["ComQty"];
                    data["ComTotal"] = dt.Rows[0]["ComTotal"];
                    data["StopQty"] = dt.Rows[0]["StopQty"];
                    data["StopTotal"] = dt.Rows[0]["StopTotal"];
                    data["NotComQty"] = dt.Rows[0]["NotComQty"];
                    data["NotComTotal"] = dt.Rows[0]["NotComTotal"];
                    data["OverQty"] = dt.Rows[0]["OverQty"];
                    data["OverTotal"] = dt.Rows[0]["OverTotal"];

                    // The ten user-defined index number columns are optional in the result. A
                    // missing column yields an empty string, so every key is still present in
                    // data.
                    data["IndexNumberDefined1"] = dt.Columns.Contains("IndexNumberDefined1") ? dt.Rows[0]["IndexNumberDefined1"] : "";
                    data["IndexNumberDefined2"] = dt.Columns.Contains("IndexNumberDefined2") ? dt.Rows[0]["IndexNumberDefined2"] : "";
                    data["IndexNumberDefined3"] = dt.Columns.Contains("IndexNumberDefined3") ? dt.Rows[0]["IndexNumberDefined3"] : "";
                    data["IndexNumberDefined4"] = dt.Columns.Contains("IndexNumberDefined4") ? dt.Rows[0]["IndexNumberDefined4"] : "";
                    data["IndexNumberDefined5"] = dt.Columns.Contains("IndexNumberDefined5") ? dt.Rows[0]["IndexNumberDefined5"] : "";
                    data["IndexNumberDefined6"] = dt.Columns.Contains("IndexNumberDefined6") ? dt.Rows[0]["IndexNumberDefined6"] : "";
                    data["IndexNumberDefined7"] = dt.Columns.Contains("IndexNumberDefined7") ? dt.Rows[0]["IndexNumberDefined7"] : "";
                    data["IndexNumberDefined8"] = dt.Columns.Contains("IndexNumberDefined8") ? dt.Rows[0]["IndexNumberDefined8"] : "";
                    data["IndexNumberDefined9"] = dt.Columns.Contains("IndexNumberDefined9") ? dt.Rows[0]["IndexNumberDefined9"] : "";
                    data["IndexNumberDefined10"] = dt.Columns.Contains("IndexNumberDefined10") ? dt.Rows[0]["IndexNumberDefined10"] : "";

                    // The detail-level defined columns follow the same rule: use the first-row
                    // value if the column exists, otherwise an empty string.
                    data["DetailNumberDefined1"] = dt.Columns.Contains("DetailNumberDefined1") ? dt.Rows[0]["DetailNumberDefined1"] : "";
                    data["DetailNumberDefined2"] = dt.Columns.Contains("DetailNumberDefined2") ? dt.Rows[0]["DetailNumberDefined2"] : "";
                    data["DetailNumberDefined3"] = dt.Columns.Contains("DetailNumberDefined3") ? dt.Rows[0]["DetailNumberDefined3"] : "";
                    data["DetailNumberDefined4"] = dt.Columns.Contains("DetailNumberDefined4") ? dt.Rows[0]["DetailNumberDefined4"] : "";
                    data["DetailNumberDefined5"] = dt.Columns.Contains("DetailNumberDefined5") ? dt.Rows[0]["DetailNumberDefined5"] : "";
                    data["DetailNumberDefined6"] = dt.Columns.Contains("DetailNumberDefined6") ? dt.Rows[0]["DetailNumberDefined6"] : "";
                    data["DetailNumberDefined7"] = dt.Columns.Contains("DetailNumberDefined7") ? dt.Rows[0]["DetailNumberDefined7"] : "";
                    data["DetailNumberDefined8"] = dt.Columns.Contains("DetailNumberDefined8") ? dt.Rows[0]["DetailNumberDefined8"] : "";
                    data["DetailNumberDefined9"] = dt.Columns.Contains("DetailNumberDefined9") ? dt.Rows[0]["DetailNumberDefined9"] : "";
                    data["DetailNumberDefined10"] = dt.Columns.Contains("DetailNumberDefined10") ? dt.Rows[0]["DetailNumberDefined10"] : "";

                    return data;
                });
        }

        /// <summary>
        /// Empty body; all query parameters for this report are set inside the DataSource
        /// delegates.
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        }

        /// <summary>
        /// Lets script callers ask OperatorLimit whether the current operator holds the permission
        /// with the given id.
        /// </summary>
        [WebMethod]
        public bool GetSaleBillLimit(int id)
        {
            return OperatorLimit.GetLimit(id);
        }

        /// <summary>
        /// Reports menu id 1007 to the base class.
        /// </summary>
        protected override int GetMenuId()
        {
            return 1007;
        }

        /// <summary>
        /// 生成排序字符
        /// </summary>
        /// <param name="param">参数对象</param>
        /// <returns></returns>
        private static string GetOrderStr(IHashObject param)
        {
            // Builds the sort string from two optional fields. A field that fails IsSafeOrderField
            // is dropped as if it were unset. "Desc" is added only to a non-empty field whose
            // OrderSeq equals OrderSeq.Desc; otherwise no direction word is written. Example: Order1
            // BillDate with Desc and Order2 GoodsNo with Asc give "BillDate Desc,GoodsNo ".
            var order1 = param.GetValue<string>("Order1", string.Empty);
            if (!IsSafeOrderField(order1)) order1 = string.Empty;
            var seq1 = param.GetValue<int>("OrderSeq1", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order1) ? "Desc" : string.Empty;
            var order2 = param.GetValue<string>("Order2", string.Empty);
            if (!IsSafeOrderField(order2)) order2 = string.Empty;
            var seq2 = param.GetValue<int>("OrderSeq2", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order2) ? "Desc" : string.Empty;
            var orderStr = "";
            // With both fields empty or rejected, the fallback is the GetSysPlan default order. It
            // has a trailing space where the direction would go, e.g. "BillCode ,GoodsNo ".
            if (string.IsNullOrWhiteSpace(order1) && string.IsNullOrWhiteSpace(order2))
                return "BillCode ,GoodsNo ";

            // With only order1 set, e.g. "BillDate" and an ascending sequence, the result is
            // "BillDate " with an empty direction.
            if (!string.IsNullOrWhiteSpace(order1) && string.IsNullOrWhiteSpace(order2))
                orderStr = string.Format("{0} {1}", order1, seq1);
            // With only order2 usable, its own direction seq2 is used and order1's sequence is
            // ignored.
            if (string.IsNullOrWhiteSpace(order1) && !string.IsNullOrWhiteSpace(order2))
                orderStr = string.Format("{0} {1}", order2, seq2);
            if (!string.IsNullOrWhiteSpace(order1) && !string.IsNullOrWhiteSpace(order2))
                orderStr = string.Format("{0} {1}{2}{3} {4}", order1, seq1, !string.IsNullOrWhiteSpace(order1) ? "," : string.Empty, order2, seq2);
            return orderStr;
        }

        /// <summary>
        /// Approves a sort field name for use in the sort string. A null or empty value passes and
        /// is treated as unset by GetOrderStr. Any other value must be one or more word characters,
        /// dots or square brackets. For example, "b.[BillCode]" passes, while "BillCode desc" fails
        /// on the space and is dropped.
        /// </summary>
        private static bool IsSafeOrderField(string field)
        {
            return string.IsNullOrEmpty(field) || Regex.IsMatch(field, @"^[\w\.\[\]]+$");
        }

        /// <summary>
        /// 数据过滤
        /// </summary>
        /// <param name="dt">数据表</param>
        /// <returns></returns>
        private static DataTable OperateInfo(DataTable dt)
        {
            // Adds derived quantity and total columns to each detail row. An empty table is
            // returned unchanged, without the extra columns.
            if (dt.Rows.Count > 0)
            {
                // The columns are added once, before the row loop. Adding a column name that
                // already exists would make DataColumnCollection throw DuplicateNameException.
                AddColumn(ref dt);
                foreach (DataRow dr in dt.Rows)
                {
                    // A row counts as stopped only when its StopTag equals StopTag.Stop. Every
                    // other tag value is treated as not stopped.
                    var stop = Convert.ToInt32(dr["StopTag"]) == (int)StopTag.Stop;
                    var bsqty = Convert.ToDecimal(dr["BSQty"]);
                    var bsTaxTotal = Convert.ToDecimal(dr["TaxTotal"]);
                    var comqty = Convert.ToDecimal(dr["ComQty"]);
                    var comTaxTotal = Convert.ToDecimal(dr["ComTotal"]);

                    // The unfinished remainder goes to Stop* for stopped rows and to NotCom*
                    // otherwise. For example, BSQty 10 and ComQty 4 with TaxTotal 100 and ComTotal
                    // 40 give 6 and 60 to one pair and 0 to the other.
                    var stopQty = stop ? bsqty - comqty : 0;
                    var stopTaxTotal = stop ? bsTaxTotal - comTaxTotal : 0;
                    var notStopQty = stop ? 0 : bsqty - comqty;
                    var notStopTaxTotal = stop ? 0 : bsTaxTotal - comTaxTotal;
                    // Over values are the completed amount beyond the ordered amount. For example,
                    // ComQty 12 against BSQty 10 gives OverQty 2. When nothing is over-completed
                    // the value is zero or negative.
                    var overQty = comqty - bsqty;
                    var overTaxTotal = comTaxTotal - bsTaxTotal;

                    // Only positive results are written, so zero or negative values leave the new
                    // cell as DBNull. In the 10/4 example, OverQty (-6) stays empty.
                    if (stopQty > 0) dr["StopQty"] = stopQty;
                    if (stopTaxTotal > 0) dr["StopTotal"] = stopTaxTotal;
                    if (notStopQty > 0) dr["NotComQty"] = notStopQty;
                    if (notStopTaxTotal > 0) dr["NotComTotal"] = notStopTaxTotal;
                    if (overQty > 0) dr["OverQty"] = overQty;
                    if (overTaxTotal > 0) dr["OverTotal"] = overTaxTotal;
                }
            }
            return dt;
        }

        /// <summary>
        /// Adds six decimal columns whose names match the summary keys read after
        /// UP_PD_SaleOrderDetailSum. They start as DBNull until OperateInfo writes positive values.
        /// </summary>
        private static void AddColumn(ref DataTable dt)
        {
            var type = typeof(decimal);
            dt.Columns.Add(new DataColumn("NotComQty", type));
            dt.Columns.Add(new DataColumn("NotComTotal", type));
            dt.Columns.Add(new DataColumn("OverQty", type));
            dt.Columns.Add(new DataColumn("OverTotal", type));
            dt.Columns.Add(new DataColumn("StopQty", type));
            dt.Columns.Add(new DataColumn("StopTotal", type));
        }
    }
}
