/*
 * Reads system parameters from the account database, where each ConfigKey lives in the table named
 * by its enum description. A whole table is read into a CfgName-to-CfgValue map and cached for one
 * minute, keyed by connection string and table. A caller that passes a DbHelper reads straight
 * from the database and neither uses nor refreshes that cache. The typed getters convert the raw
 * value through ConvertValue, which WXConfigData also uses, and they fall back to the default when
 * the value is missing, DBNull or cannot be converted.
 */
namespace D9.BLL.SysSet
{
    using System;
    using System.Collections.Generic;
    using Galbenia.Web.Script;
    using D9.Model;

    /// <summary>
    /// 系统参数的取得：账套库里的参数表（CfgName, CfgValue），表名是 ConfigKey 的描述，没有描述的参数在 SS_SysCfg
    /// </summary>
    public static class ConfigData
    {
        /// <summary>
        /// 没有描述的参数所在的表
        /// </summary>
        private const string DefaultTable = "SS_SysCfg";

        /// <summary>
        /// 缓存的有效时间
        /// </summary>
        private static readonly TimeSpan CacheTime = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Guards only the cache dictionary; database reads run outside it, so two threads may read
        /// the same table and the last store wins.
        /// </summary>
        private static readonly object lockObject = new object();

        /// <summary>
        /// key: 连接串 + 表名
        /// </summary>
        private static readonly IDictionary<string, KeyValuePair<DateTime, IHashObject>> cache = new Dictionary<string, KeyValuePair<DateTime, IHashObject>>();

        /// <summary>
        /// 取参数，没有时为 T 的缺省值
        /// </summary>
        public static T GeteValue<T>(ConfigKey key)
        {
            return GeteValue<T>(key, default(T), null);
        }

        /// <summary>
        /// 取参数，没有时为 defValue
        /// </summary>
        public static T GeteValue<T>(ConfigKey key, T defValue)
        {
            return GeteValue<T>(key, defValue, null);
        }

        /// <summary>
        /// 取参数，没有时为 defValue；给了 db 时在它的连接（和事务）中直接读库，不用缓存
        /// </summary>
        public static T GeteValue<T>(ConfigKey key, T defValue, DbHelper db)
        {
            object value = GeteValue(key, db);
            // Null here covers a missing table entry, a missing key and a DBNull value alike, so
            // all three give defValue.
            return value == null ? defValue : ConvertValue<T>(value, defValue);
        }

        /// <summary>
        /// 取参数的原值，没有时为 null；给了 db 时在它的连接（和事务）中直接读库，不用缓存
        /// </summary>
        public static object GeteValue(ConfigKey key, DbHelper db = null)
        {
            string table = TableOf(key);
            // The session's connection string is part of the cache key, so each account database
            // gets its own cached tables.
            IHashObject data = db != null ? ReadTable(db, table) : GetData(SessionManager.ConnectionString, table);
            string strKey = key.ToString();
            if (data == null || !data.ContainsKey(strKey) || data[strKey] == DBNull.Value)
            {
                return null;
            }
            return data[strKey];
        }

        /// <summary>
        /// 参数所在的表
        /// </summary>
        internal static string TableOf(ConfigKey key)
        {
            // A key with no description, or a blank one, falls back to SS_SysCfg.
            string table = EnumDescription.GetFieldText(key);
            return string.IsNullOrWhiteSpace(table) ? DefaultTable : table;
        }

        /// <summary>
        /// 把库里的值转换成 T：bool 为 1/true 时真；不能转换时为 defValue
        /// </summary>
        internal static T ConvertValue<T>(object value, T defValue)
        {
            Type type = typeof(T);
            // The trimmed text drives parsing, but a string result is built from the untrimmed
            // value.
            string text = Convert.ToString(value).Trim();
            try
            {
                if (type == typeof(string))
                {
                    return (T)(object)Convert.ToString(value);
                }
                if (type == typeof(bool))
                {
                    bool flag;
                    // Example: "True" or "false" parse directly; "1" and "1.0" give true; "0" and
                    // "2" give false; "yes" gives defValue.
                    if (bool.TryParse(text, out flag))
                    {
                        return (T)(object)flag;
                    }
                    decimal number;
                    if (decimal.TryParse(text, out number))
                    {
                        return (T)(object)(number == 1);
                    }
                    return defValue;
                }
                // For every type other than string and bool, a blank value counts as missing.
                if (text.Length == 0)
                {
                    return defValue;
                }
                if (type.IsEnum)
                {
                    // The match on the name ignores case; a numeric string such as "2" also
                    // parses, to the member with value 2.
                    return (T)Enum.Parse(type, text, true);
                }
                // A Nullable target converts to its underlying type, e.g. "12" for int? becomes 12
                // and is then boxed back.
                return (T)Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type);
            }
            catch (FormatException)
            {
                // Only these four conversion exceptions turn into defValue; any other exception
                // propagates to the caller.
                return defValue;
            }
            catch (InvalidCastException)
            {
                return defValue;
            }
            catch (OverflowException)
            {
                return defValue;
            }
            catch (ArgumentException)
            {
                return defValue;
            }
        }

        /// <summary>
        /// 缓存中的参数表，过期时重新读库
        /// </summary>
        private static IHashObject GetData(string connectionString, string table)
        {
            string cacheKey = connectionString + "|" + table;
            lock (lockObject)
            {
                KeyValuePair<DateTime, IHashObject> item;
                // The stored DateTime is an expiry time (read time plus CacheTime), so an entry
                // older than that is read again from the database.
                if (cache.TryGetValue(cacheKey, out item) && item.Key > DateTime.Now)
                {
                    return item.Value;
                }
            }
            IHashObject data;
            using (DbHelper db = new DbHelper(connectionString))
            {
                data = ReadTable(db, table);
            }
            lock (lockObject)
            {
                // An empty map is cached too, so a table with no rows is not re-read within the
                // minute.
                cache[cacheKey] = new KeyValuePair<DateTime, IHashObject>(DateTime.Now.Add(CacheTime), data);
            }
            return data;
        }

        /// <summary>
        /// 读一张参数表：CfgName -> CfgValue
        /// </summary>
        private static IHashObject ReadTable(DbHelper db, string table)
        {
            IHashObject data = new HashObject();
            IHashObjectList rows = db.Select(string.Format("SELECT CfgName, CfgValue FROM dbo.{0}", table));
            // When Select returns null, the caller gets an empty map, and every key then reads as
            // missing.
            if (rows == null)
            {
                return data;
            }
            foreach (IHashObject row in rows)
            {
                string name = Convert.ToString(row["CfgName"]);
                // Blank names are skipped, and for duplicate names the first row returned wins.
                if (!string.IsNullOrEmpty(name) && !data.ContainsKey(name))
                {
                    data[name] = row["CfgValue"];
                }
            }
            return data;
        }
    }
}
