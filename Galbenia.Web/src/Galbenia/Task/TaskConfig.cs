namespace Galbenia.Task
{
    /// <summary>
    /// <see cref="Task"/> 的全局设置。
    /// </summary>
    public static class TaskConfig
    {
        private static volatile string connectString;

        /// <summary>
        /// 不带参数创建的 <see cref="Task"/> 使用的连接字符串。它是静态的，对整个应用程序生效。
        /// </summary>
        public static string ConnectString
        {
            get { return connectString; }
            set { connectString = value; }
        }
    }
}
