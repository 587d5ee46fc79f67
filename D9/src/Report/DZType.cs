namespace D9.Report
{
    /// <summary>
    /// 往来对账的方式：按单据对账（系统方案的默认值 1），或按单据明细（商品）对账
    /// </summary>
    public enum DZType
    {
        单据对账 = 1,
        单据明细对账 = 2
    }
}
