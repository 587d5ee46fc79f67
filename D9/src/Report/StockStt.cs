namespace D9.Report
{
    /// <summary>
    /// 库存状态过滤（@StockStt 参数）：全部为默认的 1
    /// </summary>
    public enum StockStt
    {
        All = 1
    }
}
