/*
 * A pager data source that runs no query itself: each DoQuery raises DoQuerying with the query
 * parameters and the DbHelper it was given, and keeps the table that comes back. DoSum reports
 * only the row count of that kept table and no sums, so its count depends on a DoQuery having run
 * before it.
 */
using System;
using System.Data;
using Galbenia.Web.Script;

namespace D9.BLL
{
    /// <summary>
    /// 分页数据源：查询由订阅 DoQuerying 的一方用数据源的 DbHelper 执行
    /// </summary>
    [Serializable]
    public class TypeDbPagerDataSource : SpPagerDataSource
    {
        /// <summary>
        /// 查询数据时触发，返回本次显示的数据
        /// </summary>
        public event DbPagerDataSourceEventHandler DoQuerying;

        /// <summary>
        /// 最近一次查询的结果
        /// </summary>
        private DataTable table;

        public TypeDbPagerDataSource(string connectionString)
            : this(connectionString, null)
        { }

        public TypeDbPagerDataSource(string connectionString, IHashObject param)
            : base(connectionString)
        {
            // Parameters given at construction go into queryParams, which every later DoQuerying
            // call receives.
            if (param != null)
            {
                param.CopyTo(this.queryParams);
            }
        }

        /// <summary>
        /// 查询显示的数据
        /// </summary>
        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            // Cleared first so that a query with no subscriber does not leave the previous page's
            // table behind for DoSum.
            table = null;
            if (DoQuerying != null)
            {
                DbPagerDataSourceEventArgs e = new DbPagerDataSourceEventArgs();
                e.QueryParams = this.queryParams;
                e.Dbhelper = dbHelper;
                // With several subscribers, the multicast delegate returns only the last handler's
                // table.
                table = DoQuerying(e);
            }
            // A null result becomes an empty table, so callers never get null and DoSum counts 0.
            if (table == null)
            {
                table = new DataTable();
            }
            return table;
        }

        /// <summary>
        /// 总条数
        /// </summary>
        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = PagerRowCount.Of(table);
            return new HashObject();
        }
    }
}
