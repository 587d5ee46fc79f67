/*
 * Image alignment values, with None as the zero value.
 */
namespace Galbenia.Web.Script {
    public enum ImageAlign {
        None,
        Left,
        Right,
        Top,
        Middle,
        Bottom,
        AbsMiddle,
        AbsBottom
    }
}
