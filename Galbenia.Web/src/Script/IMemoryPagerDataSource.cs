/*
 * Contract reporting whether a pager data source works as an in-memory pager.
 */
namespace Galbenia.Web.Script {
	public interface IMemoryPagerDataSource {
        bool GetIsMemoryPager();
	}
}
