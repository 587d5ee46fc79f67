/*
 * Reads order settings for the current session's database as a key/value hash. It reaches the hash
 * through a per-database cache handle created with CacheType.Memcached, and falls back to the
 * database when the cache is empty. ProfileList is a static map from SessionManager.DBName to that
 * handle plus an expiry time; all callers share it, and lockObject guards its writes. GetData gets
 * the handle from GetCacheHelper and reads the hash; on a miss it loads the hash through OSSetDAL
 * and stores it before reading again, and the typed getters convert one entry of that hash. When a
 * Task is passed, the value is instead read straight from a table through that Task, bypassing the
 * cache, and ClearConfigData drops expired handles so the next call creates fresh ones.
 */
namespace D9.BLL.OSMgt
{
    using Galbenia.Web.Script;
    using D9.DAL.OSMgt;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// オーダー設定の取得クラスです。
    /// </summary>
    public class OSConfigData
    {
        /// <summary>
        /// Serializes the adding of ProfileList entries in GetCacheHelper and the removals in
        /// ClearConfigData; the TryGetValue lookups run without it.
        /// </summary>
        private static readonly object lockObject = new object();
            
        /// <summary>
        /// 有効期限のあるキャッシュ
        /// key: db, Cache=キャッシュ, ExpTime=キャッシュの有効時刻
        /// </summary>
        private static IDictionary<string, OSConfigItem> ProfileList = new System.Collections.Concurrent.ConcurrentDictionary<string,OSConfigItem>();

        /// <summary>
        /// ProfileList を生成する。
        /// </summary>
        private static void CreateProfileList()
        {
            // The null check is repeated inside the lock so that two threads that both saw null do
            // not each create a map.
            if (ProfileList == null)
            {
                lock (lockObject)
                {
                    if (ProfileList == null)
                    {
                        ProfileList = new Dictionary<string, OSConfigItem>();
                    }
                }
            }
        }

        /// <summary>
        /// 有効時間を超えた OSConfigData を削除する。
        /// </summary>
        public static void ClearConfigData()
        {
            // Returns early when nothing is cached, skipping both the scan and the lock.
            if (ProfileList.Count <= 0)
            {
                return;
            }

            IList<string> expDbList = new List<string>();

            // 期限切れのキャッシュを全て削除
            // ロックしたくないので、最初に、削除したい db を抽出する。
            foreach (var item in ProfileList)
            {
                // An entry counts as expired once ExpTime is at or before now; since
                // GetCacheHelper sets ExpTime 300 ms after creation, an entry created at time t is
                // removed by any call made at t+300 ms or later.
                if (item.Value.ExpTime <= DateTime.Now)
                {
                    expDbList.Add(item.Key);
                }
            }

            lock (lockObject)
            {
                foreach (var db in expDbList)
                {
                    // If another thread already removed this key, Remove just returns false, and
                    // that result is ignored.
                    ProfileList.Remove(db);
                }
            }
        }

        /// <summary>
        /// OSConfigData の static コンストラクタ
        /// </summary>
        static OSConfigData()
        {
            // Makes sure ProfileList exists before any static member uses it.
            CreateProfileList();
        }

        /// <summary>
        /// O/Q側のデータを保存したキャッシュに、DBのアクセスを遮断するキャッシュ
        /// </summary>
        private struct OSConfigItem
        {
            /// <summary>
            /// Handle created by CacheManager for this database under the "os" and "config" names;
            /// GetData reads and writes the settings hash through it.
            /// </summary>
            public D9.Cache.IDataCache Cache;
            /// <summary>
            /// The moment after which ClearConfigData discards this entry; GetCacheHelper returns
            /// an existing entry without looking at it.
            /// </summary>
            public DateTime ExpTime;  // 有効時刻
        }

