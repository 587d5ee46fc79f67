/*
 * Provides a paged data source whose query parameters are a typed object T, and a static helper
 * that reaches a pager's data source through the session and edits its cached DataTable in place.
 * The helpers find the pager by id with Controller.GetPagerInfo and take the source's QueryCache
 * table. They add, insert, update or remove a row matched by key columns, then pass the table to
 * SessionCacheManager.UpdateTableCache. Key values are converted to the column type before
 * matching. The invalidation helpers drop the source's cache instead of editing rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.SessionState;
using System.Web;

namespace Galbenia.Web.Script{
    /// <summary>
    /// 指定 Sql 语句来查询、指定查询实体来查询
    /// </summary>
    [Serializable]
    public abstract class DbPagerDataSource<T> : DbPagerDataSourceBase where T : new() {
        /// <summary>
        /// 创建实例
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        protected DbPagerDataSource(string connectionString)
            : base(connectionString) {
            // For a value-type T, default(T) is not null and is used as it is. For a reference
            // type, default(T) is null, so a new T is created. Example: T = int gives 0, while a
            // class T gives new T().
            queryParams = default(T) != null ? default(T) : Activator.CreateInstance<T>();
        }
        /// <summary>
        /// 获取当前查询参数
        /// </summary>
        /// <returns>查询参数实例</returns>
        public override object GetQueryParams() {
            return this.queryParams;
        }
        /// <summary>
        /// 设置当前查询参数
        /// </summary>
        /// <param name="queryParams">查询参数</param>
        public override void SetQueryParams(IHashObject queryParams) {
            base.SetQueryParams(queryParams);
            // The base call runs first. The hash is then converted into a new T that replaces the
            // previous instance.
            this.queryParams = ConvertToType<T>(queryParams);
        }

        /// <summary>
        /// 查询参数实例
        /// </summary>
        protected T queryParams;
    }

    /// <summary>
    /// 本地缓存 . Pager的辅助类，用于控制器的模型里面
    /// </summary>
    internal static class DbPagerInfo {
        /// <summary>
        /// Reads the session of HttpContext.Current, so it works only while a request context is
        /// present.
        /// </summary>
        public static IPagerDataSource GetPagerDataSource(String pagerId) {
            return GetPagerDataSource(HttpContext.Current.Session, pagerId);
        }
        private static IPagerDataSource GetPagerDataSource(HttpSessionState session, String pagerId) {
            return Controller.GetPagerInfo(session, pagerId).DataSource;
        }
        private static DbPagerDataSourceBase GetDbPagerDataSource(HttpSessionState session, String pagerId) {
            IPagerDataSource ds = GetPagerDataSource(session,pagerId);
            // The editing helpers need the QueryCache and QueryData tables of
            // DbPagerDataSourceBase, so any other source type is rejected and its runtime type
            // appears in the message.
            if (!(ds is DbPagerDataSourceBase)) {
                throw new InvalidOperationException("dataSource 不是 DbPagerDataSource，而是 " + ds.GetType());
            }
            return (DbPagerDataSourceBase)ds;
        }
        /// <summary>
        /// 获取数据源中的内存表
        /// </summary>
        /// <param name="pagerId"></param>
        /// <returns></returns>
        public static DataTable GetDbPagerDataTable(HttpSessionState session, String pagerId) {
            return GetDbPagerDataSource(session, pagerId).QueryData;
        }
        private static DataTable GetDbPagerQueryCache(HttpSessionState session, String pagerId) {
            return GetDbPagerDataSource(session, pagerId).QueryCache;
        }

        /// <summary>
        /// Appends a row filled from data. Columns that are absent from data keep the defaults that
        /// NewRow gives them. UpdateTableCache is called even when no table was found.
        /// </summary>
        public static void AddRowToPagerDataSourceCache(HttpSessionState session, String pagerId, HashObject data) {
            DataTable table = GetDbPagerQueryCache(session, pagerId);
            if (table != null) {
                DataRow row = table.NewRow();
                UpdateRowData(table, row, data);
                table.Rows.Add(row);
            }
            // 当数据外部修改了这个表，需要主动更新内存中的表
            SessionCacheManager.UpdateTableCache(pagerId, table);
        }
        public static void InsertRowToPagerDataSourceCache(HttpSessionState session, String pagerId, HashObject data, int index) {
            DataTable table = GetDbPagerQueryCache(session, pagerId);
            if (table != null) {
                DataRow row = table.NewRow();
                UpdateRowData(table, row, data);
                // index is a position in Rows, not in any sorted or filtered view. InsertAt
                // appends the row when index is past the end.
                table.Rows.InsertAt(row, index);
            }
            // 当数据外部修改了这个表，需要主动更新内存中的表
            SessionCacheManager.UpdateTableCache(pagerId, table);
        }
        /// <summary>
        /// Copies only those keys of data that exactly match a column name. Extra keys are ignored,
        /// and columns without a key keep their current values. A null value is stored as
        /// DBNull.Value, the DataTable marker for a missing value.
        /// </summary>
        private static void UpdateRowData(DataTable table, DataRow row, HashObject data) {
            String columnName;
            Object v;
            foreach (DataColumn col in table.Columns) {
                columnName = col.ColumnName;
                if (data.ContainsKey(columnName)) {
                    v = data[columnName];
                    row[col] = v != null ? v : DBNull.Value;
                }
            }
        }
        /// <summary>
        /// Single-key update. The keyField value from data, converted to the column type, finds the
        /// first matching row, which is then overwritten with the fields in data. When no row
        /// matches, the table is left unchanged.
        /// </summary>
        public static void ModifyRowInPagerDataSourceCache(HttpSessionState session, String pagerId, String keyField, HashObject data) {
            if (data.Keys.Count == 0) {
                throw new InvalidOperationException("数据至少要有一个字段");
            }
            Object keyValue = data[keyField];
            DataTable table = GetDbPagerQueryCache(session, pagerId);
            if (table != null) {
                DataRow row = FindRow(table, keyField, keyValue);
                if (row != null) {
                    UpdateRowData(table, row, data);
                }
            }
            // 当数据外部修改了这个表，需要主动更新内存中的表
            SessionCacheManager.UpdateTableCache(pagerId, table);
        }
        /// <summary>
        /// Returns the first row in which every key column equals the entry at the same position in
        /// keyValues. Both arrays must be parallel and the values already converted to the column
        /// types. Example: keys [OrderId, LineNo] with values [7, 2] match only a row with OrderId
        /// 7 and LineNo 2.
        /// </summary>
        private static DataRow FindRow(DataTable table, String[] keyFields, Object[] keyValues) {
            Boolean match;
            int i;
            String keyField;
            Object keyValue;
            foreach (DataRow row in table.Rows) {
                match = true;
                for (i = 0; i < keyFields.Length; i++) {
                    keyField = keyFields[i];
                    keyValue = keyValues[i];
                    if (!keyValue.Equals(row[keyField])) {
                        match = false;
                        break;
                    }
                }
                if (match) {
                    return row;
                }
            }
            return null;
        }
        private static DataRow FindRow(DataTable table, String keyField, Object keyValue) {
            // Conversion comes first because Equals on boxed values is type-strict. A posted
            // string "5" never equals an Int32 5 in the row, but the converted Int32 5 does.
            keyValue = ChangeKeyValueType(keyField, keyValue, table);
            foreach (DataRow row in table.Rows) {
                if (keyValue.Equals(row[keyField])) {
                    return row;
                }
            }
            return null;
        }
        private static object ChangeKeyValueType(String keyField, Object keyValue, DataTable table) {
            Type cType = table.Columns[keyField].DataType;
            // A string becomes a Guid through the Guid constructor, because Convert.ChangeType
            // cannot produce a Guid. Other values go through ChangeType, so "12" for an Int32
            // column becomes 12. The named column must exist in the table.
            if (keyValue != null && keyValue.GetType() == typeof(String) && cType == typeof(Guid)) {
                return new Guid((string)keyValue);
            } else {
                return Convert.ChangeType(keyValue, cType);
            }                        
        }
        public static void ModifyRowInPagerDataSourceCache(HttpSessionState session, String pagerId, String[] keyFields, HashObject data) {
            int keyFieldCount = keyFields.Length;
            // Only the number of fields is checked; this does not confirm that each key field is
            // present in data.
            if (data.Keys.Count < keyFieldCount) {
                throw new InvalidOperationException("数据至少要有 " + keyFieldCount + " 个字段");
            }
            DataTable table = GetDbPagerQueryCache(session, pagerId);
            if (table != null) {
                Object[] keyValues = new object[keyFieldCount];
                String keyField;
                // 先从 data 数据中获得值，后面会用到所有的值，直接用于转换就不用二次查找了
                for (int i = 0; i < keyFieldCount; i++) {
                    keyField = keyFields[i];
                    // Each key value is converted once here, so FindRow can compare the values
                    // directly for every row.
                    keyValues[i] = ChangeKeyValueType(keyField, data[keyField],table);
                }
                DataRow row = FindRow(table, keyFields, keyValues);
                if (row != null) {
                    UpdateRowData(table, row, data);
                }
            }
            // 当数据外部修改了这个表，需要主动更新内存中的表
            SessionCacheManager.UpdateTableCache(pagerId, table);
        }
        public static void DeleteRowInPagerDataSourceCache(HttpSessionState session, String pagerId, String[] keyFields, HashObject data) {
            int keyFieldCount = keyFields.Length;
            if (data.Keys.Count < keyFieldCount) {
                throw new InvalidOperationException("数据至少要有 " + keyFieldCount + " 个字段");
            }
            DataTable table = GetDbPagerQueryCache(session, pagerId);
            if (table != null) {
                Object[] keyValues = new object[keyFieldCount];
                String keyField;
                // 先从 data 数据中获得值，后面会用到所有的值，直接用于转换就不用二次查找了
                for (int i = 0; i < keyFieldCount; i++) {
                    keyField = keyFields[i];
                    keyValues[i] = ChangeKeyValueType(keyField, data[keyField],table);
                }
                DataRow row = FindRow(table, keyFields, keyValues);
                if (row != null) {
                    table.Rows.Remove(row);
                }
            }
            // 当数据外部修改了这个表，需要主动更新内存中的表
            SessionCacheManager.UpdateTableCache(pagerId, table);
        }
        /// <summary>
        /// keyValue is converted to the column type inside FindRow.
        /// </summary>
        public static void DeleteRowInPagerDataSourceCache(HttpSessionState session, String pagerId, String keyField, IComparable keyValue) {
            DataTable table = GetDbPagerQueryCache(session, pagerId);
            if (table != null) {
                DataRow row = FindRow(table, keyField, keyValue);
                if (row != null) {
                    table.Rows.Remove(row);
                }
            }
            // 当数据外部修改了这个表，需要主动更新内存中的表
            SessionCacheManager.UpdateTableCache(pagerId, table);
        }
        /// <summary>
        /// 清空缓存的数据源，下个请求重新加载
        /// </summary>
        /// <param name="pagerId"></param>
        public static void InvalidatePagerDataSourceCache(HttpSessionState session, String pagerId) {
            // Unlike the editing helpers, this accepts any IPagerDataSource, not only
            // DbPagerDataSourceBase.
            IPagerDataSource dataSource = GetPagerDataSource(session, pagerId);
            if (dataSource != null) {
                dataSource.InvalidateCache();
            }            
        }
        public static int InvalidatePagerDataSourceCache(HttpSessionState session, String pagerId, String keyField, IComparable keyValue) {
            // as yields null for any other source type; the method then returns -1 without
            // touching a cache.
            DbPagerDataSource dataSource = GetPagerDataSource(session, pagerId) as DbPagerDataSource;
            // 缓冲空，后续操作会重新查找
            if (dataSource != null) {
                dataSource.InvalidateCache();
            }

            // The index is looked up in QueryData after InvalidateCache has run.
            return dataSource != null ? DbHelper.IndexOfRow(dataSource.QueryData, keyField, keyValue) : -1;
        }
    }
}
