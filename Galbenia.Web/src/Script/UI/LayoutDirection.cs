/*
 * Two layout directions; Horz is the zero value.
 */
namespace Galbenia.Web.Script.UI {
    public enum LayoutDirection {
        Horz, Vert
    }
}