        /// <summary>
        /// 引数により、必要なキャッシュを返す。
        /// 期限切れの場合は、キャッシュを更新する。
        /// </summary>
        /// <returns></returns>
        private static D9.Cache.IDataCache GetCacheHelper()
        {
            OSConfigItem cacheItem;

            // Fast path without the lock. On a miss the lock is taken and the lookup is repeated,
            // so a handle added by another thread in between is reused rather than added again,
            // because Add throws on a duplicate key.
            if (!ProfileList.TryGetValue(SessionManager.DBName, out cacheItem))
            {
                lock (lockObject) {
                    if (!ProfileList.TryGetValue(SessionManager.DBName, out cacheItem))
                    {
                        // OSConfigItem is a struct, so this local is filled first and its value is
                        // stored in the map by Add; changes to it after Add would not reach the
                        // stored entry.
                        cacheItem = new OSConfigItem();
                        cacheItem.Cache = D9.Cache.CacheManager.CreateCache(
                               D9.Cache.CacheType.Memcached,
                               SessionManager.DBName,
                               "os",
                               "config");

                        // 300 milliseconds from now, so ClearConfigData may drop this handle
                        // shortly after and a later call then creates a new one.
                        cacheItem.ExpTime = DateTime.Now.AddMilliseconds(300);
                        
                        ProfileList.Add(SessionManager.DBName, cacheItem);
                    }
                }
            }

            // On both paths cacheItem holds the entry that was found or just added.
            return cacheItem.Cache;
        }
        
        /// <summary>
        /// オーダー設定のデータを取得します。
        /// </summary>
        /// <returns></returns>
        public static IHashObject GetData()
        {
            // Null here means nothing is cached yet for this database.
            IHashObject ret = GetCacheHelper().GetData<HashObject>();

            if (ret == null)
            {
                // The hash loaded by GetDbData is written to the cache and then read back, so the
                // caller gets what the cache returns. If that read still gives null, null is
                // returned and the getters fall back to their defaults.
                GetCacheHelper().SetData(GetDbData());
                ret = GetCacheHelper().GetData<HashObject>();
            }

            return ret;
        }

        /// <summary>
        /// DBアクセスを行い、そこから、オーダー設定のデータを取得します。
        /// </summary>
        /// <returns></returns>
        private static IHashObject GetDbData()
        {
            // Uses the session's connection string; QueryOSSetForCache supplies the hash that
            // GetData caches.
            return new OSSetDAL(SessionManager.ConnectionString, "").QueryOSSetForCache();
        }
        
        /// <summary>
        /// 取网店参数，没有时为 T 的默认值
        /// </summary>
        public static T GeteValue<T>(D9.Model.OSMgt.OSConfigKey key)
        {
            // Passes default(T) and no Task, so a missing key yields 0, null or false for int,
            // string or bool, and the read goes through the cache.
            return GeteValue<T>(key, default(T), null);
        }

        /// <summary>
        /// オーダー設定のデータを取得します。指定DB
        /// </summary>
        /// <returns></returns>
        public static T GeteValue<T>(D9.Model.OSMgt.OSConfigKey key, T defValue, Galbenia.Task.Task OSDb = null)
        {
            // With a Task, the value comes from GetSpeficValue on that Task and the cache is not
            // touched.
            if (OSDb != null)
            {
                return GetSpeficValue(key, defValue, OSDb);
            }
            IHashObject data = GetData();

            Object ret = defValue;

            if (data == null)
            {
                return defValue;
            }

            // Hash keys are looked up by the enum member's name as given by ToString.
            string strKey = key.ToString();
            if (data.ContainsKey(strKey))
            {
                // int and string go through Convert. bool is true only when the stored value
                // converts to byte 1, so 1 or "1" gives true and 0 gives false, while a value
                // above 255 makes Convert.ToByte throw. Any other T gets the stored object as is,
                // and the cast below throws if it is not already a T.
                if (typeof(T) == typeof(int))
                {
                    ret = Convert.ToInt32(data[strKey]);
                }
                else if (typeof(T) == typeof(string))
                {
                    ret = Convert.ToString(data[strKey]);
                }
                else if (typeof(T) == typeof(bool))
                {
                    ret = Convert.ToByte(data[strKey]) == 1;
                }
                else
                {
                    ret = data[strKey];
                }
            }

            // When the key is absent, ret still holds defValue.
            return (T)ret;
        }

