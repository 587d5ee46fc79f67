namespace Galbenia.Web.Script {
    /// <summary>
    /// CSS float 的取值
    /// </summary>
    public enum FloatPosition {
        None,
        Left,
        Right
    }
}
