namespace D9.Model.Bill
{
    /// <summary>
    /// State for paging between bills of one type for one user.
    /// </summary>
    public class PageBillNoModel
    {
        /// <summary>
        /// 当前单据类型
        /// </summary>
        public int BillType { set; get; }
        /// <summary>
        /// (单据,售价,库存)
        /// </summary>
        public int PageType { set; get; }
        /// <summary>
        /// 当前单据单号
        /// </summary>
        public long NowBillNo { set; get; }
        /// <summary>
        /// 操作员Id
        /// </summary>
        public int UserId { set; get; }
        /// <summary>
        /// AdminID
        /// </summary>
        public int AdminId { set; get; }
        /// <summary>
        /// 判断是否存在草稿数据
        /// </summary>
        public bool HasDraft { set; get; }
        /// <summary>
        /// 判断是否存在审核数据
        /// </summary>
        public bool HasHistory { set; get; }
        /// <summary>
        /// 判断是否存在销售订单
        /// </summary>
        public bool HasSaleOrd { set; get; }
        /// <summary>
        /// 判断是否存在采购订单
        /// </summary>
        public bool HasBuyOrd { set; get; }
    }
}
