namespace D9.Report
{
    /// <summary>
    /// 库存汇总的分组对象（@SumParam 参数）：单一分组为默认的 1
    /// </summary>
    public enum SumParam
    {
        Single = 1
    }
}
