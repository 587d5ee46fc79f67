/*
 * Cache contract keyed by session ID plus item ID, with per-session clearing and clearing of
 * everything.
 */
namespace Galbenia.Web.Script {
    public interface ICacheProvider {
        void Add(string sessionID, string itemID, object data);
        object Get(string sessionID, string itemID);
        void Remove(string sessionID, string itemID);
        void Clear(string sessionID);
        void ClearAll();
    }
}
