/*
 * Serves a paged virtual-stock report with rows from UP_PD_StockVirtual and totals from
 * UP_PD_StockVirtualSum. InitializeContext copies four configuration values into Context for the
 * page. The row delegate turns up to two sort columns into a bracketed order string. It sends that
 * string with the goods filters, ShowStop, ShowPpt and two grouping levels. The totals delegate
 * sends only the filters, ShowStop and the operator, then copies eight fixed columns from the
 * first result row. GetSysPlan supplies the default grouping, sort column and match modes.
 */
using Galbenia.Web.Script;
using D9.BLL;
using D9.BLL.SysSet;
using D9.Interface.Model;
using StructureMap;
using System.Data;

namespace D9.Report.Stock
{
    [NeedLogin]
    public class VirtualStock : ReportParent
    {
        /// <summary>
        /// Every value is read from ConfigData each time the context is built; the two caption
        /// reads pass a second argument as default text.
        /// </summary>
        public override void InitializeContext()
        {
            //是否显示分区
            Context["HasWhsPt"] = ConfigData.GeteValue(D9.Model.ConfigKey.HasWhsPt);
            //键盘序列值
            Context["PropertyM"] = ConfigData.GeteValue(D9.Model.ConfigKey.PropertyM);
            //辅助属性1名称
            Context["Ppt1Caption"] = ConfigData.GeteValue(D9.Model.ConfigKey.Ppt1Caption, "属性一");
            //辅助属性2名称
            Context["Ppt2Caption"] = ConfigData.GeteValue(D9.Model.ConfigKey.Ppt2Caption, "属性二");
        }
        public override IPagerDataSource DataSource(string conString)
        {


            // Only two delegates follow pageParams here: the row query and then the totals query.
            return new GridSpPagerSource(
                  pageParams,
                (queryParam, task) =>
                {
                    // IResultData is resolved from the StructureMap container on every call.
                    IResultData resultData = ObjectFactory.GetInstance<IResultData>();

                    //排序话
                    string order1 = queryParam.GetValue("Order1", string.Empty);
                    // Desc is set only when OrderSeq1 equals OrderSeq.Desc and Order1 is not
                    // blank. A descending flag on an empty column adds nothing, and any other
                    // OrderSeq value leaves the direction empty; r2 follows the same rule for
                    // Order2.
                    string r1 = queryParam.GetValue("OrderSeq1", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order1) ? "Desc" : string.Empty;
                    string order2 = queryParam.GetValue("Order2", string.Empty);
                    string r2 = queryParam.GetValue("OrderSeq2", 0) == (int)OrderSeq.Desc && !string.IsNullOrWhiteSpace(order2) ? "Desc" : string.Empty;
                    // Both names pass through QuoteOrderColumn, and the comma appears only when
                    // both are present. Example: Order1 "Qty" descending and Order2 "GoodsNo"
                    // ascending give "[Qty] Desc,[GoodsNo] ". Only Order2 "GoodsNo" gives "
                    // [GoodsNo] ", and no columns give two spaces.
                    string orderSequence = string.Format("{0} {1}{2}{3} {4}", QuoteOrderColumn(order1), r1, (!string.IsNullOrWhiteSpace(order1) && !string.IsNullOrWhiteSpace(order2)) ? "," : string.Empty, QuoteOrderColumn(order2), r2);

                    // Absent paging values fall back to page 1 with 15 rows; the match-mode
                    // fallbacks (GoodsNoMatch 1, the others 0) equal the values GetSysPlan writes.
                    task.AddParameter("@PageNo", queryParam.GetValue("PageNo", 1));//页码
                    task.AddParameter("@PageSize", queryParam.GetValue("PageSize", 15));//页大小
                    task.AddParameter("@WhsID", queryParam.GetValue("WhsID", string.Empty));//仓库
                    task.AddParameter("@GoodsNo", queryParam.GetValue("GoodsNo", string.Empty));//商品编号
                    task.AddParameter("@GoodsNoMatch", queryParam.GetValue("GoodsNoMatch", 1));//商品编号匹配方式
                    task.AddParameter("@GoodsName", queryParam.GetValue("GoodsName", string.Empty));//商品全称
                    task.AddParameter("@GoodsNameMatch", queryParam.GetValue("GoodsNameMatch", 0));//商品全称匹配方式
                    task.AddParameter("@Spec", queryParam.GetValue("Spec", string.Empty));//商品规格
                    task.AddParameter("@SpecMatch", queryParam.GetValue("SpecMatch", 0));//商品规格匹配方式
                    task.AddParameter("@Model", queryParam.GetValue("Model", string.Empty));//商品型号
                    task.AddParameter("@ModelMatch", queryParam.GetValue("ModelMatch", 0));//商品型号匹配方式
                    task.AddParameter("@AbbName", queryParam.GetValue("AbbName", string.Empty));//商品简称
                    task.AddParameter("@AbbNameMatch", queryParam.GetValue("AbbNameMatch", 0));//商品简称匹配方式
                    task.AddParameter("@Brand", queryParam.GetValue("Brand", string.Empty));//商品品牌
                    task.AddParameter("@BrandMatch", queryParam.GetValue("BrandMatch", 0));//商品品牌匹配方式
                    task.AddParameter("@BarCode", queryParam.GetValue("BarCode", string.Empty));//商品条码
                    task.AddParameter("@BarCodeMatch", queryParam.GetValue("BarCodeMatch", 0));//商品条码匹配方式
                    task.AddParameter("@ShowStop", queryParam.GetValue("ShowStop", false));//是否显示停用
                    // ShowPpt is sent only by the row query; the totals query leaves it out along
                    // with the grouping and order parameters.
                    task.AddParameter("@ShowPpt", queryParam.GetValue("ShowPpt", false));//是否显示辅助属性信息
                    // The grouping parameters default as the stock summary's (the same four
                    // parameters): no first level (0, 0), the second level grouped Single at the
                    // GoodsNo level, the grouping GetSysPlan sets.
                    task.AddParameter("@SumParam1", queryParam.GetValue("SumParam1", 0));//第一级分组对象
                    task.AddParameter("@SumLevel1", queryParam.GetValue("SumLevel1", 0));//第一级分组统计级别
                    task.AddParameter("@SumParam2", queryParam.GetValue("SumParam2", (int)SumParam.Single));//第二级分组
                    task.AddParameter("@SumLevel2", queryParam.GetValue("SumLevel2", (int)SumLevel.GoodsNo));//第二级分组统计级别
                    task.AddParameter("@OperatorID", SessionManager.UserID);//操作人
                    task.AddParameter("@OrderStr", orderSequence);//排序

                    // The procedure's table is returned as is, with no columns added here.
                    DataTable dt = task.ExecuteProcedure("UP_PD_StockVirtual");
                    resultData.Data = dt;
                    return resultData;
                },
                (queryParam, task) =>
                {
                    // Totals query: it sends the same goods filters, ShowStop and operator as the
                    // row query, but no paging, sorting, grouping or ShowPpt.
                    IHashObject re = new HashObject();
                    task.AddParameter("@WhsID", queryParam.GetValue("WhsID", string.Empty));//仓库
                    task.AddParameter("@GoodsNo", queryParam.GetValue("GoodsNo", string.Empty));//商品编号
                    task.AddParameter("@GoodsNoMatch", queryParam.GetValue("GoodsNoMatch", 1));//商品编号匹配方式
                    task.AddParameter("@GoodsName", queryParam.GetValue("GoodsName", string.Empty));//商品全称
                    task.AddParameter("@GoodsNameMatch", queryParam.GetValue("GoodsNameMatch", 0));//商品全称匹配方式
                    task.AddParameter("@Spec", queryParam.GetValue("Spec", string.Empty));//商品规格
                    task.AddParameter("@SpecMatch", queryParam.GetValue("SpecMatch", 0));//商品规格匹配方式
                    task.AddParameter("@Model", queryParam.GetValue("Model", string.Empty));//商品型号
                    task.AddParameter("@ModelMatch", queryParam.GetValue("ModelMatch", 0));//商品型号匹配方式
                    task.AddParameter("@AbbName", queryParam.GetValue("AbbName", string.Empty));//商品简称
                    task.AddParameter("@AbbNameMatch", queryParam.GetValue("AbbNameMatch", 0));//商品简称匹配方式
                    task.AddParameter("@Brand", queryParam.GetValue("Brand", string.Empty));//商品品牌
                    task.AddParameter("@BrandMatch", queryParam.GetValue("BrandMatch", 0));//商品品牌匹配方式
                    task.AddParameter("@BarCode", queryParam.GetValue("BarCode", string.Empty));//商品条码
                    task.AddParameter("@BarCodeMatch", queryParam.GetValue("BarCodeMatch", 0));//商品条码匹配方式
                    task.AddParameter("@ShowStop", queryParam.GetValue("ShowStop", false));//是否显示停用
                    task.AddParameter("@OperatorID", SessionManager.UserID);
                    DataTable dt = task.ExecuteProcedure("UP_PD_StockVirtualSum");
                    // The eight named columns are read from the first row. A missing column makes
                    // the DataRow indexer throw ArgumentException, while a null or empty table
                    // leaves the hash empty.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        re["Qty"] = dt.Rows[0]["Qty"];
                        re["Total"] = dt.Rows[0]["Total"];
                        re["BuyOrderQty"] = dt.Rows[0]["BuyOrderQty"];
                        re["SaleOrderQty"] = dt.Rows[0]["SaleOrderQty"];
                        re["DraftQty"] = dt.Rows[0]["DraftQty"];
                        re["BuyNotValidQty"] = dt.Rows[0]["BuyNotValidQty"];
                        re["SaleNotValidQty"] = dt.Rows[0]["SaleNotValidQty"];
                        re["VQty"] = dt.Rows[0]["VQty"];
                    }
                    return re;
                });
        }

