namespace Galbenia.Web.Script.Content {
    /// <summary>
    /// The first word names the side of the anchor and the second the corner along it.
    /// </summary>
    public enum PopupLocation {
        // 左上角
        LeftTop,
        // 右上角
        RightTop,
        // 左下角
        LeftBottom,
        // 右下角
        RightBottom,
        // 上左角
        TopLeft,
        // 上右角
        TopRight,
        // 下左角
        BottomLeft,
        // 下右角
        BottomRight
	}
}
