/*
 * Tag contract exposing a getter-only ListItemCollection.
 */
namespace Galbenia.Web.Script.UI {
    public interface ITagWithListItems {
        ListItemCollection Items {
            get;
        }
    }
}
