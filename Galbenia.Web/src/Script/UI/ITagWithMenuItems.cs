/*
 * Tag contract exposing a getter-only MenuItemCollection.
 */
namespace Galbenia.Web.Script.UI {
	public interface ITagWithMenuItems {
        MenuItemCollection Items { get; }
	}
}
