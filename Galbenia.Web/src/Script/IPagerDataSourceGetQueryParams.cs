/*
 * Internal contract that returns a pager data source's query parameters as object.
 */
namespace Galbenia.Web.Script {
	internal interface IPagerDataSourceGetQueryParams {
        object GetQueryParams();
	}
}
