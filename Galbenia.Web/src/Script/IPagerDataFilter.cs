/*
 * Contract through which a pager data source receives a DataFilter.
 */
namespace Galbenia.Web.Script {
	public interface IPagerDataFilter {
        void SetFilter(DataFilter filter);
	}
}
