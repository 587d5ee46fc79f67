/*
 * Two pager data source states; Normal is the zero value.
 */
namespace Galbenia.Web.Script {
    public enum PagerDataSourceState {
        Normal,
        Subtotal,
	}
}
