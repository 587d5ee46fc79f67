/*
 * Turns a subclass's SQL into paged results. DoPrepare fills a SqlPagerParams with a select, an
 * order and a key. This class wraps them in paging SQL for MySQL, SQL Server 2000 or later SQL
 * Server, runs it on a fresh DbHelper, and shapes the rows according to whichever hook interface
 * the subclass implements. The item count and summary sums are cached together, with -1 and null
 * meaning unknown, and new query parameters or InvalidateCache clear both. DoSum may supply the
 * count and sums in one pass; otherwise the count comes from DoPrepareCount's SQL or from count(*)
 * over the prepared select.
 */
#region +-CodeDom/Galbenia/Script/SqlPagerDataSourceBase.cs-+
using System;

using System.Data;

namespace Galbenia.Web.Script
{
    [Serializable]
    public abstract class SqlPagerDataSourceBase : CustomDbPagerDataSource, IPagerDataSourceServerBinding, IPagerDataSourceSupportsShowAll, IPagerDataSourceGetQueryParams
    {
        /// <summary>
        /// -1 means not yet counted. GetItemCount runs queries only while the value is negative.
        /// </summary>
        private int itemCount = -1;
        private IHashObject sumCache = null;
        /// <summary>
        /// Server binding returns a DataTable or an IHashObjectList instead of an item list. It and
        /// showAll are NonSerialized, so both are false after deserialization.
        /// </summary>
        [NonSerialized]
        private bool serverBinding = false;
        [NonSerialized]
        private Boolean showAll = false;

        public abstract object GetQueryParams();
        
        protected abstract void DoPrepare(DbHelper dbHelper, SqlPagerParams pagerParams);

        protected SqlPagerDataSourceBase(String connectionString)
            : base(connectionString)
        {
        }
        public override void SetQueryParams(IHashObject queryParams)
        {
            base.SetQueryParams(queryParams);
            // New parameters can change the result set, so the cached count and sums are dropped.
            this.itemCount = -1;
            this.sumCache = null;
        }
        public override void InvalidateCache()
        {
            base.InvalidateCache();

            this.itemCount = -1;
            this.sumCache = null;
        }
        public string GetFilterClause(DbHelper dbHelper, string prefix = "")
        {
            if (this.Filter == null)
                return "";

            // Clears the cached count and sums whenever a filter is set, even one with no items.
            InvalidateCache();

            if (this.Filter.Items.Length == 0)
                return "";
            // With prefix " where " and one item, the result is " where " followed by the SQL text
            // from Filter.ToString(dbHelper).
            return String.Format("{0}{1}", prefix, Filter.ToString(dbHelper));
        }
        public override Int32 GetItemCount()
        {
            if (this.itemCount < 0)
            {
                using (DbHelper dbHelper = CreateDbHelper())
                {
                    // DoSum can return the count together with the sums. The base version leaves
                    // it at -1, which leads on to a count query.
                    this.sumCache = DoSum(dbHelper, out this.itemCount);

                    if (itemCount < 0)
                    {
                        SqlPagerParams pagerParams = new SqlPagerParams(0, 0);
                        // A subclass may put its own count SQL into SelectClause here. If it
                        // leaves SelectClause empty, the normal select is wrapped in count(*).
                        this.DoPrepareCount(dbHelper, pagerParams);

                        String sql = pagerParams.SelectClause;
                        if (String.IsNullOrEmpty(sql))
                        {
                            this.InternalPrepare(dbHelper, pagerParams);
                            // The derived table needs an alias, here __a, for the outer count to
                            // be valid SQL.
                            sql = "select count(*) from (" + pagerParams.SelectClause + ") __a";
                        }
                        this.itemCount = Convert.ToInt32(dbHelper.ExecuteScalerSQL(sql));
                    }                    
                }
            }
            return this.itemCount;
        }
        protected IHashObject GetSumData()
        {
            if (this.sumCache == null)
            {
                using (DbHelper dbHelper = CreateDbHelper())
                {
                    // Also overwrites itemCount with DoSum's count, so a DoSum that returns -1
                    // makes the next GetItemCount query again.
                    this.sumCache = DoSum(dbHelper, out itemCount);
                }
            }
            return this.sumCache;
        }
        protected virtual void DoPrepareCount(DbHelper dbHelper, SqlPagerParams pagerParams)
        {
        }
        protected virtual IHashObject DoSum(DbHelper dbHelper, out int itemCount)
        {
            itemCount = -1;
            return null;
        }
        void IPagerDataSourceServerBinding.SetServerBinding(Boolean value)
        {
            this.serverBinding = value;
        }
        void IPagerDataSourceServerBinding.SetShowAll(Boolean value)
        {
            this.showAll = value;
        }

