/*
 * Column sort orders; None is the zero value held by unset fields.
 */
namespace Galbenia.Web.Script.UI {
    public enum ColumnSortOrder {
        None,
        Ascending,
        Descending,
    }
}
