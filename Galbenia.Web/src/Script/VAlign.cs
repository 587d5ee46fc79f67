/*
 * Vertical alignments; Default shares Top's value 0, so an unset VAlign equals both.
 */
namespace Galbenia.Web.Script {
    public enum VAlign {
        Top,
        Middle,
        Bottom,
        /// <summary>同 Top</summary>
        Default = Top
    }
}
