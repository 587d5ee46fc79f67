/*
 * Enumeration of three link matching kinds; Equals is the zero value.
 */
namespace Galbenia.Web.Script.Content {
    public enum MenuLinkActiveType {
        Equals,
        StartsWith,
        SameDir
	}
}
