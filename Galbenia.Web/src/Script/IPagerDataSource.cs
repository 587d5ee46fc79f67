/*
 * Paged data contract: a total item count, a slice fetched by first index and count, cache
 * invalidation, and settable session, pager, reporting, URL and row-count properties.
 */
namespace Galbenia.Web.Script {
    public interface IPagerDataSource {
        int GetItemCount();
        object GetItemList(int first, int count);
        void InvalidateCache();

        string SessionID {
            get;
            set;
        }
        string PagerId {
            get;
            set;
        }
        bool IsReporting {
            get;
            set;
        }
        string PageUrl {
            get;
            set;
        }
        bool RealRowItemCount {
            get;
            set;
        }
    }
}
