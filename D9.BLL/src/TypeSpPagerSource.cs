/*
 * Pager data sources that turn the requested row window into PageNo and PageSize parameters and
 * hand them to a business-layer callback that opens its own connection. DoQuery builds the
 * parameters (page, order clause, reporting flag), calls the list callback and keeps its table.
 * DoSum then reads the total from that kept table through PagerRowCount and, when there are rows,
 * asks the optional sum callback with the same parameters. PagerRowCount reads the total from the
 * rowcount column of the first row, falling back to the page's own row count.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.BLL
{
    /// <summary>
    /// 基础资料的分页数据源：每一页都回调业务层的查询方法（业务层自己打开连接）
    /// </summary>
    [Serializable]
    public class TypeSpPagerSource : SpPagerDataSource
    {
        /// <summary>
        /// 列表查询回调
        /// </summary>
        private QueryTypeFun<IResultData> queryTable;

        /// <summary>
        /// 合计查询回调
        /// </summary>
        private QueryTypeFun<IHashObject> sumTable;

        /// <summary>
        /// 最近一次查询的结果
        /// </summary>
        private DataTable table;

        public TypeSpPagerSource(object param, QueryTypeFun<IResultData> fquery)
            : this(param, fquery, null)
        { }

        public TypeSpPagerSource(object param, QueryTypeFun<IResultData> fquery, QueryTypeFun<IHashObject> fSum)
            : base(SessionManager.ConnectionString)
        {
            // These defaults ask for the first page of 15 rows without stopped items, and param is
            // copied in after them.
            this.queryParams["ParID"] = 1;
            this.queryParams["PageNo"] = 1;
            this.queryParams["PageSize"] = 15;
            this.queryParams["showStopped"] = false;//是否显示停用项
            // Any param that is not an IHashObject is ignored.
            IHashObject hash = param as IHashObject;
            if (hash != null)
            {
                hash.CopyTo(this.queryParams);
            }
            this.queryTable = fquery;
            this.sumTable = fSum;
        }

        /// <summary>
        /// 查询显示的数据
        /// </summary>
        protected override DataTable DoQuery(DbHelper dbHelper, int first, int count)
        {
            // Example: first = 30, count = 15 gives Ceiling(31 / 15) = 3; first = 0 gives page 1;
            // a count of 0 or less keeps page 1.
            int pageNo = 1;
            if (count > 0)
            {
                //第一个序号除以每页条数 = 此时的页码
                pageNo = (int)Math.Ceiling((first + 1) / (decimal)count);
            }

            string orderClause = this.GetOrderClause();
            if (!string.IsNullOrWhiteSpace(orderClause))
            {
                // The callback gets the clause without the lower-case text "order by".
                this.queryParams["OrderClause"] = orderClause.Replace("order by", string.Empty);
            }

            // A report asks for a single page big enough for all rows and tells the callback so
            // through IsReporting.
            if (this.IsReporting)
            {
                this.queryParams["PageNo"] = 1;
                this.queryParams["PageSize"] = 9999999;
                this.queryParams["IsReporting"] = 1;
            }
            else
            {
                this.queryParams["PageNo"] = pageNo;
                this.queryParams["PageSize"] = count;
                this.queryParams["IsReporting"] = 0;
            }

            // queryTable must be set; dbHelper is not passed because the callback opens its own
            // connection.
            IResultData result = queryTable(this.queryParams);
            // No result, or a result whose Data is not a DataTable, gives an empty table.
            table = (result == null ? null : result.Data as DataTable) ?? new DataTable();
            return table;
        }

        /// <summary>
        /// 总条数与汇总数据
        /// </summary>
        protected override IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = PagerRowCount.Of(table);
            // The sum callback is skipped when there is none or the last query gave no rows; it
            // receives the same queryParams, page settings included.
            if (sumTable == null || itemCount == 0)
            {
                return new HashObject();
            }
            return sumTable(this.queryParams) ?? new HashObject();
        }
    }

    /// <summary>
    /// 分页存储过程返回的总条数
    /// </summary>
    internal static class PagerRowCount
    {
        /// <summary>
        /// 存储过程在每行的 rowcount 列里带回总条数；没有这一列时就是本页的行数
        /// </summary>
        public static int Of(DataTable table)
        {
            // A null or empty table has no rows, so the total is 0.
            if (table == null || table.Rows.Count == 0)
            {
                return 0;
            }
            // Example: a page of 15 rows whose first rowcount is 42 gives 42; without the column,
            // or with DBNull there, it gives 15.
            if (table.Columns.Contains("rowcount") && table.Rows[0]["rowcount"] != DBNull.Value)
            {
                return Convert.ToInt32(table.Rows[0]["rowcount"]);
            }
            return table.Rows.Count;
        }
    }
}
