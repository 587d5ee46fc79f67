namespace Galbenia.Web.Script {
    /// <summary>
    /// 弹出窗口的位置
    /// </summary>
    public enum Position {
        /// <summary>由客户端决定</summary>
        Default
    }
}
