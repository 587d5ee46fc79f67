using System;
using System.Runtime.Caching;

namespace D9.Cache
{
    /// <summary>
    /// 内存缓存：the value in the process's memory cache, dropped when it has not been read for
    /// the sliding time.
    /// </summary>
    internal sealed class MemoryDataCache : IDataCache
    {
        private readonly string key;
        private readonly TimeSpan slidingExpiration;

        public MemoryDataCache(string key, TimeSpan slidingExpiration)
        {
            this.key = key;
            this.slidingExpiration = slidingExpiration;
        }

        public T GetData<T>()
        {
            object data = MemoryCache.Default.Get(key);
            return data is T ? (T)data : default(T);
        }

        public void SetData(object data)
        {
            if (data == null)
            {
                InvalidData();
                return;
            }
            MemoryCache.Default.Set(key, data, new CacheItemPolicy { SlidingExpiration = slidingExpiration });
        }

        public void InvalidData()
        {
            MemoryCache.Default.Remove(key);
        }
    }
}