        /// <summary>
        /// Checks what DoPrepare produced. At least one of SelectClause and LimitSelectClause must
        /// be set. On SQL Server 2000 a PrimaryField is also required, because that paging SQL
        /// excludes earlier rows with not in on that field.
        /// </summary>
        private void InternalPrepare(DbHelper dbHelper, SqlPagerParams pagerParams)
        {
            this.DoPrepare(dbHelper, pagerParams);
            if (String.IsNullOrEmpty(pagerParams.SelectClause) && String.IsNullOrEmpty(pagerParams.LimitSelectClause))
                throw new MissingAttributeException("SelectClause");

            if (dbHelper.DbType == Galbenia.Web.Script.DbType.Sql2000 && String.IsNullOrEmpty(pagerParams.PrimaryField))
                throw new MissingAttributeException("PrimaryField");
        }
        public override Object GetItemList(Int32 first, Int32 count)
        {
            using (DbHelper dbHelper = CreateDbHelper())
            {
                SqlPagerParams pagerParams = new SqlPagerParams(first, count);
                InternalPrepare(dbHelper, pagerParams);
                // With partial refresh the plain select becomes the final SQL, so InternalLimitSql
                // adds no paging or order to it.
                if (this.IsPartialRefresh && String.IsNullOrEmpty(pagerParams.LimitSelectClause))
                {
                    pagerParams.LimitSelectClause = pagerParams.SelectClause;
                }
                String sql = this.InternalLimitSql(first, count, dbHelper, pagerParams);
                // The tree-grid loader is checked before ISqlPagerDataAfterLoad, and both before
                // the default select path.
                if (this is ITreeGridDataLoad)
                {
                    return ((ITreeGridDataLoad)this).DoPrepareData(dbHelper, pagerParams, sql);
                }
                else if (this is ISqlPagerDataAfterLoad)
                {
                    return GetPagerDataAfterLoad(dbHelper, pagerParams, sql, count);
                }
                else
                {
                    return GetPagerDataAfterSelect(dbHelper, pagerParams, sql);
                }
            }
        }
        /// <summary>
        /// A subclass's LimitSelectClause is used as it is, with no order or paging added.
        /// </summary>
        private String InternalLimitSql(Int32 first, Int32 count, DbHelper dbHelper, SqlPagerParams pagerParams)
        {
            String sql = pagerParams.LimitSelectClause;
            if (!String.IsNullOrEmpty(sql))
                return sql;

            if (dbHelper.DbType == DbType.MySql)
            {
                // Mysql语法，最简单
                String orderClause = pagerParams.OrderClause;
                if (orderClause != null && !orderClause.StartsWith(" "))
                {
                    orderClause = ' ' + orderClause;
                }
                sql = pagerParams.SelectClause + orderClause;
                // With first 20 and count 10, this appends limit 20,10, which returns rows 21 to
                // 30. Show-all or a negative count leaves the query unlimited.
                if (!showAll && count >= 0)
                {
                    sql = sql + " limit " + first + ',' + count;
                }
            }
            else if (dbHelper.DbType == DbType.Sql2000)
            {
                if (showAll || count < 0)
                {
                    throw new NotImplementedException();
                }
                // With first 20 and count 10, this takes the top 30 rows in order, then drops
                // those whose PrimaryField is among the top 20, leaving rows 21 to 30. Show-all
                // and negative counts throw here.
                Int32 end = first + count;

                sql = "select * from   (select top " + end + " * from (\r\n"
                    + pagerParams.SelectClause + "\r\n) __end " + pagerParams.OrderClause + ") __result\r\n";
                if (first > 0)
                {
                    sql = sql + " where " + pagerParams.PrimaryField + " not in    (select top "
                        + first + " " + pagerParams.PrimaryField + " from (\r\n" + pagerParams.SelectClause + "\r\n) __start "
                        + pagerParams.OrderClause + ")" + pagerParams.OrderClause;
                }

            }
            else if (dbHelper.DbType == DbType.SqlServer)
            {
                // SQL Server 2005 and later number the rows in the order clause's order (any order
                // when there is none) and keep those after first, up to count of them.
                String orderClause = String.IsNullOrEmpty(pagerParams.OrderClause) ? "order by (select 0)" : pagerParams.OrderClause;
                // Show-all skips row numbering and runs the select with its order clause
                // unchanged.
                if (showAll || count < 0)
                {
                    sql = pagerParams.SelectClause + "\r\n" + pagerParams.OrderClause;
                }
                else
                {
                    // With first 20 and count 10, this keeps __rowno 21 to 30, returned in
                    // row-number order.
                    sql = "select * from (select row_number() over (" + orderClause + ") __rowno, __src.* from (\r\n"
                        + pagerParams.SelectClause + "\r\n) __src) __result where __rowno > " + first
                        + " and __rowno <= " + (first + count) + " order by __rowno";
                }
            }
            else
            {
                // Any other DbType has no paging SQL and fails here.
                throw new InvalidOperationException();
            }
            return sql;
        }

        private Object GetPagerDataAfterSelect(DbHelper dbHelper, SqlPagerParams pagerParams, String sql)
        {
            // The plain item list is used only when neither server binding nor an AfterSelect hook
            // needs the rows as an IHashObjectList.
            if (!this.serverBinding && !(this is ISqlPagerDataAfterSelect))
            {
                return dbHelper.ExecuteItemList(sql);
            }
            else
            {
                IHashObjectList list = dbHelper.Select(sql);
                if (this is ISqlPagerDataAfterSelect)
                {
                    ((ISqlPagerDataAfterSelect)this).AfterSelect(dbHelper, pagerParams, list);
                }
                return list;
            }
        }
        private Object GetPagerDataAfterLoad(DbHelper dbHelper, SqlPagerParams pagerParams, String sql, Int32 count)
        {
            DataTable table = dbHelper.ExecuteSQL(sql);
            ((ISqlPagerDataAfterLoad)this).AfterLoad(dbHelper, pagerParams, table);


            // A negative count means the whole table is converted.
            if (count < 0)
                count = table.Rows.Count;

            if (this.serverBinding)
            {
                return table;
            }
            else
            {
                // The SQL has already limited the rows, so conversion starts at row 0 of the
                // table.
                return DbHelper.DataTableToItemList(table, 0, count);
            }
        }
    }
}
#endregion -CodeDom/Galbenia/Script/SqlPagerDataSourceBase.cs-
