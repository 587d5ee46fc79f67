namespace D9.Report
{
    /// <summary>
    /// 报表页面上下文和作业参数中的键名
    /// </summary>
    public static class ReportKey
    {
        /// <summary>
        /// 页面标题
        /// </summary>
        public const string Title = "Title";

        /// <summary>
        /// 操作员权限（与 ReportParent 放权限的键相同）
        /// </summary>
        public const string Limits = "Limits";
    }
}
