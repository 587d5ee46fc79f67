/*
 * Contract with one method that returns summary data typed as object.
 */
namespace Galbenia.Web.Script {
    public interface ISqlPagerDataGetSummary {
        object GetSummary();
    }
}
