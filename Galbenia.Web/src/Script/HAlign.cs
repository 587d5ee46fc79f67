namespace Galbenia.Web.Script {
    /// <summary>
    /// 水平对齐方式。Default 由控件自己决定（多数为左对齐）。
    /// </summary>
    public enum HAlign {
        Default,
        Left,
        Center,
        Right
    }
}
