/*
 * Contract that adds internal summary items to a SummaryItemCollection passed in.
 */
namespace Galbenia.Web.Script {
	public interface IPagerDataInternalSummary {
        void AddSummaryItems(SummaryItemCollection items);
	}
}
