/*
 * Stores session-scoped cache items in memcached. Each item is keyed by session and item ID
 * through SessionCacheManager.GetCacheKey, so Add, Get and Remove agree on the same key. Items
 * expire after the period given by SessionCacheManager.GetValidFor. Clearing one session goes
 * through a SessionCacheList built from the session ID, which is handed Remove as its callback,
 * while ClearAll empties the whole memcached store.
 */
namespace Galbenia.Web.Script {
    using System;
    using System.Collections.Generic;
    using System.Web.Caching;
    using Galbenia.Logging;
    using Galbenia.Web.Script.Internal;
    using System.Collections.Concurrent;

    /// <summary>
    /// 缓存管理类。动态生成的程序都需要缓存。
    /// </summary>
	class MemcacheManager : CacheStoreBase, ICacheProvider
	{
        private Enyim.Caching.MemcachedClient memcached;
        public MemcacheManager(bool isDebugging) : base(isDebugging)
        {
            this.isDebugging = isDebugging;
            this.memcached = MemcachedClient.CreateMemcached();
        }
        #region ICacheProvider 成员

        public void Add(string sessionID, string itemID, object data)
        {
            string cacheKey = SessionCacheManager.GetCacheKey(sessionID, itemID);            
            // StoreMode.Set overwrites any existing value under the same key instead of failing.
            memcached.Store(Enyim.Caching.Memcached.StoreMode.Set, cacheKey, data,
                SessionCacheManager.GetValidFor());
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        public void Clear(string sessionID)
        {
            //为防止BUG，先获取列表
            new SessionCacheList(sessionID, isDebugging).Clear(RemoveInternal);
        }
        /// <summary>
    	/// 移除所有缓存，针对重启程序时需要刷新所有缓存？
    	/// </summary>
    	public void ClearAll()
        {
            // FlushAll discards every item on the connected memcached servers, including items
            // that belong to other sessions.
            memcached.FlushAll();
        }

        /// <summary>
        /// 从缓存中获取对象
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <param name="itemID">项目ID</param>
        /// <returns></returns>
        public object Get(string sessionID,string itemID)
        {
            string cacheKey = SessionCacheManager.GetCacheKey(sessionID, itemID);
            return memcached.Get(cacheKey);
        }

        /// <summary>
        /// 移除缓存
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <param name="itemID">项目ID</param>
        public void Remove(string sessionID, string itemID)
        {           
            // Removal failures are only reported through DebugInfo, so a failed delete leaves the
            // item in place until it expires.
            try
            {
                string cacheKey = SessionCacheManager.GetCacheKey(sessionID, itemID);
                memcached.Remove(cacheKey);
            }
            catch (System.Exception ex)
            {
                DebugInfo(ex.ToString());
            }
        }

        /// <summary>
        /// Passed as a delegate to SessionCacheList.Clear; it only forwards to Remove.
        /// </summary>
        private void RemoveInternal(string sessionID, string itemID)
        {
            Remove(sessionID, itemID);
        }
		#endregion
    }
}
