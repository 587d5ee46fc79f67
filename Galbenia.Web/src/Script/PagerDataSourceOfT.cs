using System;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 分页数据源类
    /// </summary>
    /// <typeparam name="T">The type of query params object.</typeparam>
    [Serializable]
    public abstract class PagerDataSource<T> : PagerDataSource, IPagerDataSourceGetQueryParams where T : new()
    {
        /// <summary>
        /// ctor
        /// </summary>
        protected PagerDataSource()
        {
            // The new() constraint lets a fresh T exist at once, so GetQueryParams never returns
            // null before SetQueryParams is called.
            queryParams = new T();
        }
        
        object IPagerDataSourceGetQueryParams.GetQueryParams()
        {
            return queryParams;
        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="queryParams">查询参数hash</param>
        public override void SetQueryParams(IHashObject queryParams)
        {
            // Replaces the whole object rather than merging, so values not present in the hash are
            // lost.
            this.queryParams = ConvertToType<T>(queryParams);
        }

        /// <summary>
        /// 查询参数
        /// </summary>
        protected T queryParams;
    }
}
