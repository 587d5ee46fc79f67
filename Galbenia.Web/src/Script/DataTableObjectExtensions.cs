/*
 * Exposes DbHelper's static table conversions as extension methods on DataTable, so callers can
 * convert a table without naming DbHelper.
 */
using System.Data;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// DbHelper 的表转换，以 DataTable 的扩展方法调用：table.DataTableToObjectList()。
    /// </summary>
    public static class DataTableObjectExtensions
    {
        /// <summary>
        /// 表的全部行，每行一个数据对象。
        /// </summary>
        public static IHashObjectList DataTableToObjectList(this DataTable table)
        {
            // A null table gives an empty list.
            return DbHelper.DataTableToObjectList(table);
        }

        /// <summary>
        /// 表的第一行的数据对象。
        /// </summary>
        public static IHashObject DataTableFirstRowToObject(this DataTable table)
        {
            // A null or empty table gives null.
            return DbHelper.DataTableFirstRowToObject(table);
        }
    }
}
