/*
 * Button kinds, with None as the zero value.
 */
namespace Galbenia.Web.Script.UI {
	public enum ButtonKind {
        None,
        Ok,
        Cancel
	}
}
