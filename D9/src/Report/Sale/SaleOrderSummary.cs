/*
 * Builds a paged sales order summary report by passing the request's filter values to two stored
 * procedures: one returns the rows for the current page and the other returns a single row of
 * totals. Both results then get the same derived figures, computed as Qty minus StopQty minus
 * ComQty and Total minus StopTotal minus ComTotal. A positive result goes to NotComQty or
 * NotComTotal, and a negative one, made positive, goes to OverQty or OverTotal. Default filters
 * come from InitQueryParam through GetSysPlan. The sort text comes from GetOrderStr, which falls
 * back to "Qty " when the requested field is blank or not a plain column name.
 */
using Galbenia.Task;
using D9.BLL;
using D9.Interface.Model;
using StructureMap;
using System;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;

namespace D9.Report.Sale
{
    [NeedLogin]
    public class SaleOrderSummary : ReportParent
    {
        public override void InitializeContext()
        {
            // Stores the operator limit looked up for this report under "ViewLimit" in the page
            // context.
            Context["ViewLimit"] = D9.BLL.Login.OperatorLimit.GetLimit(1320210);
        }

        /// <summary> 初始化查询参数</summary>
        private IHashObject InitQueryParam()
        {
            // Starts from the bound report filter and overrides it with fixed defaults: bill date
            // type, goods number matching on, the other match flags off, all gift states, summing
            // on at goods number level, sorted by GoodsNo ascending. DataSource falls back to 0
            // for GoodsNoMatch, SumParam and SumLevel, so these values only take effect when this
            // plan comes back in the request.
            IHashObject query = utils.ReportFilterDataBind();
            query["BillDateType"] = (int)BillDateType.BillDate; query["GoodsNoMatch"] = 1; query["GoodsNameMatch"] = 0; query["ModelMatch"] = 0;
            query["GoodsAbbNameMatch"] = 0; query["BrandMatch"] = 0; query["SpecMatch"] = 0; query["BarCodeMatch"] = 0;
            query["SummaryMatch"] = 0; query["DescriptionMatch"] = 0; query["RemarkMatch"] = 0; query["GiftStt"] = (int)OrderGift.Whole;
            query["SumParam"] = 1; query["SumLevel"] = (int)SumLevel.GoodsNo; query["Order"] = "GoodsNo"; query["OrderSeq"] = (int)OrderSeq.Asc;
            return query;
        }

        public override IHashObject GetSysPlan()
        {
            // Builds a new hash on every call, so callers may change the returned plan without
            // affecting later calls.
            return InitQueryParam();
        }

