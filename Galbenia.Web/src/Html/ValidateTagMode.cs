namespace Galbenia.Web.Html {
    /// <summary>
    /// Html 内容的验证模式
    /// </summary>
    public enum ValidateTagMode {
        /// <summary>原样返回</summary>
        Default,
        /// <summary>转义标记</summary>
        Escape,
        /// <summary>过滤掉标记</summary>
        Filter,
        /// <summary>含黑名单中的标记时报错</summary>
        Error
    }
}
