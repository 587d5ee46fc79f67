/*
 * Pager placements; None is the zero value.
 */
namespace Galbenia.Web.Script.UI {
    public enum PagerPosition {
        None, Bottom, Top, TopAndBottom,
        LeftAndRight,
	}
}
