namespace D9.Model.Bill
{
    /// <summary>
    /// 发票的开票方式（单据的 InvoiceMode）：1 按商品开票，2 按单据开票，3 手工开票（见 BuyInvoiceBLL 的备注文字）。
    /// 销售发票页面新单取 3，开票方式为 2 时显示引入单据的面板。
    /// </summary>
    public enum InvoiceMode
    {
        /// <summary>
        /// 按单据开票：引入单据明细
        /// </summary>
        Detail = 2,
        /// <summary>
        /// 手工开票：新单的开票方式
        /// </summary>
        Workflow = 3
    }

    /// <summary>
    /// 发票类型（单据的 InvoiceType），销售发票页面新单取 1
    /// </summary>
    public enum InvoiceType
    {
        /// <summary>
        /// 待开发票
        /// </summary>
        ToDevelop = 1
    }
}
