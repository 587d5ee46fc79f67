/*
 * Static front end for a per-session object cache. Each entry is addressed by a session ID and an
 * item ID, and every call goes to one cache provider chosen once in the static constructor.
 * Overloads without a session ID read it from the current HTTP session, so they work only inside a
 * request that has session state. Internal helpers remove entries from the ASP.NET cache and flag
 * each removal in the request's Items. They also mark cache initialisation for the request and
 * pass DataTables to DataTableCache or store them through the provider.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.SessionState;

using System.Data;

using System.Web.Caching;
using Enyim.Caching.Memcached;

using Galbenia.Configuration;

using Galbenia.Web.Script.Internal;
namespace Galbenia.Web.Script
{
    public static class SessionCacheManager
    {
        /// <summary>
        /// Keys are built as CPrefix + sessionID + '_' + itemID. A removal is flagged in
        /// HttpContext.Items under the key plus CacheRemovedPostfix. CacheInitializing is an Items
        /// flag for the current request.
        /// </summary>
        internal const String CPrefix = "__";
        internal const String CacheRemovedPostfix = "_removed";

        internal const String CacheInitializing = "__initializing";

        private static ICacheProvider cacheProvider;

        static SessionCacheManager()
        {
            // A provider set in Settings takes precedence. Otherwise SessionCache.UseExternalCache
            // selects MemcacheManager when true and NormalCacheManager when false.
            // SessionCache.Debug equal to "true", in any letter case, is passed to the chosen
            // manager.
            if (Settings.CacheProvider == null)
            {
                    //调试信息
                    String debug = AppSettings.GetString("SessionCache.Debug");
                    Boolean isDebug = debug != null && debug.ToLower() == "true";

                    //是否启用外部缓存集群,默认使用ASP.NET默认缓存。可以配置修改为启用外部缓存集群
                    Boolean useExternalCache = AppSettings.GetBool("SessionCache.UseExternalCache");

                    if (useExternalCache)
                    {
                        cacheProvider = new MemcacheManager(isDebug);
                    }
                    else
                    {
                        cacheProvider = new NormalCacheManager(isDebug);
                    }
            }
            else
            {
                cacheProvider = Settings.CacheProvider;
            }
        }

        //使用当前的sessionID
        public static void Add(String itemID, Object data)
        {
            Add(SessionID, itemID, data);
        }

        public static void Add(String sessionID, String itemID, Object data)
        {
            cacheProvider.Add(sessionID, itemID, data);
        }

        public static Object Get(String itemID)
        {
            return cacheProvider.Get(SessionID, itemID);
        }

        public static Object Get(String sessionID, String itemID)
        {
            return cacheProvider.Get(sessionID, itemID);
        }

        public static void Remove(String itemID)
        {
            Remove(SessionID, itemID);
        }

        public static void Remove(String sessionID, String itemID)
        {
            cacheProvider.Remove(sessionID, itemID);
        }

        public static void Clear()
        {
            Clear(SessionID);
        }

        public static void Clear(String sessionID)
        {
            cacheProvider.Clear(sessionID);
        }

        public static void Clear(HttpSessionState session)
        {
            Clear(session.SessionID);
        }

        public static void ClearAll()
        {
            cacheProvider.ClearAll();
        }

        public static String GetCacheKey(String sessionID, String itemID)
        {
            // Example: session "abc" and item "grid1" give "__abc_grid1".
            return CPrefix + sessionID + '_' + itemID;
        }

        internal static TimeSpan GetValidFor()
        {
            // A fixed span of twelve hours.
            return new TimeSpan(12, 0, 0);
        }

        internal static String SessionID
        {
            get
            {
                // Throws InvalidOperationException outside a request, or when the request has no
                // session state. Code on other threads must use the overloads that take an
                // explicit session ID.
                HttpContext context = HttpContext.Current;
                if (context == null)
                {
                    throw new InvalidOperationException("HttpContext不存在，多线程中请使用有sessionID参数的接口");
                }

                HttpSessionState session = context.Session;
                if (session == null)
                {
                    throw new InvalidOperationException("HttpContext没有Session");
                }

                return session.SessionID;
            }
        }

        internal static Boolean RemoveFromHttpContextCache(String sessionID, String itemID)
        {
            // Needs a current HttpContext. The key is built the same way as in GetCacheKey.
            Cache cache = HttpContext.Current.Cache;
            String key = GetCacheKey(sessionID, itemID);

            return RemoveFromHttpContextCache(cache, key);
        }

        internal static Boolean RemoveFromHttpContextCache(Cache cache, String key)
        {
            Object obj = cache.Remove(key);
            // The removal is flagged in the request's Items even when no entry existed. The return
            // value tells whether an entry was actually removed.
            HttpContext.Current.Items[key + CacheRemovedPostfix] = true;

            return (obj != null);
        }

        internal static void SetCacheInitializing()
        {
            // Outside a request this does nothing.
            if (HttpContext.Current == null) return;
            HttpContext.Current.Items[CacheInitializing] = true;
        }
        internal static void UpdateCacheInfo(DataTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            DataTableCache.InitCacheInfo(table);
        }

        internal static void UpdateTableInfo(DataTable table)
        {
            // Does nothing for a null table, a table without a name, or a request without a
            // session. HttpContext.Current must still exist for the session check.
            if (table == null || HttpContext.Current.Session == null || String.IsNullOrEmpty(table.TableName)) return;
            DataTableCache.DealCacheTable(table, table.TableName);
        }

        internal static void UpdateTableCache(String itemID, DataTable table)
        {
            // With NormalCacheManager the table is not stored. With any other provider it is added
            // under the current session.
            if (cacheProvider is NormalCacheManager) return;

				SessionCacheManager.Add(SessionID, itemID, table);
        }
        
    }
}
