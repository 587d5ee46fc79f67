namespace D9.Cache
{
    /// <summary>
    /// 空缓存：keeps nothing, so every read goes to the database.
    /// </summary>
    internal sealed class EmptyDataCache : IDataCache
    {
        public T GetData<T>()
        {
            return default(T);
        }

        public void SetData(object data)
        {
        }

        public void InvalidData()
        {
        }
    }
}