        /// <summary>
        /// オーダー設定のデータを取得します。指定DB
        /// </summary>
        /// <returns></returns>
        public static object GeteValue(D9.Model.OSMgt.OSConfigKey key, Galbenia.Task.Task OSDb = null)
        {
            // Routes like the generic overload but returns the raw stored object, or null when
            // there is no data, no such key or no row.
            if (OSDb != null)
            {
                return GetSpeficValue(key, OSDb);
            }
            IHashObject data = GetData();

            object ret = null;

            string strKey = key.ToString();
            if (data != null && data.ContainsKey(strKey))
            {
                ret = data[strKey];
            }
            return ret;
        }
        
        /// <summary>
        /// オーダー設定の名称を取得します。
        /// </summary>
        /// <param name="key">列挙型で指定した名称のキーキー</param>
        /// <returns></returns>
        public static string GetName(D9.Model.OSMgt.OSConfigKeyName key)
        {
            // Returns an empty string rather than null when the data or the key is missing; keys
            // come from OSConfigKeyName, not OSConfigKey.
            string ret = string.Empty;

            IHashObject data = GetData();

            string strKey = key.ToString();
            if (data != null && data.ContainsKey(strKey))
            {
                ret = Convert.ToString(data[strKey]);
            }

            return ret;
        }

        /// <summary>
        /// 配下の設定ファイルのデータを取得する。
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static T GetValueByKey<T>(string keyName,T defValue)
        {
            // Same lookup and conversions as GeteValue<T>, but with a raw string key and always
            // through the cache.
            IHashObject data = GetData();

            object ret = defValue;

            if (data == null)
            {
                return defValue;
            }

            if (data.ContainsKey(keyName))
            {
                if (typeof(T) == typeof(int))
                {
                    ret = Convert.ToInt32(data[keyName]);
                }
                else if (typeof(T) == typeof(string))
                {
                    ret = Convert.ToString(data[keyName]);
                }
                else if (typeof(T) == typeof(bool))
                {
                    ret = Convert.ToByte(data[keyName]) == 1;
                }
                else
                {
                    ret = data[keyName];
                }
            }

            return (T)ret;
        }

        /// <summary>
        /// DBアクセスを行い、そこから、オーダー設定のデータを取得します。
        /// </summary>
        /// <returns></returns>
        private static object GetSpeficValue(D9.Model.OSMgt.OSConfigKey key, Galbenia.Task.Task OSDb)
        {
            object value = null;
            // The enum field's metadata supplies both parts of the query: EnumDisplayText becomes
            // the table name and EnumRank the ConfigID value.
            var eField = D9.Model.EnumDescription.GetField(key);
            var iRank = eField.EnumRank;
            string EnumCatchText = eField.EnumDisplayText; //文字

            // The table name is inserted with string.Format, while ConfigID is bound as the
            // @ConfigID parameter.
            string QuerySql = string.Format(@"SELECT ConfigValue FROM {0} WHERE ConfigID = @ConfigID"
                , EnumCatchText);
            if (QuerySql == null)
            {
                return value;
            }

            OSDb.AddParameter("@ConfigID", iRank);
            IHashObject orow = OSDb.SelectFirstRow(QuerySql);
            // No row gives null, which the generic overload turns into defValue.
            if (orow == null)
            {
                return value;
            }

            return orow["ConfigValue"];
        }

        private static T GetSpeficValue<T>(D9.Model.OSMgt.OSConfigKey key, T defValue, Galbenia.Task.Task OSDb)
        {
            // A null result and any exception during conversion both give defValue. Because the
            // final cast is inside the try, a value that cannot be cast to T also gives defValue
            // rather than throwing.
            object value = GetSpeficValue(key, OSDb);
            if (value == null)
            {
                return defValue;
            }

            try
            {
                object ret = value;
                if (typeof(T) == typeof(int))
                {
                    ret = Convert.ToInt32(value);
                }
                else if (typeof(T) == typeof(string))
                {
                    ret = Convert.ToString(value);
                }
                else if (typeof(T) == typeof(bool))
                {
                    ret = Convert.ToByte(value) == 1;
                }

                return (T)ret;
            }
            catch
            {
                return defValue;
            }
        }
    }
}
