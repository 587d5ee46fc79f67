/*
 * Exercises the cache layer through CacheManager and MemcacheManager. Http2 caches for the same
 * database name share a value, and file caches return stored data as the requested type until
 * invalidated. The memcached session manager keeps a newly added item, and a disabled cache stores
 * nothing. EnableCache is global, so the last test turns caching back on in finally.
 */
using System.Collections.Generic;
using D9.Cache;
using Galbenia.Web.Script;
using Xunit;

namespace D9.Tests.Layers
{
    public class CacheManagerTests
    {
        [Fact]
        public void CachesOfOneDatabaseShareTheValueAndOtherDatabasesDoNot()
        {
            CacheManager.CreateCache(CacheType.Http2, "ZT_A", "menu", "data").SetData("menu of A");

            // Database names that differ only in case read the same value, so the database part of
            // the key is matched without case. A different database name gets null.
            Assert.Equal("menu of A", CacheManager.CreateCache(CacheType.Http2, "zt_a", "menu", "data").GetData<string>());
            Assert.Null(CacheManager.CreateCache(CacheType.Http2, "ZT_B", "menu", "data").GetData<string>());
        }

        [Fact]
        public void FileCacheIsReadBackAsTheAskedTypeUntilInvalidated()
        {
            var rules = new Dictionary<string, int> { { "SeqStart", 1 }, { "SeqEnd", 6 } };
            CacheManager.CreateCache(CacheType.File, "ZT_F", "ss_bRule", "set").SetData(rules);

            IDataCache again = CacheManager.CreateCache(CacheType.File, "ZT_F", "ss_bRule", "set");
            Assert.Equal(6, again.GetData<Dictionary<string, int>>()["SeqEnd"]);

            // InvalidData on this instance also removes the entry for a cache created afresh with
            // the same database, name and kind.
            again.InvalidData();
            Assert.Null(CacheManager.CreateCache(CacheType.File, "ZT_F", "ss_bRule", "set").GetData<Dictionary<string, int>>());
        }

        /// <summary>
        /// The session cache on memcached (SessionCache.UseExternalCache): an item added for a key
        /// that is not cached yet is read back.
        /// </summary>
        [Fact]
        public void SessionCacheOnMemcachedKeepsANewItem()
        {
            var cache = new MemcacheManager(false);

            cache.Add("S1", "saleGrid", "rows of S1");

            Assert.Equal("rows of S1", cache.Get("S1", "saleGrid"));
        }

        [Fact]
        public void DisabledCachingKeepsNothing()
        {
            // Caching is turned back on in finally so that the other tests in this class, which
            // store and read values, are not run with caching off.
            CacheManager.EnableCache(false, true);
            try
            {
                IDataCache cache = CacheManager.CreateCache(CacheType.Http2, "ZT_D", "os", "config");
                cache.SetData("config");
                Assert.Null(cache.GetData<string>());
            }
            finally
            {
                CacheManager.EnableCache(true, true);
            }
        }
    }
}
