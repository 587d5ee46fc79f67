namespace D9.Common
{
    // The selectors compare these with the int values of the page params, so each value is the
    // number of the same kind in D9.Model (BillType, CostMethod).
    /// <summary>
    /// 选择页面判断用到的单据类型和商品成本核算方法
    /// </summary>
    public static class D9Enum
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public enum BillType
        {
            /// <summary>
            /// 销售出库单
            /// </summary>
            SaleOut = (int)D9.Model.Bill.BillType.SaleBill
        }

        /// <summary>
        /// 商品的成本核算方法
        /// </summary>
        public enum CostMethod
        {
            /// <summary>
            /// 移动加权平均
            /// </summary>
            AveragePrice = (int)D9.Model.SysSet.CostMethod.Average,
            /// <summary>
            /// 手工指定（按批次成本价出库）
            /// </summary>
            PriceFIFO = (int)D9.Model.SysSet.CostMethod.Appoint
        }
    }
}
