/*
 * Callbacks notified when a DbHelper is created and when it is disposed.
 */
namespace Galbenia.Web.Script {
    public interface IDbHelperThreadUsageTracker {
        void OnDbHelperCreate(DbHelper dbHelper);
        void OnDbHelperDispose(DbHelper dbHelper);
    }
}
