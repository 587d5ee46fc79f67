namespace D9.Model
{
    /// <summary>
    /// 日志级别
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// 无日志
        /// </summary>
        None = 0,
        /// <summary>
        /// 低
        /// </summary>
        Low = 1,
        /// <summary>
        /// 中
        /// </summary>
        Middle = 2,
        /// <summary>
        /// 高
        /// </summary>
        High = 3
    }
}
