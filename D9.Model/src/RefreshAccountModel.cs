namespace D9.Model
{
    /// <summary>
    /// Counts shown after a refresh of the account's data.
    /// </summary>
    public class RefreshAccountModel
    {
        /// <summary>
        /// 商品信息数量
        /// </summary>
        public int GoodsCount { get; set; }
        /// <summary>
        /// 往来单位信息数量
        /// </summary>
        public int BtypeCount { get; set; }
        /// <summary>
        /// 单据数量，目前是采购，销售，零售单据信息数量，以后变多，需要添加类型，通过类型信息判断是哪一类型统计的单据数量，返回的是未审核的数量
        /// </summary>
        public int BillCount { get; set; }
        /// <summary>
        /// 订单数量,采购订单加销售订单
        /// </summary>
        public int OrderCount { get; set; }
        /// <summary>
        /// 出口销售订单数量
        /// </summary>
        public int CSaleOrderCount { get; set; }
        /// <summary>
        /// 出口采购订单数量
        /// </summary>
        public int COrderCount { get; set; }
        /// <summary>
        /// 国内销售订单数量
        /// </summary>
        public int LSaleOrderCount { get; set; }
        /// <summary>
        /// 国内采购订单数量
        /// </summary>
        public int LOrderCount { get; set; }
    }
}
