namespace D9.Model.CustomException
{
    /// <summary>
    /// 异常日志级别
    /// </summary>
    public enum ExceptionType
    {
        /// <summary>
        /// 普通信息
        /// </summary>
        Info=1,
        /// <summary>
        /// debug信息
        /// </summary>
        Debug=2,
        /// <summary>
        /// 警告信息
        /// </summary>
        Warn=3,
        /// <summary>
        /// 错误信息
        /// </summary>
        Error=4,
        /// <summary>
        /// 致命错误
        /// </summary>
        Fatal=5
    }
}
