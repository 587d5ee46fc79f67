namespace D9.Report
{
    /// <summary>
    /// 报表页面放进上下文和权限集合（Limits）的操作权限键名
    /// </summary>
    public static class LimitKey
    {
        /// <summary>
        /// 查看
        /// </summary>
        public const string View = "View";

        /// <summary>
        /// 修改
        /// </summary>
        public const string Edit = "Edit";

        /// <summary>
        /// 删除
        /// </summary>
        public const string Delete = "Delete";
    }
}
