using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace D9.SysSet
{
    /// <summary>
    /// Each code is a three-digit string whose first two digits group a business area, such as 12x
    /// for purchasing and 13x for sales. In most groups the last digit separates bills (1), reports
    /// (2) and other functions (3). For example, 161, 162 and 163 are the finance bills, reports
    /// and other functions. Groups 111–113 and 15x–18x do not follow that split.
    /// </summary>
    [WebType]
    public class OperatorLimitGrid
    {
        /// <summary>
        /// 企业管理设置
        /// </summary>
        public static string SysManageGrid = "101";
        
        /// <summary>
        /// 商品档案资料
        /// </summary>
        public static string BaseGrid = "111";

        /// <summary>
        /// 商品分类档案
        /// </summary>
        public static string ClassGrid = "112";


        /// <summary>
        /// 基础资料其他功能
        /// </summary>
        public static string BaseOtherGrid = "113";

        /// <summary>
        /// 进货业务单据
        /// </summary>
        public static string BuyBillGrid = "121";

        /// <summary>
        /// 进货业务报表
        /// </summary>
        public static string BuyReportGrid = "122";

        /// <summary>
        /// 进货业务其他功能
        /// </summary>
        public static string BuyOtherGrid = "123";

        /// <summary>
        /// 销售业务单据
        /// </summary>
        public static string SaleBillGrid = "131";

        /// <summary>
        /// 销售业务报表
        /// </summary>
        public static string SaleReportGrid = "132";

        /// <summary>
        /// 销售业务其他功能
        /// </summary>
        public static string SaleOtherGrid = "133";

        /// <summary>
        /// 库存业务单据
        /// </summary>
        public static string StockBillGrid = "141";

        /// <summary>
        /// 库存业务报表
        /// </summary>
        public static string StockReportGrid = "142";

        /// <summary>
        /// 库存业务其他功能
        /// </summary>
        public static string StockOtherGrid = "143";

        /// <summary>
        /// 仓库盘点其他功能
        /// </summary>
        public static string OSMgtGrid = "151";

        /// <summary>
        /// 财务业务单据
        /// </summary>
        public static string FinanceBillGrid = "161";

        /// <summary>
        /// 财务业务报表
        /// </summary>
        public static string FinanceReportGrid = "162";

        /// <summary>
        /// 财务业务其他功能
        /// </summary>
        public static string FinanceOtherGrid = "163";

        /// <summary>
        /// 统计分析其他功能
        /// </summary>
        public static string OtherGrid = "171";

        /// <summary>
        /// 其他功能
        /// </summary>
        public static string BillOtherGrid = "181";

        /// <summary>
        /// 会员业务单据
        /// </summary>
        public static string VipBillGrid = "201";

        /// <summary>
        /// 会员业务报表
        /// </summary>
        public static string VipReportGrid = "202";

        /// <summary>
        /// 会员业务其他功能
        /// </summary>
        public static string VipOtherGrid = "203";
    }
}