        public override IPagerDataSource DataSource(string conString)
        {
            // The first callback fetches the page rows and the second fetches the totals row. Both
            // add the same parameter list in the same order, so any parameter that is added or
            // renamed must change in both callbacks and match both procedures.
            return new GridSpPagerSource(pageParams, (re, task) => {

                var objReturn = ObjectFactory.GetInstance<IResultData>();
                task.AddParameter("@PageNo", re.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue("PageSize", 15));
                task.AddParameter("@BillDateType", re.GetValue("BillDateType", (int)BillDateType.BillDate));
                // With no dates in the request, the range runs from the first day of the current
                // month to today. For example, a request made on the 15th covers the 1st through
                // the 15th, and the end date is passed through Utils.GetEndDate.
                task.AddParameter("@BillStartDate", re.GetValue("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)));
                task.AddParameter("@BillEndDate", Utils.GetEndDate(re.GetValue("BillEndDate", DateTime.Now.Date)));
                task.AddParameter("@BTypeID", re.GetValue("BTypeID", string.Empty));
                task.AddParameter("@DeptID", re.GetValue("DeptID", string.Empty));
                task.AddParameter("@ElyID", re.GetValue("ElyID", string.Empty));
                task.AddParameter("@WhsID", re.GetValue("WhsID", string.Empty));
                task.AddParameter("@GoodsNoMatch", re.GetValue("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", re.GetValue("GoodsNo", string.Empty));
                task.AddParameter("@GoodsNameMatch", re.GetValue("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue("GoodsName", string.Empty));
                task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", re.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", re.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Summary", re.GetValue<string>("Summary", string.Empty));
                task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@Description", re.GetValue<string>("Description", string.Empty));
                task.AddParameter("@RemarkMatch", re.GetValue<int>("RemarkMatch", 0));
                task.AddParameter("@Remark", re.GetValue<string>("Remark", string.Empty));
                task.AddParameter("@GiftStt", re.GetValue<int>("GiftStt", (int)OrderGift.Whole));
                task.AddParameter("@SumParam", re.GetValue("SumParam", 0));
                task.AddParameter("@SumLevel", re.GetValue("SumLevel", 0));
                // The sort text is built from the request but screened by GetOrderStr before it
                // reaches the procedure.
                task.AddParameter("@OrderStr", GetOrderStr(re));
                task.AddParameter("@IsHistory", re.GetValue("IsHistory", 0));
                // The operator comes from the session, never from the request, so a client cannot
                // query on behalf of another user.
                task.AddParameter("@OperatorID", SessionManager.UserID);

                var dt = task.ExecuteProcedure("UP_PD_QuerySaleOrderSummary");
                // The derived columns are added to the page table before it is handed back as the
                // result data.
                objReturn.Data = OperateInfo(dt);
                return objReturn;
            }, (re, task) =>
            {
                var param = new HashObject();
                task.AddParameter("@PageNo", re.GetValue("PageNo", 1));
                task.AddParameter("@PageSize", re.GetValue("PageSize", 15));
                task.AddParameter("@BillDateType", re.GetValue("BillDateType", (int)BillDateType.BillDate));
                task.AddParameter("@BillStartDate", re.GetValue("BillStartDate", new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)));
                task.AddParameter("@BillEndDate", Utils.GetEndDate(re.GetValue("BillEndDate", DateTime.Now.Date)));
                task.AddParameter("@BTypeID", re.GetValue("BTypeID", string.Empty));
                task.AddParameter("@DeptID", re.GetValue("DeptID", string.Empty));
                task.AddParameter("@ElyID", re.GetValue("ElyID", string.Empty));
                task.AddParameter("@WhsID", re.GetValue("WhsID", string.Empty));
                task.AddParameter("@GoodsNoMatch", re.GetValue("GoodsNoMatch", 0));
                task.AddParameter("@GoodsNo", re.GetValue("GoodsNo", string.Empty));
                task.AddParameter("@GoodsNameMatch", re.GetValue("GoodsNameMatch", 0));
                task.AddParameter("@GoodsName", re.GetValue("GoodsName", string.Empty));
                task.AddParameter("@Model", re.GetValue("Model", string.Empty));
                task.AddParameter("@ModelMatch", re.GetValue("ModelMatch", 0));
                task.AddParameter("@GoodsAbbName", re.GetValue("GoodsAbbName", string.Empty));
                task.AddParameter("@GoodsAbbNameMatch", re.GetValue("GoodsAbbNameMatch", 0));
                task.AddParameter("@Brand", re.GetValue<string>("Brand", string.Empty));
                task.AddParameter("@BrandMatch", re.GetValue<int>("BrandMatch", 0));
                task.AddParameter("@Spec", re.GetValue<string>("Spec", string.Empty));
                task.AddParameter("@SpecMatch", re.GetValue<int>("SpecMatch", 0));
                task.AddParameter("@BarCode", re.GetValue<string>("BarCode", string.Empty));
                task.AddParameter("@BarCodeMatch", re.GetValue<int>("BarCodeMatch", 0));
                task.AddParameter("@SummaryMatch", re.GetValue<int>("SummaryMatch", 0));
                task.AddParameter("@Summary", re.GetValue<string>("Summary", string.Empty));
                task.AddParameter("@DescriptionMatch", re.GetValue<int>("DescriptionMatch", 0));
                task.AddParameter("@Description", re.GetValue<string>("Description", string.Empty));
                task.AddParameter("@RemarkMatch", re.GetValue<int>("RemarkMatch", 0));
                task.AddParameter("@Remark", re.GetValue<string>("Remark", string.Empty));
                task.AddParameter("@GiftStt", re.GetValue<int>("GiftStt", (int)OrderGift.Whole));
                task.AddParameter("@SumParam", re.GetValue("SumParam", 0));
                task.AddParameter("@SumLevel", re.GetValue("SumLevel", 0));
                task.AddParameter("@OrderStr", GetOrderStr(re));
                task.AddParameter("@IsHistory", re.GetValue("IsHistory", 0));
                task.AddParameter("@OperatorID", SessionManager.UserID);

                var resultTask = task.ExecuteProcedure("UP_PD_SaleOrderSummarySum");
                // Reads the first row directly, so the totals procedure must return at least one
                // row. An empty result throws at this index.
                param["Qty"] = resultTask.Rows[0]["Qty"];
                param["Total"] = resultTask.Rows[0]["Total"];
                param["ComQty"] = resultTask.Rows[0]["ComQty"];
                param["ComTotal"] = resultTask.Rows[0]["ComTotal"];
                param["StopQty"] = resultTask.Rows[0]["StopQty"];
                param["StopTotal"] = resultTask.Rows[0]["StopTotal"];
                // Convert.ToDecimal throws on DBNull, so all six total columns must be non-null.
                // For example, Qty 100, StopQty 10 and ComQty 60 give 30 and set NotComQty to 30.
                // With ComQty 95 the result is -5, which sets OverQty to 5.
                decimal setVal = Convert.ToDecimal(resultTask.Rows[0]["Qty"]) - Convert.ToDecimal(resultTask.Rows[0]["StopQty"]) - Convert.ToDecimal(resultTask.Rows[0]["ComQty"]);
                decimal decVal = Convert.ToDecimal(resultTask.Rows[0]["Total"]) - Convert.ToDecimal(resultTask.Rows[0]["StopTotal"]) - Convert.ToDecimal(resultTask.Rows[0]["ComTotal"]);
                // A result of exactly zero sets neither key, so a consumer sees a missing key
                // rather than a zero.
                if (setVal > 0)
                {
                    param["NotComQty"] = setVal;
                }
                if (decVal > 0)
                {
                    param["NotComTotal"] = decVal;
                }
                if (setVal < 0)
                {
                    param["OverQty"] = -setVal;
                }
                if (decVal < 0)
                {
                    param["OverTotal"] = -decVal;
                }
                return param;
            });
        } //DataSource


        protected override int GetMenuId()
        {
            return 1006;
        }

        /// <summary>
        /// 初始化查询相关信息
        /// </summary>
        public override void InitializeQuery(Task task)
        {
        } //InitializeQuery

        /// <summary>
        /// 生成排序语句
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private static string GetOrderStr(IHashObject param)
        {
            string field = param.GetValue("Order", string.Empty);
            // "Desc" is added only when OrderSeq equals Desc and a field was given. Otherwise the
            // suffix is empty, which leaves a trailing space such as "GoodsNo ".
            string order = param.GetValue("OrderSeq", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(field) ? "Desc" : string.Empty;
            // Any blank field, or one with a character outside the allowed set, falls back to "Qty
            // ". For example, Order "Total" with OrderSeq Desc gives "Total Desc", while "Total;x"
            // gives "Qty ".
            if (string.IsNullOrWhiteSpace(field) || !IsColumnName(field)) return "Qty ";
            return string.Format("{0} {1}", field, order);
        }

        private static bool IsColumnName(string name)
        {
            // Accepts only letters, digits, underscores and dots, which allows qualified names
            // like "a.Qty". char.IsLetterOrDigit also accepts non-Latin letters. An empty string
            // returns true, but GetOrderStr rejects blanks before calling this.
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_' && c != '.') return false;
            }
            return true;
        }

        /// <summary>
        /// 项目特殊逻辑处理
        /// </summary>
        /// <param name="dt">返回的数据</param>
        private static DataTable OperateInfo(DataTable dt)
        {
            // An empty table is returned unchanged, without the four derived columns, so consumers
            // must not assume those columns exist when there are no rows.
            if (dt.Rows.Count > 0)
            {
                // The columns must exist before the loop assigns to them by name. Adding them a
                // second time to the same table would throw a duplicate-name error, so this runs
                // once per table.
                AddColumn(ref dt);

                foreach (DataRow dr in dt.Rows)
                {
                    // Each of these six columns must be non-null in every row, or the conversion
                    // throws.
                    var qty = Convert.ToDecimal(dr["Qty"]);
                    var toatl = Convert.ToDecimal(dr["Total"]);
                    var comQty = Convert.ToDecimal(dr["ComQty"]);
                    var comTotal = Convert.ToDecimal(dr["ComTotal"]);
                    var stopQty = Convert.ToDecimal(dr["StopQty"]);
                    var stopTotal = Convert.ToDecimal(dr["StopTotal"]);

                    // Each row is handled independently with the same rule as the totals callback.
                    // For example, Total 500, StopTotal 0 and ComTotal 520 give -20, so OverTotal
                    // becomes 20.
                    decimal setVal = qty - stopQty - comQty;
                    decimal decVal = toatl - stopTotal - comTotal;
                    // For each pair, at most one of the two derived cells is set. Cells that are
                    // not assigned stay DBNull, and both stay DBNull when the result is zero.
                    if (setVal > 0)
                    {
                        dr["NotComQty"] = setVal;
                    }
                    if (decVal > 0)
                    {
                        dr["NotComTotal"] = decVal;
                    }
                    if (setVal < 0)
                    {
                        dr["OverQty"] = -setVal;
                    }
                    if (decVal < 0)
                    {
                        dr["OverTotal"] = -decVal;
                    }
                }
            }
            return dt;
        }

        private static void AddColumn(ref DataTable dt)
        {
            // All four derived columns are typed decimal to match the values computed from
            // Convert.ToDecimal.
            Type decType = typeof(decimal);
            dt.Columns.Add(new DataColumn("NotComQty", decType));
            dt.Columns.Add(new DataColumn("NotComTotal", decType));
            dt.Columns.Add(new DataColumn("OverQty", decType));
            dt.Columns.Add(new DataColumn("OverTotal", decType));
        }
    }
}
