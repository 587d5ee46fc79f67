namespace Galbenia.Web.Validation {
    /// <summary>
    /// CSS 长度单位
    /// </summary>
    public enum CssLengthUnit {
        /// <summary>像素（px）</summary>
        Pixel,
        /// <summary>百分比（%）</summary>
        Percent
    }
}
