namespace D9.Cache
{
    /// <summary>
    /// 缓存对象
    /// One cached value, named by its profile (mostly the database), name and group.
    /// </summary>
    public interface IDataCache
    {
        /// <summary>
        /// The cached value, or default(T) when nothing is cached or the value is not a T.
        /// </summary>
        T GetData<T>();

        /// <summary>
        /// 写入缓存
        /// </summary>
        void SetData(object data);

        /// <summary>
        /// 使缓存失效
        /// </summary>
        void InvalidData();
    }
}
