/*
 * Internal delegate for removing one cached item by session ID and item ID.
 */
namespace Galbenia.Web.Script.Internal {
    internal delegate void RemoveSessionCacheHandler(string sessionID, string itemID);
}
