/*
 * Two bar styles, with Normal as the zero value.
 */
namespace Galbenia.Web.Script.UI {
    public enum BarStyle {
        Normal,
        Glass,
	}
}
