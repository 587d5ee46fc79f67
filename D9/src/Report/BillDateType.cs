namespace D9.Report
{
    /// <summary>
    /// 报表按哪个日期查询（@BillDateType 参数）：单据日期为默认的 1，如销售、销售订单汇总
    /// </summary>
    public enum BillDateType
    {
        BillDate = 1
    }
}
