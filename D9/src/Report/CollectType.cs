namespace D9.Report
{
    /// <summary>
    /// 收款（回款）统计的汇总方式（@CollectType 参数），按客户汇总为默认的 1
    /// </summary>
    public enum CollectType
    {
        按客户汇总 = 1
    }
}
