/*
 * Tag contract exposing a getter-only NavGroupCollection.
 */
namespace Galbenia.Web.Script.UI {
    public interface ITagWithNavGroups {
        NavGroupCollection Items {
            get;
        }
    }
}
