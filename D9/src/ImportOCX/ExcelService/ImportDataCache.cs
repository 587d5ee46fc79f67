/*
 * Holds imported DataTables in one process-wide static dictionary keyed by string and shared by
 * all callers, with each public member locking that dictionary. Add stores or replaces an entry,
 * GetData returns the stored table or a new empty one, and DeleteData removes an entry if it is
 * present. Add, GetData and DeleteData call Exsits, Insert, Update or Get while already holding
 * the lock; C# locks are reentrant on the same thread, so these nested locks do not deadlock.
 */
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace D9.ImportOCX.ExcelService
{
    /// <summary>
    /// 导入Excel
    /// </summary>
    public class ImportDataCache
    {
        /// <summary>
        /// Static, so entries stay for the life of the application domain until removed.
        /// </summary>
        private static readonly Dictionary<string, DataTable> CacheDictionary = new Dictionary<string, DataTable>();

        /// <summary>
        /// 新增
        /// </summary>
        public static void Insert(string key, DataTable value)
        {
            lock (CacheDictionary)
            {
                // Dictionary.Add throws ArgumentException on a duplicate key; Add checks for the
                // key first to avoid this.
                CacheDictionary.Add(key, value);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public static void Update(string key, DataTable value)
        {
            lock (CacheDictionary)
            {
                // Remove does nothing for an absent key, so Update also works as an insert.
                CacheDictionary.Remove(key);
                CacheDictionary.Add(key, value);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        private static DataTable Get(string key)
        {
            // The indexer throws KeyNotFoundException for a missing key and takes no lock itself;
            // GetData checks the key under the lock before calling this.
            return CacheDictionary[key];
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        public static bool Exsits(string key)
        {
            lock (CacheDictionary)
            {
                return CacheDictionary.ContainsKey(key);
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        public static void Add(string key, DataTable value)
        {
            lock (CacheDictionary)
            {
                if (Exsits(key))
                {
                    Update(key, value);
                }
                else
                {
                    Insert(key, value);
                }
            }
        }

        /// <summary>
        /// 获取
        /// </summary>
        public static DataTable GetData(string key)
        {
            lock (CacheDictionary)
            {
                if (Exsits(key))
                {
                    return Get(key);
                }
            }
            // A missing key returns a new table with no columns or rows, never null.
            return new DataTable();
        }

        /// <summary>
        /// 删除
        /// </summary>
        public static void DeleteData(string key)
        {
            lock (CacheDictionary)
            {
                if (Exsits(key))
                {
                    CacheDictionary.Remove(key);
                }
            }
        }
    }
}
