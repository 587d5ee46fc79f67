/*
 * A pager data source whose callback runs each page query with the data source's own DbHelper.
 * DoQuery turns the requested row window into PageNo and PageSize, calls the callback and keeps
 * its table. DoSum reads the total from that kept table through PagerRowCount and returns no sums.
 */
using System;
using System.Data;
using Galbenia.Web.Script;

namespace D9.BLL
{
    /// <summary>
    /// 分页数据源：每一页都用数据源自己的 DbHelper 回调查询（一般是分页存储过程）
    /// </summary>
    [Serializable]
    public class TypeSpPagerSourceData : SpPagerDataSource
    {
        /// <summary>
        /// 列表查询回调
        /// </summary>
        private QueryFun<DataTable> queryTable;

        /// <summary>
        /// 最近一次查询的结果
        /// </summary>
        private DataTable table;

        public TypeSpPagerSourceData(IHashObject param, QueryFun<DataTable> fquery)
            : base(SessionManager.ConnectionString)
        {
            // Defaults for the first page of 15 rows; the values in param are copied in after
            // them.
            this.queryParams["ParID"] = 1;
            this.queryParams["PageNo"] = 1;
            this.queryParams["PageSize"] = 15;
            if (param != null)
            {
                param.CopyTo(this.queryParams);
            }
            this.queryTable = fquery;
        }

        /// <summary>
        /// 查询显示的数据
        /// </summary>
        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            // A report fetches everything as one page of up to 9999999 rows.
            if (this.IsReporting)
            {
                this.queryParams["PageNo"] = 1;
                this.queryParams["PageSize"] = 9999999;
            }
            else
            {
                // Example: first = 45, count = 15 gives Ceiling(46 / 15) = 4; a count of 0 or less
                // gives page 1.
                this.queryParams["PageNo"] = count > 0 ? (int)Math.Ceiling((first + 1) / (decimal)count) : 1;
                this.queryParams["PageSize"] = count;
            }
            // A null table from the callback becomes an empty one, so DoSum then counts 0.
            table = queryTable(this.queryParams, dbHelper) ?? new DataTable();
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
