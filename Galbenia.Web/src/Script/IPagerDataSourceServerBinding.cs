/*
 * Internal contract that toggles server binding and show-all flags and returns query parameters.
 */
namespace Galbenia.Web.Script {
	/// <summary>
    /// 用于CrossTable方法时，设置列数据源
	/// </summary>
	internal interface IPagerDataSourceServerBinding {
        void SetServerBinding(bool value);
        object GetQueryParams();
        void SetShowAll(bool value);
	}
}
