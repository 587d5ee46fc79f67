namespace Galbenia.Web.Script {
    /// <summary>
    /// 数据列过滤方式
    /// </summary>
    public enum DataFilterType {
        /// <summary>包含（LIKE）</summary>
        Like,
        /// <summary>等于</summary>
        Equals,
        /// <summary>范围（两个边界值）</summary>
        Range,
        /// <summary>原样使用的表达式</summary>
        Expression
    }
}
