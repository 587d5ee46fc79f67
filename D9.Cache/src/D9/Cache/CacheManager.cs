using System;
using System.Configuration;
using System.IO;

namespace D9.Cache
{
    /// <summary>
    /// 缓存管理
    /// Hands out the caches. Two caches with the same type, profile, name and group share their
    /// value, across instances and requests.
    /// </summary>
    public static class CacheManager
    {
        private static volatile bool enabled = true;
        private static volatile bool fileEnabled = true;

        /// <summary>
        /// 启用缓存
        /// </summary>
        /// <param name="enable">false: every cache made afterwards holds nothing</param>
        /// <param name="enableFile">false: File caches made afterwards are held in process memory
        /// instead of on disk</param>
        public static void EnableCache(bool enable, bool enableFile)
        {
            enabled = enable;
            fileEnabled = enableFile;
        }

        /// <summary>
        /// 创建缓存对象
        /// </summary>
        /// <param name="cacheType">where the value is kept</param>
        /// <param name="profile">缓存配置名，一般为数据库名</param>
        /// <param name="name">缓存名</param>
        /// <param name="group">缓存组</param>
        public static IDataCache CreateCache(CacheType cacheType, string profile, string name, string group)
        {
            if (!enabled || cacheType == CacheType.EmptyCache)
            {
                return new EmptyDataCache();
            }
            string key = BuildKey(cacheType, profile, name, group);
            if (cacheType == CacheType.File && fileEnabled)
            {
                return new FileDataCache(Path.Combine(GetCacheDirectory(), FileDataCache.FileNameOf(key)));
            }
            return new MemoryDataCache(key, GetSlidingExpiration());
        }

        /// <summary>
        /// The key of a cached value: type, profile, name and group, the profile without case
        /// (database names are compared so).
        /// </summary>
        internal static string BuildKey(CacheType cacheType, string profile, string name, string group)
        {
            return string.Format("D9Cache|{0}|{1}|{2}|{3}", cacheType, (profile ?? string.Empty).ToLowerInvariant(), name ?? string.Empty, group ?? string.Empty);
        }

        /// <summary>
        /// How long a value in memory lives without being read: appSettings
        /// "D9.Cache.SlidingMinutes", 20 minutes when missing.
        /// </summary>
        private static TimeSpan GetSlidingExpiration()
        {
            double minutes;
            string value = ConfigurationManager.AppSettings["D9.Cache.SlidingMinutes"];
            if (string.IsNullOrWhiteSpace(value) || !double.TryParse(value, out minutes) || minutes <= 0)
            {
                minutes = 20;
            }
            return TimeSpan.FromMinutes(minutes);
        }

        /// <summary>
        /// The files of File caches: appSettings "D9.Cache.FilePath", else App_Data/D9Cache of the
        /// site.
        /// </summary>
        private static string GetCacheDirectory()
        {
            string path = ConfigurationManager.AppSettings["D9.Cache.FilePath"];
            if (string.IsNullOrWhiteSpace(path))
            {
                // the application base of a site's domain is the site root
                path = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data"), "D9Cache");
            }
            return path;
        }
    }
}
