namespace D9.Report
{
    /// <summary>
    /// 订单的终止状态：明细行的 StopTag 为 1 是已终止（订单列表的终止写 1）；
    /// 查询过滤（@StopTag 参数）的全部为 9，如销售订单列表
    /// </summary>
    public enum StopTag
    {
        Stop = 1,
        Whole = 9
    }
}
