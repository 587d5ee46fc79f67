namespace D9.Report
{
    /// <summary>
    /// 查询条件的匹配方式（报表过程的 @...Match 参数，即报表匹配下拉 TextMath 的值：0 包含，1 等于）：
    /// 单据编号、商品编号默认 1，其余文字条件默认 0
    /// </summary>
    public enum LikeType
    {
        /// <summary>
        /// 包含
        /// </summary>
        Vague = 0,
        /// <summary>
        /// 等于
        /// </summary>
        Forword = 1
    }
}
