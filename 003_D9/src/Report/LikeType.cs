namespace D9.Report
{
    /// <summary>
    /// 查询条件的匹配方式（报表过程的 @...Match 参数）：商品编号默认前匹配，其余文字条件默认模糊匹配
    /// </summary>
    public enum LikeType
    {
        /// <summary>
        /// 模糊匹配（包含）
        /// </summary>
        Vague = 0,
        /// <summary>
        /// 前匹配（以条件开头）
        /// </summary>
        Forword = 1
    }
}
