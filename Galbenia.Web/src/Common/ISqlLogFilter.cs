namespace Galbenia.Web.Common
{
	/// <summary>
	/// Sql日志过滤器：返回 true 的项才写入日志。
	/// </summary>
	public interface ISqlLogFilter
	{
		bool Filter(SqlLogFilterItem item);
	}
}
