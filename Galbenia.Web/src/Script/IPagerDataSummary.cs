/*
 * Contract that adds summary items to the SummaryItemCollection it is given.
 */
namespace Galbenia.Web.Script {
	public interface IPagerDataSummary {
        void AddSummaryItems(SummaryItemCollection items);
	}
}
