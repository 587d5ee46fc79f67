/*
 * Drives the purchase details query page: it fills the page context, supplies the default query
 * plan, and feeds the grid with rows and a totals line. `IniForm` puts property captions, grid
 * width, custom header and body field lists and a formula into the context. `GetSysPlan` builds
 * the starting filter values. `DataSource` hands three callbacks to `GridSpPagerSource`: a
 * `ClickFlag` check, a paged row query and a totals query. The row and totals queries send only a
 * few values when a non-zero `DID` is present, and otherwise send the full filter set to the
 * stored procedures. The presence of the `ClickFlag` page parameter is the shared switch that
 * changes the behaviour of `IniForm`, `DataSource` and `GetSysPlan` together.
 */
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.SysSet;
using D9.Interface.Model;
using D9.Model;
using StructureMap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace D9.Report.Buy
{
    /// <summary>
    /// 采购明细查询
    /// </summary>
    /// <param name="Ppt1Caption">属性一</param>
    /// <param name="Ppt2Caption">属性二</param>
    /// <param name="PropertyM">是否存在尺码</param>
    /// <param name="DateType">日期类型</param>
    /// <param name="BillStartDate">开始日期</param>
    /// <param name="BillEndDate">结束日期</param>
    /// <param name="BuyBillIn">采购入库</param>
    /// <param name="BuyBillOut">采购退货</param>
    /// <param name="Title">标题</param>
    /// <param name="BTypeID">供应商</param>
    /// <param name="DeptID">部门</param>
    /// <param name="ElyID">经手人</param>
    /// <param name="CreatorID">单据制作人</param>
    /// <param name="WhsID">仓库</param>
    /// <param name="BillCode">单据号码</param>
    /// <param name="BillCodeMatch">模糊精确</param>
    /// <param name="UserCode">商品编码</param>
    /// <param name="UserCodeMatch">模糊精确</param>
    /// <param name="FullName">商品全称</param>
    /// <param name="FullNameMatch">模糊精确</param>
    /// <param name="Model">型号</param>
    /// <param name="ModelMatch">模糊精确</param>
    /// <param name="GoodsAbbName">简称</param>
    /// <param name="GoodsAbbNameMatch">模糊精确</param>
    /// <param name="Brand">品牌</param>
    /// <param name="BrandMatch">模糊精确</param>
    /// <param name="Spec">规格</param>
    /// <param name="SpecMatch">模糊精确</param>
    /// <param name="BarCode">条码</param>
    /// <param name="BarCodeMatch">模糊精确</param>
    /// <param name="Ppt1">属性一</param>
    /// <param name="Ppt1Match">模糊精确</param>
    /// <param name="Ppt2">属性二</param>
    /// <param name="Ppt2Match">模糊精确</param>
    /// <param name="Summary">摘要</param>
    /// <param name="SummaryMatch">模糊精确</param>
    /// <param name="Description">说明</param>
    /// <param name="DescriptionMatch">模糊精确</param>
    /// <param name="Remark">备注</param>
    /// <param name="RemarkMatch">模糊精确</param>
    /// <param name="GiftFlag">赠品</param>
    /// <param name="orderType1">排序（单据，商品）</param>
    /// <param name="OrderSeq1">排列顺序</param>
    /// <param name="orderType2">排序（单据，商品）</param>
    /// <param name="OrderSeq2">排列顺序</param>
    /// <param name="AuQtyFlag">已审视图</param>
    /// <param name="IsRedFlag">红冲标记</param>
    /// <param name="OperatorID">操作员编码</param>
    /// <param name="GoodsID">商品编码</param>
    /// <param name="BillState">单据状态</param>
    /// <param name="ClassID1">商品类别1</param>
    /// <param name="ClassType1">类别类型1</param>
    /// <param name="ClaseFlag1">包含下级1</param>
    /// <param name="ClassID2">商品类别2</param>
    /// <param name="ClassType2">类别类型2</param>
    /// <param name="ClaseFlag2">包含下级2</param>
    /// <param name="CustomHeadType">订单表头字段</param>
    /// <param name="CustomHeadMatch">表头字段模糊精确</param>
    /// <param name="CustomHeade">表头字段查询条件</param>
    /// <param name="CustomBodyType">订单表体字段</param>
    /// <param name="CustomBodyMatch">表体字段模糊精确</param>
    /// <param name="CustomBody">表体字段查询条件</param>
    /// <param name="IsHistory">查询类型</param>
    [Galbenia.Web.Script.NeedLogin]
    public class BuyDetailsSearch : ReportParent
    {

        #region override

        /// <summary>
        /// Page setup entry point; all context preparation is delegated to `IniForm`, so anything
        /// the client script reads from `Context` must be set there or in the methods it calls.
        /// </summary>
        public override void InitializeContext()
        {
            IniForm();
        }

        private void IniForm()
        {
            // Each caption falls back to the given text when the configuration holds no value, so
            // the client always receives a label for the two goods properties.
            Context["Ppt1Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt1Caption, "属性一", null);
            Context["Ppt2Caption"] = ConfigData.GeteValue<string>(ConfigKey.Ppt2Caption, "属性二", null);
            // Stored as a boolean: a configured value of 1 gives true, while 0, the default, or
            // any other number gives false.
            Context["PropertyM"] = ConfigData.GeteValue<int>(ConfigKey.PropertyM, 0, null) == 1;

            // When `ClickFlag` is present, `QueryFlag` is false and the grid takes the full client
            // width. Otherwise `QueryFlag` is true and 265 is subtracted, so a value of 1280 from
            // `GetClientWidth` gives a grid width of 1015.
            if (pageParams.ContainsKey("ClickFlag"))
            {
                Context["QueryFlag"] = false;
                Context["GridWidth"] = Context.GetClientWidth(1000);
            }
            else
            {
                Context["QueryFlag"] = true;
                Context["GridWidth"] = Context.GetClientWidth(1000) - 265;
            }

            // The operator limit for this fixed code is looked up for the logged-in operator and
            // passed to the client unchanged; the page itself does not branch on it.
            Context["CostLimit"] = D9.BLL.Login.OperatorLimit.GetLimit(1131610);
            // A caller may supply its own title through the page parameters; without one the
            // default purchase details title is used.
            Context["Title"] = pageParams.GetValue("Title", "采购明细查询");
            Context["UseBtypeCode"] = ConfigData.GeteValue<bool>(ConfigKey.UseBtypeCode, false, null);
            //是否允许查询历史数据
            Context["AllowQueryHisData"] = ConfigData.GeteValue<bool>(ConfigKey.AllowQueryHisData, false, null);

            // Fills `CustomHeadItems` and `CustomBodyItems` in the context before the formula is
            // added; neither step reads the other's output.
            CustomBillType();
            // The formula fetched for this fixed id goes to the client context under the key
            // `formula`.
            var formula = GetFormula(1003);
            AddClientContext("formula", formula, true);
        }

        /// <summary>
        /// 自定义单据类型
        /// </summary>
        public void CustomBillType()
        {
            // The header settings for the first id form the base collection, which is modified in
            // place. Entries from the second id are added only when their key is not already
            // present, so on a duplicate key the first id's value wins.
            var Head = GetBillCustomSettings(101, 0);
            var HeadList = GetBillCustomSettings(102, 0);
            foreach (var item in HeadList)
            {
                if (!Head.ContainsKey(item.Key))
                {
                    Head.Add(item);
                }
            }
            // Joins every merged entry as key, equals sign, value, followed by a comma. The final
            // trailing comma is trimmed, and an empty collection yields an empty string.
            string HeadStr = "";
            foreach (var item in Head)
            {
                HeadStr += item.Key + '=' + item.Value + ',';
            }
            Context["CustomHeadItems"] = HeadStr.TrimEnd(',');

            // Uses the same merge as the header, but with the second argument 1 instead of 0.
            // Again the first id's entries take priority over the second id's entries on duplicate
            // keys.
            var Body = GetBillCustomSettings(101, 1);
            var BodyList = GetBillCustomSettings(102, 1);
            foreach (var item in BodyList)
            {
                if (!Body.ContainsKey(item.Key))
                {
                    Body.Add(item);
                }
            }
            // Serialised in the same comma-separated key=value form as the header list, so the
            // client can split both lists the same way.
            string BodyStr = "";
            foreach (var item in Body)
            {
                BodyStr += item.Key + '=' + item.Value + ',';
            }
            Context["CustomBodyItems"] = BodyStr.TrimEnd(',');
        }

        /// <summary>
        /// The configuration module list for this report holds a single id.
        /// </summary>
        protected override List<int> GetConfigModuleID()
        {
            return new List<int>() { 10031 };
        }
        /// <summary>
        /// The first callback returns true exactly when `ClickFlag` is in the parameters. The
        /// second callback returns the page of rows wrapped in an `IResultData`. The third callback
        /// returns a `HashObject` of column totals.
        /// </summary>
        public override Galbenia.Web.Script.IPagerDataSource DataSource(string conString)
        {

            return new GridSpPagerSource(pageParams, (param, task) =>
            {
                //如果是汇总表点击进入明细表的时候，不执行query
                return param.ContainsKey("ClickFlag") ? true : false;
            }, (param, task) =>
            {
                // The result object comes from the StructureMap container, so its concrete type is
                // decided by the container configuration and not by this page.
                IResultData result = ObjectFactory.GetInstance<IResultData>();
                DataTable dt = null;
                // Paging defaults to page 1 with 15 rows per page when the client sends no values.
                // Both paging parameters are added before either branch, so both procedures
                // receive them.
                task.AddParameter("@pageNo", param.GetValue<int>("PageNo", 1));//当前页码
                task.AddParameter("@pageSize", param.GetValue<int>("PageSize", 15));//每页数量

                // A non-zero `DID` switches to the order-based procedure. Only `AuQtyFlag`, `DID`
                // and the operator are sent, and every other filter the client may have posted is
                // ignored. A `DID` of 0 counts as absent.
                if (param.ContainsKey("DID") && param.GetValue<int>("DID", 0) != 0)
                {
                    task.AddParameter("@AuQtyFlag", param.GetValue<int>("AuQtyFlag", 0));
                    task.AddParameter("@DID", param.GetValue<int>("DID", 0));
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    // With `AuQtyFlag` equal to 1, the procedure result is passed through
                    // `Utils.ConvfactorData` before it is returned. Any other value returns the
                    // table as the procedure produced it.
                    if (param.GetValue<int>("AuQtyFlag", 0) == 1)
                    {
                        dt = Utils.ConvfactorData(task.ExecuteProcedure("UP_PD_QueryOrdBuyDetails"));
                    }
                    else
                    {
                        dt = task.ExecuteProcedure("UP_PD_QueryOrdBuyDetails");
                    }
                }
                else
                {
                    // Full filter path: every filter is read from the parameters with a default,
                    // so a missing key never stops the query. Empty strings and zeros are what the
                    // procedure receives for unset filters.
                    task.AddParameter("@DateType", param.GetValue<int>("DateType", 0));
                    // When no start date is sent, the start date is today's date at midnight.
                    task.AddParameter("@BeginDate", param.GetValue<DateTime>("BillStartDate", DateTime.Now.Date));
                    // With `DateType` 0 the end date is passed as given. For any other date type,
                    // one second is added, so an end of 23:59:59 becomes midnight of the following
                    // day.
                    if (param.GetValue<int>("DateType", 0) == 0)
                    {
                        task.AddParameter("@EndDate", param.GetValue<DateTime>("BillEndDate", DateTime.Now.Date));
                    }
                    else
                    {
                        task.AddParameter("@EndDate", param.GetValue<DateTime>("BillEndDate", DateTime.Now.Date).AddSeconds(1));
                    }
                    // Both bill directions default to 1, so a request that omits them includes
                    // both purchase receipts and purchase returns.
                    task.AddParameter("@BuyBillIn", param.GetValue<int>("BuyBillIn", 1));
                    task.AddParameter("@BuyBillOut", param.GetValue<int>("BuyBillOut", 1));
                    task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
                    task.AddParameter("@CreatorID", param.GetValue<string>("CreatorID", ""));
                    task.AddParameter("@WhsID", param.GetValue<string>("WhsID", ""));
                    task.AddParameter("@BillCode", param.GetValue<string>("BillCode", ""));
                    task.AddParameter("@BillCodeMatch", param.GetValue<int>("BillCodeMatch", 0));
                    task.AddParameter("@UserCode", param.GetValue<string>("UserCode", ""));
                    task.AddParameter("@UserCodeMatch", param.GetValue<int>("UserCodeMatch", 0));
                    task.AddParameter("@FullName", param.GetValue<string>("FullName", ""));
                    task.AddParameter("@FullNameMatch", param.GetValue<int>("FullNameMatch", 0));
                    task.AddParameter("@Model", param.GetValue("Model", string.Empty));
                    task.AddParameter("@ModelMatch", param.GetValue<int>("ModelMatch", 0));
                    task.AddParameter("@GoodsAbbName", param.GetValue("GoodsAbbName", string.Empty));
                    task.AddParameter("@GoodsAbbNameMatch", param.GetValue<int>("GoodsAbbNameMatch", 0));
                    task.AddParameter("@Brand", param.GetValue("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", param.GetValue<int>("BrandMatch", 0));
                    task.AddParameter("@Spec", param.GetValue("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", param.GetValue<int>("SpecMatch", 0));
                    task.AddParameter("@BarCode", param.GetValue("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", param.GetValue<int>("BarCodeMatch", 0));
                    task.AddParameter("@Ppt1", param.GetValue<string>("Ppt1", ""));
                    task.AddParameter("@Ppt1Match", param.GetValue<int>("Ppt1Match", 0));
                    task.AddParameter("@Ppt2", param.GetValue<string>("Ppt2", ""));
                    task.AddParameter("@Ppt2Match", param.GetValue<int>("Ppt2Match", 0));
                    task.AddParameter("@Summary", param.GetValue<string>("Summary", ""));
                    task.AddParameter("@SummaryMatch", param.GetValue<int>("SummaryMatch", 0));
                    task.AddParameter("@Description", param.GetValue<string>("Description", ""));
                    task.AddParameter("@DescriptionMatch", param.GetValue<int>("DescriptionMatch", 0));
                    task.AddParameter("@Remark", param.GetValue<string>("Remark", ""));
                    task.AddParameter("@RemarkMatch", param.GetValue<int>("RemarkMatch", 0));
                    task.AddParameter("@GiftFlag", param.GetValue<int>("GiftFlag", 0));
                    // The default ordering is `CreateTime` and then `GoodsNo`, with sequence value
                    // 0 for both. These match the strings `GetSysPlan` writes into the plan.
                    task.AddParameter("@orderType1", param.GetValue<string>("orderType1", "CreateTime"));
                    task.AddParameter("@OrderSeq1", param.GetValue<int>("OrderSeq1", 0));
                    task.AddParameter("@orderType2", param.GetValue<string>("orderType2", "GoodsNo"));
                    task.AddParameter("@OrderSeq2", param.GetValue<int>("OrderSeq2", 0));
                    // `AuQtyFlag` is both sent to the procedure and used again after the call to
                    // decide whether the conversion step runs.
                    task.AddParameter("@AuQtyFlag", param.GetValue<int>("AuQtyFlag", 0));
                    task.AddParameter("@IsRedFlag", param.GetValue<int>("IsRedFlag", 0));
                    // The operator id always comes from the session's logged-in user, never from
                    // the client parameters.
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    task.AddParameter("@ClassID1", param.GetValue<int>("ClassID1", 0));
                    task.AddParameter("@ClassType1", param.GetValue<int>("ClassType1", 0));
                    task.AddParameter("@ClaseFlag1", param.GetValue<int>("ClaseFlag1", 0));
                    task.AddParameter("@ClassID2", param.GetValue<int>("ClassID2", 0));
                    task.AddParameter("@ClassType2", param.GetValue<int>("ClassType2", 0));
                    task.AddParameter("@ClaseFlag2", param.GetValue<int>("ClaseFlag2", 0));
                    task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                    // `ClickFlag` is forwarded as an integer defaulting to 0, so the procedure
                    // also sees whether the request came with that flag.
                    task.AddParameter("@ClickFlag", param.GetValue<int>("ClickFlag", 0));
                    task.AddParameter("@GoodsID", param.GetValue<string>("GoodsID", ""));
                    task.AddParameter("@BillState", param.GetValue<int>("BillState", 0));
                    task.AddParameter("@CustomHeadType", param.GetValue<string>("CustomHeadType", ""));
                    task.AddParameter("@CustomHeadMatch", param.GetValue<int>("CustomHeadMatch", 0));
                    task.AddParameter("@CustomHeade", param.GetValue<string>("CustomHeade", ""));
                    task.AddParameter("@CustomBodyType", param.GetValue<string>("CustomBodyType", ""));
                    task.AddParameter("@CustomBodyMatch", param.GetValue<int>("CustomBodyMatch", 0));
                    task.AddParameter("@CustomBody", param.GetValue<string>("CustomBody", ""));


                    // Uses the same `AuQtyFlag` rule as the order branch: a value of 1 routes the
                    // table through `Utils.ConvfactorData`.
                    if (param.GetValue<int>("AuQtyFlag", 0) == 1)
                    {
                        dt = Utils.ConvfactorData(task.ExecuteProcedure("UP_PD_QueryBuyDetails"));
                    }
                    else
                    {
                        dt = task.ExecuteProcedure("UP_PD_QueryBuyDetails");
                    }
                }
                // Whichever branch ran, its table becomes the result data. The table is left as
                // null only if neither procedure call assigned one.
                result.Data = dt;

                return result;

            }, (param, task) =>
            {
                // The totals callback uses the same `DID` test as the row callback, so the totals
                // line always describes the same branch as the rows shown.
                DataTable dt = null;
                var result = ObjectFactory.GetInstance<IResultData>();
                var hash = new HashObject();

                if (param.ContainsKey("DID") && param.GetValue<int>("DID", 0) != 0)
                {
                    // In the order branch, only `DID` is sent to the totals procedure; the
                    // operator and `AuQtyFlag` are not passed here.
                    task.AddParameter("@DID", param.GetValue<int>("DID", 0));
                    dt = task.ExecuteProcedure("UP_PD_OrdBuyDetailsSum");
                }
                else
                {
                    task.AddParameter("@DateType", param.GetValue<int>("DateType", 0));
                    // Unlike the row query, the dates are sent as strings. The default start here
                    // is the first day of the current month: on the 17th, 16 days are subtracted.
                    // The end date gets no extra second, and no paging or ordering parameters are
                    // sent.
                    task.AddParameter("@BeginDate", param.GetValue<string>("BillStartDate", DateTime.Now.Date.AddDays(-DateTime.Now.Day + 1).ToString()));
                    task.AddParameter("@EndDate", param.GetValue<string>("BillEndDate", DateTime.Now.Date.ToString()));
                    task.AddParameter("@BuyBillIn", param.GetValue<int>("BuyBillIn", 1));
                    task.AddParameter("@BuyBillOut", param.GetValue<int>("BuyBillOut", 1));
                    task.AddParameter("@BTypeID", param.GetValue<string>("BTypeID", ""));
                    task.AddParameter("@DeptID", param.GetValue<string>("DeptID", ""));
                    task.AddParameter("@ElyID", param.GetValue<string>("ElyID", ""));
                    task.AddParameter("@CreatorID", param.GetValue<string>("CreatorID", ""));
                    task.AddParameter("@WhsID", param.GetValue<string>("WhsID", ""));
                    task.AddParameter("@BillCode", param.GetValue<string>("BillCode", ""));
                    task.AddParameter("@BillCodeMatch", param.GetValue<int>("BillCodeMatch", 0));
                    task.AddParameter("@UserCode", param.GetValue<string>("UserCode", ""));
                    task.AddParameter("@UserCodeMatch", param.GetValue<int>("UserCodeMatch", 0));
                    task.AddParameter("@FullName", param.GetValue<string>("FullName", ""));
                    task.AddParameter("@FullNameMatch", param.GetValue<int>("FullNameMatch", 0));
                    task.AddParameter("@Model", param.GetValue("Model", string.Empty));
                    task.AddParameter("@ModelMatch", param.GetValue<int>("ModelMatch", 0));
                    task.AddParameter("@GoodsAbbName", param.GetValue("GoodsAbbName", string.Empty));
                    task.AddParameter("@GoodsAbbNameMatch", param.GetValue<int>("GoodsAbbNameMatch", 0));
                    task.AddParameter("@Brand", param.GetValue("Brand", string.Empty));
                    task.AddParameter("@BrandMatch", param.GetValue<int>("BrandMatch", 0));
                    task.AddParameter("@Spec", param.GetValue("Spec", string.Empty));
                    task.AddParameter("@SpecMatch", param.GetValue<int>("SpecMatch", 0));
                    task.AddParameter("@BarCode", param.GetValue("BarCode", string.Empty));
                    task.AddParameter("@BarCodeMatch", param.GetValue<int>("BarCodeMatch", 0));
                    task.AddParameter("@Ppt1", param.GetValue<string>("Ppt1", ""));
                    task.AddParameter("@Ppt1Match", param.GetValue<int>("Ppt1Match", 0));
                    task.AddParameter("@Ppt2", param.GetValue<string>("Ppt2", ""));
                    task.AddParameter("@Ppt2Match", param.GetValue<int>("Ppt2Match", 0));
                    task.AddParameter("@Summary", param.GetValue<string>("Summary", ""));
                    task.AddParameter("@SummaryMatch", param.GetValue<int>("SummaryMatch", 0));
                    task.AddParameter("@Description", param.GetValue<string>("Description", ""));
                    task.AddParameter("@DescriptionMatch", param.GetValue<int>("DescriptionMatch", 0));
                    task.AddParameter("@Remark", param.GetValue<string>("Remark", ""));
                    task.AddParameter("@RemarkMatch", param.GetValue<int>("RemarkMatch", 0));
                    task.AddParameter("@GiftFlag", param.GetValue<int>("GiftFlag", 0));
                    task.AddParameter("@IsRedFlag", param.GetValue<int>("IsRedFlag", 0));
                    task.AddParameter("@OperatorID", SessionManager.GetLoginUser().UserId);
                    task.AddParameter("@ClassID1", param.GetValue<int>("ClassID1", 0));
                    task.AddParameter("@ClassType1", param.GetValue<int>("ClassType1", 0));
                    task.AddParameter("@ClaseFlag1", param.GetValue<int>("ClaseFlag1", 0));
                    task.AddParameter("@ClassID2", param.GetValue<int>("ClassID2", 0));
                    task.AddParameter("@ClassType2", param.GetValue<int>("ClassType2", 0));
                    task.AddParameter("@ClaseFlag2", param.GetValue<int>("ClaseFlag2", 0));
                    task.AddParameter("@IsHistory", param.GetValue<int>("IsHistory", 0));
                    task.AddParameter("@ClickFlag", param.GetValue<int>("ClickFlag", 0));
                    task.AddParameter("@GoodsID", param.GetValue<string>("GoodsID", ""));
                    task.AddParameter("@BillState", param.GetValue<int>("BillState", 0));
                    task.AddParameter("@CustomHeadType", param.GetValue<string>("CustomHeadType", ""));
                    task.AddParameter("@CustomHeadMatch", param.GetValue<int>("CustomHeadMatch", 0));
                    task.AddParameter("@CustomHeade", param.GetValue<string>("CustomHeade", ""));
                    task.AddParameter("@CustomBodyType", param.GetValue<string>("CustomBodyType", ""));
                    task.AddParameter("@CustomBodyMatch", param.GetValue<int>("CustomBodyMatch", 0));
                    task.AddParameter("@CustomBody", param.GetValue<string>("CustomBody", ""));

                    // The totals procedure receives the same filters as the row procedure, minus
                    // `AuQtyFlag`, the ordering and the paging, so its figures cover every
                    // matching row and not just one page.
                    dt = task.ExecuteProcedure("UP_PD_BuyDetailsSum");
                }

                // Only the first row of the totals table is read, so the procedure is expected to
                // return at least one row; `Rows[0]` on an empty table throws. Several keys are
                // renamed for the client: `Qty` becomes `BSQty`, `taxTotal` becomes `Tax`, and
                // `taxtotaltotal` becomes `TaxTotal`.
                hash.Add("BSQty", dt.Rows[0]["Qty"]);
                hash.Add("DeputyUnitQty", dt.Rows[0]["DeputyUnitQty"]);
                hash.Add("Total", dt.Rows[0]["Total"]);
                hash.Add("DiscTotal", dt.Rows[0]["DiscTotal"]);
                hash.Add("Freight", dt.Rows[0]["Freight"]);
                hash.Add("InTotal", dt.Rows[0]["InTotal"]);
                hash.Add("Tax", dt.Rows[0]["taxTotal"]);
                hash.Add("TaxTotal", dt.Rows[0]["taxtotaltotal"]);
                // The custom numeric columns are optional in the result. A column that is present
                // passes its first-row value, and a missing one gives an empty string, so the
                // client always receives all twenty keys.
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

        public override void InitializeQuery(Galbenia.Task.Task task)
        {

        }

        /// <summary>
        /// Fixed menu id for this report page.
        /// </summary>
        protected override int GetMenuId()
        {
            return 1509;
        }

        /// <summary>
        /// Builds the initial filter values the client form starts with; the keys match the
        /// parameter names `DataSource` reads.
        /// </summary>
        public override Galbenia.Web.Script.IHashObject GetSysPlan()
        {
            var data = new HashObject();
            // These numeric values are written into the incoming page parameters themselves,
            // before any copy. In the `ClickFlag` branch they are therefore copied into the plan,
            // but the string assignments further down then replace them there.
            pageParams["orderType1"] = 4;
            pageParams["orderType2"] = 7;
            // When `ClickFlag` is present, every incoming parameter is carried into the plan so
            // the detail view opens with the caller's filters. Otherwise a fresh set of defaults
            // is built.
            if (pageParams.ContainsKey("ClickFlag"))
            {
                pageParams.CopyTo(data);
            }
            else
            {
                // The default period runs from the first day of the current month to the value
                // `Utils.GetEndDate` returns for today.
                data["BillStartDate"] = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                data["BillEndDate"] = Utils.GetEndDate(DateTime.Now.Date);
                data["DateType"] = 0;
                // Both bill directions start enabled; here they are stored as booleans, while the
                // queries read these keys as integers.
                data["BuyBillIn"] = true;
                data["BuyBillOut"] = true;
                data["GiftFlag"] = 0;
                // Bill code and goods code start with match mode 1, while full name, summary,
                // description and remark start with 0.
                data["BillCodeMatch"] = 1;
                data["UserCodeMatch"] = 1;
                data["FullNameMatch"] = 0;
                data["SummaryMatch"] = 0;
                data["DescriptionMatch"] = 0;
                data["RemarkMatch"] = 0;
            }
            // These match modes and the ordering below are set in both branches. They therefore
            // override any values copied from the `ClickFlag` parameters.
            data["ModelMatch"] = 0;
            data["GoodsAbbNameMatch"] = 0;
            data["BrandMatch"] = 0;
            data["SpecMatch"] = 0;
            data["BarCodeMatch"] = 0;
            data["Ppt1Match"] = 0;
            data["Ppt2Match"] = 0;
            // The ordering column names equal the defaults used by the row query, and both
            // sequences are set to the integer value of `OrderSeq.Asc`.
            data["orderType1"] = "CreateTime";
            data["orderType2"] = "GoodsNo";
            data["OrderSeq1"] = (int)OrderSeq.Asc;
            data["OrderSeq2"] = (int)OrderSeq.Asc;
            return data;
        }
        #endregion
    }
}