        protected override int GetMenuId()
        {
            return 2031;
        }

        /// <summary>
        /// Trims a non-blank name, doubles each ']' so that character stays part of the name, and
        /// wraps it in square brackets; null, empty or whitespace input comes back unchanged.
        /// Example: " Goods]No " becomes "[Goods]]No]".
        /// </summary>
        private static string QuoteOrderColumn(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return name;
            }
            return "[" + name.Trim().Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Adds nothing; all parameters are added in the DataSource delegates.
        /// </summary>
        public override void InitializeQuery(Galbenia.Task.Task task)
        {
            
        }
        /// <summary>
        /// Only defers to ReportParent's BindLimit.
        /// </summary>
        protected override void BindLimit()
        {
            base.BindLimit();
        }
        /// <summary>
        /// Default plan: group by goods at the second level (Single at the GoodsNo level, as the
        /// stock summary's plan) and sort by GoodsNo ascending, because OrderSeq2 is 1 rather than
        /// the descending value 2.
        /// </summary>
        public override IHashObject GetSysPlan()
        {
            var r = new HashObject();
            r["GoodsNoMatch"] = 1;
            r["SumParam2"] = (int)SumParam.Single;
            r["SumLevel2"] = (int)SumLevel.GoodsNo;
            r["Order2"] = "GoodsNo";
            r["OrderSeq2"] = (int)OrderSeq.Asc;

            r["GoodsNameMatch"] = 0;
            r["ModelMatch"] = 0;
            r["AbbNameMatch"] = 0;
            r["BrandMatch"] = 0;
            r["SpecMatch"] = 0;
            r["BarCodeMatch"] = 0;
            return r;
        }
    }
}
