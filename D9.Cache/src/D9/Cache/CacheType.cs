namespace D9.Cache
{
    /// <summary>
    /// 缓存类型
    /// Where a cache keeps its data. The numbers are those of the setting
    /// Grid.CustomConfig.CacheName.
    /// </summary>
    public enum CacheType
    {
        /// <summary>
        /// 不缓存
        /// </summary>
        EmptyCache = 0,
        /// <summary>
        /// 进程内存（应用程序缓存）
        /// </summary>
        Http2 = 1,
        /// <summary>
        /// 文件，重启后仍在
        /// </summary>
        File = 2,
        /// <summary>
        /// 按数据库分开的进程内存
        /// </summary>
        Database = 3,
        /// <summary>
        /// 分布式缓存；no memcached server is configured for this build, so it is held in process
        /// memory as well
        /// </summary>
        Memcached = 4
    }
}
