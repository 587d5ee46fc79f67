/*
 * Per-row predicate over a DataRow for filtering rows out of summary calculation.
 */
namespace Galbenia.Web.Script {
	public interface IPagerDataCalcSummaryRowFilter {
        bool FilterRow(System.Data.DataRow row);
	}
}
