/*
 * Vertical splitter modes; HideLeft is the zero value.
 */
namespace Galbenia.Web.Script.UI {
    public enum VSplitterMode {
        HideLeft,
        HideRight,
	}
}
