namespace Galbenia.Web.Script
{
    using System;
    using System.Data;

    /// <summary>
    /// SpPagerDataSource抽象基类
    /// </summary>
    [Serializable]
    public abstract class SpPagerDataSourceBase : CustomDbPagerDataSource, IPagerDataSourceGetQueryParams
    {
        /// <summary>
        /// sumCache and itemCount are filled together by one DoSum call. itemCount is only
        /// meaningful once sumCache has been loaded.
        /// </summary>
        private IHashObject sumCache;
        private int itemCount = 0;

        /// <summary>
        /// 执行Sum方法
        /// </summary>
        /// <param name="dbHelper"></param>
        /// <param name="itemCount">要返回的数据数量</param>
        /// <returns></returns>
        protected abstract IHashObject DoSum(DbHelper dbHelper, out int itemCount);

        /// <summary>
        /// 执行Query方法
        /// </summary>
        /// <param name="dbHelper"></param>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        protected abstract DataTable DoQuery(DbHelper dbHelper, int first, int count);

        /// <summary>
        /// 返回查询参数
        /// </summary>
        /// <returns></returns>
        public abstract object GetQueryParams();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connectionString">要连接的数据库</param>
        protected SpPagerDataSourceBase(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// 取得数据合计。
        /// </summary>
        /// <returns></returns>
        protected IHashObject GetSumData()
        {
            // DoSum runs at most once until the cache is cleared. If DoSum returns null, it runs
            // again on every call.
            if (sumCache == null)
            {
                // The helper is disposed before the totals are returned, so DoSum must not hand
                // back anything that still needs the connection.
                using (DbHelper db = CreateDbHelper())
                {
                    sumCache = DoSum(db, out itemCount);
                }
            }
            return sumCache;
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        public override void InvalidateCache()
        {
            // itemCount is left as it is. The next GetItemCount reloads it together with the sums.
            this.sumCache = null;
        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="queryParams"></param>
        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            // New parameters change the totals, so the cached sums are dropped after the base
            // call.
            this.sumCache = null;
        }

        /// <summary>
        /// 返回数据总数
        /// </summary>
        /// <returns></returns>
        public override int GetItemCount()
        {
            // Called only for its side effect of loading itemCount.
            GetSumData();
            return itemCount;
        }

        /// <summary>
        /// 执行查询
        /// </summary>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override object GetItemList(int first, int count)
        {
            DataTable dt;
            using (DbHelper db = CreateDbHelper())
            {
                // Paging is left to DoQuery. Every row it returns is converted below.
                dt = InternalDoQuery(db, first, count);
            }
            // The table is read after the helper has been disposed, so it must already be fully
            // loaded.
            return DbHelper.DataTableToItemList(dt, 0, dt.Rows.Count);
        }

        /// <summary>
        /// 执行DoQuery方法
        /// </summary>
        /// <param name="dbHelper"></param>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        protected internal virtual DataTable InternalDoQuery(DbHelper dbHelper, int first, int count)
        {
            // Virtual hook so subclasses can wrap DoQuery without changing GetItemList.
            return DoQuery(dbHelper, first, count);
        }
    }

    /// <summary>
    /// SpPagerDataSource抽象类，带IHashObject
    /// </summary>
    [Serializable]
    public abstract class SpPagerDataSource : SpPagerDataSourceBase
    {
        /// <summary>
        /// HashObject对象，缺省为IHashObject
        /// </summary>
        protected IHashObject queryParams;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connectionString"></param>
        protected SpPagerDataSource(string connectionString)
            : base(connectionString)
        {
            // Starts with an empty HashObject so GetQueryParams returns an object before
            // SetQueryParams is first called.
            queryParams = new HashObject();
        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="queryParams"></param>
        /// <returns></returns>
        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            // The reference passed in is stored, so later changes made by the caller are seen
            // here.
            this.queryParams = queryParams;
        }

        /// <summary>
        /// 设置查询条件，调用此函数时，将会使缓存失效。
        /// </summary>
        /// <param name="filter"></param>
        public override void SetFilter(DataFilter filter)
        {
            base.SetFilter(filter);
            // A new filter changes the totals, so the cached sums are dropped.
            base.InvalidateCache();
        }

        /// <summary>
        /// 返回查询参数
        /// </summary>
        /// <returns></returns>
        public override object GetQueryParams()
        {
            return this.queryParams;
        }
    }

    /// <summary>
    /// SpPagerDataSource抽象类，带任意类型业务对象
    /// </summary>
    [Serializable]
    public abstract class SpPagerDataSource<T> : SpPagerDataSourceBase
         where T : new()
    {
        /// <summary>
        /// 业务对象
        /// </summary>
        protected T queryParams = default(T) != null ? default(T) : new T();

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connectionString">要连接的数据库</param>
        protected SpPagerDataSource(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// 设置查询参数，IHashObject对象将被转化为T类型业务对象，转化规则参见IHashObject.ConvertTo
        /// 如果T是系统类型，比如 int，此方法无效。
        /// </summary>
        /// <param name="queryParams"></param>
        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            // The converted object replaces the previous one instead of being merged into it.
            this.queryParams = this.ConvertToType<T>(queryParams);
        }

        /// <summary>
        /// 返回查询参数
        /// </summary>
        /// <returns></returns>
        public override object GetQueryParams()
        {
            return this.queryParams;
        }
    }
}
