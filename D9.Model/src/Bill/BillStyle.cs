namespace D9.Model.Bill
{
    /// <summary>
    /// 分析方案单据类型
    /// </summary>
    public enum BillStyle
    {
        /// <summary>
        /// 默认效果
        /// </summary>
        None = 0,
        /// <summary>
        /// 商品单据
        /// </summary>
        GoodsBill = 1,
        /// <summary>
        /// 资金单据
        /// </summary>
        MoneyBill = 2,
        /// <summary>
        /// 非完档单据
        /// </summary>
        NoPostBill = 3
    }
}
