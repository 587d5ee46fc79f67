/*
 * Tag contract exposing a getter-only NavItemCollection.
 */
namespace Galbenia.Web.Script.UI {
    public interface ITagWithNavItems {
        NavItemCollection Items {
            get;
        }
    }
}
