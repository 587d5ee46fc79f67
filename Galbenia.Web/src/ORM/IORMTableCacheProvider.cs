/*
 * A lookup of one cached-table row by table name and key value.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.ORM
{
	/// <summary>
	/// 缓存表（TableMapping(IsCached=true)）的记录来源：按表名与主键值返回一行，找不到时返回 null。
	/// </summary>
	public interface IORMTableCacheProvider
	{
		IHashObject GetRecord(string tableName, object id);
	}
}
