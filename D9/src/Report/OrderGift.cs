namespace D9.Report
{
    /// <summary>
    /// 订单明细的赠品过滤（@GiftStt 参数）：全部为 9，如销售订单汇总
    /// </summary>
    public enum OrderGift
    {
        Whole = 9
    }
}
