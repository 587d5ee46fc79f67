namespace Galbenia.Web.Common {
    /// <summary>
    /// Url 使用的协议类型
    /// </summary>
    public enum UrlScheme {
        /// <summary>站点中的文件</summary>
        File,
        /// <summary>程序集中的嵌入资源</summary>
        Resource
    }
}
