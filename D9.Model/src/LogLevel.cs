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
        High = 3,
        // The names the online-shop API log setting (appSettings "LogLevel") is read under.
        /// <summary>
        /// 只记录异常（同 None：不记录调用内容）
        /// </summary>
        记录异常 = None,
        /// <summary>
        /// 低（同 Low）
        /// </summary>
        记录低 = Low,
        /// <summary>
        /// 中（同 Middle）
        /// </summary>
        记录中 = Middle,
        /// <summary>
        /// 高（同 High）
        /// </summary>
        记录高 = High
    }
}
