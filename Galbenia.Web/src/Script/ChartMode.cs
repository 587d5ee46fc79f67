namespace Galbenia.Web.Script {
    /// <summary>
    /// 图表类型
    /// </summary>
    public enum ChartMode {
        /// <summary>柱状图</summary>
        Bar,
        /// <summary>饼图</summary>
        Pie,
        /// <summary>曲线图</summary>
        Curve
    }
}
