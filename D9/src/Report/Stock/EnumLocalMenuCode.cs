namespace D9.Report.Stock
{
    /// <summary>
    /// 库存报表的菜单编号（GetMenuId）。代码没有给出这两张报表的编号：取库存报表组（2007–2031）
    /// 中没有用到的号（商品账本 2011，序列号追溯紧随序列号库存查询的 2025 取 2026）
    /// </summary>
    public enum EnumLocalMenuCode
    {
        /// <summary>
        /// 商品账本
        /// </summary>
        RGoodSD = 2011,
        /// <summary>
        /// 序列号追溯单查询
        /// </summary>
        SeriesNumStalkQuery = 2026
    }
}
