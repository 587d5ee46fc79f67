/*
 * Four scroll bar settings, with None as the zero value.
 */
namespace Galbenia.Web.Script.Content {
    public enum ScrollBars {
        None,
        Horizontal,
        Vertical,
        Both
	}
}
