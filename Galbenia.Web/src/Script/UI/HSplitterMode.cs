/*
 * Horizontal splitter modes; HideDown is the zero value.
 */
namespace Galbenia.Web.Script.UI {
    public enum HSplitterMode {
        HideDown,
        HideUp,
	}
}
