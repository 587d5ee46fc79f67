/*
 * Contract that calculates values for a SummaryItemCollection passed in.
 */
namespace Galbenia.Web.Script {
	public interface IPagerDataCalcSummary {
        void CalcSummaryItems(SummaryItemCollection items);
	}
}
