/*
 * Column summary kinds; None is the zero value.
 */
namespace Galbenia.Web.Script.UI {
    public enum ColumnSummaryKind {
        None,
        Sum,
        SumPage
	}
}
