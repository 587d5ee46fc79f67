namespace D9.Report
{
    /// <summary>
    /// 库存汇总的统计级别（@SumLevel 参数）：按商品编号为默认的 6，此时做单位换算和自定义值
    /// </summary>
    public enum SumLevel
    {
        GoodsNo = 6
    }
}
