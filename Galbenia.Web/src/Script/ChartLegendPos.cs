/*
 * Enumerates where a chart legend is drawn; None sits apart at -1 so that every real position
 * keeps its own value from 0 up to 12.
 */
namespace Galbenia.Web.Script {
    /// <summary>
    /// 图例位置；除 None 外与 ZedGraph.LegendPos 的值一一对应。
    /// </summary>
    public enum ChartLegendPos {
        /// <summary>不显示图例</summary>
        None = -1,
        Top = 0,
        Left = 1,
        Right = 2,
        Bottom = 3,
        InsideTopLeft = 4,
        InsideTopRight = 5,
        InsideBotLeft = 6,
        InsideBotRight = 7,
        Float = 8,
        TopCenter = 9,
        BottomCenter = 10,
        TopFlushLeft = 11,
        BottomFlushLeft = 12
    }
}
