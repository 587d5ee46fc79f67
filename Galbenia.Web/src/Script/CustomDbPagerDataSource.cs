/*
 * Adds database access to the pager data source. It keeps a connection string and a column-name
 * case option and creates DbHelper instances set for selecting. It also turns the inherited Orders
 * and Filter into text. The ordering logic produces either a SQL order by clause or a DataView
 * sort string, with an optional map that renames columns. The filter logic builds a DataView row
 * filter from the valid filter items and can join it to the table's current filter.
 */
#region +-CodeDom/Galbenia/Script/CustomDbPagerDataSource.cs-+
using System;
using System.Collections;
using System.Collections.Generic;

using System.Data;

namespace Galbenia.Web.Script
{
    [Serializable]
    public abstract class CustomDbPagerDataSource : PagerDataSource
    {
        private String connectionString = null;
        /// <summary>
        /// Starts from the Settings default and takes effect for every DbHelper created after it
        /// changes.
        /// </summary>
        private Boolean fieldNameIgnoreCase = Settings.DbPagerDataSourceDefaultFildNameIgnoreCase;

        protected CustomDbPagerDataSource(String connectionString)
        {
            this.connectionString = connectionString;
        }
        /// <summary>
        /// Each call builds a new DbHelper from the current settings. The caller owns it, and
        /// SqlPagerDataSourceBase disposes it with using.
        /// </summary>
        protected DbHelper CreateDbHelper()
        {
            return new DbHelper(ConnectionString, FieldNameIgnoreCase) { IsSelecting = true };
        }

        /// <summary>
        /// Orders name ascending and date descending, with orderMap mapping date to created, give "
        /// order by " + name + "," + created + " desc", each name passed through
        /// SqlHelper.FilterField. With isSql false the prefix is left off, and null or empty orders
        /// give an empty string.
        /// </summary>
        internal static String GetOrderClause(Boolean isSql, DataOrder[] orders, IDictionary<String, String> orderMap)
        {
            if (orders == null || orders.Length == 0)
            {
                return String.Empty;
            }

            String orderClause = isSql ? " order by " : String.Empty;
            Boolean first = true;
            foreach (DataOrder order in orders)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    orderClause += ",";
                }
                String name = order.DataField;
                // A mapped name replaces the field name the order came with, so the sort can use a
                // different column name.
                if (orderMap != null && orderMap.ContainsKey(name))
                {
                    name = orderMap[name];
                }

                orderClause += SqlHelper.FilterField(name);
                if (!order.Ascending)
                {
                    orderClause += " desc";
                }
            }
            return orderClause;
        }
        protected String GetOrderClause()
        {
            return this.GetOrderClause(null);
        }
        protected String GetOrderClause(String defaultOrder)
        {
            return this.GetOrderClause(defaultOrder, null);
        }
        protected String GetOrderClause(String defaultOrder, IDictionary<String, String> orderMap)
        {
            String result = GetOrderClause(true, this.Orders, orderMap);
            // Falls back to defaultOrder, or to an empty string, when no orders are set.
            return !String.IsNullOrEmpty(result) ? result : (defaultOrder ?? String.Empty);
        }


        protected String GetDataViewSort()
        {
            return GetDataViewSort(null);
        }
        protected String GetDataViewSort(String defaultSort)
        {
            return GetDataViewSort(defaultSort, null);
        }
        protected String GetDataViewSort(String defaultSort, IDictionary<String, String> sortMap)
        {
            String result = GetOrderClause(false, this.Orders, sortMap);
            // Unlike GetOrderClause, this returns defaultSort itself, which may be null.
            return String.IsNullOrEmpty(result) ? defaultSort : result;
        }

        /// <summary>
        /// Valid items a = 1 and b = 2, with RowFilter c = 3 and Append set, give (c = 3) AND (a =
        /// 1) AND (b = 2). With no valid items the result is null. Append is dropped when there is
        /// nothing to add or the table has no filter yet.
        /// </summary>
        protected virtual String GetDataViewFilter(DataTable table)
        {
            String filterClause = null;

            Boolean append = false;

            if (this.Filter != null)
            {
                append = this.Filter.Append;

                foreach (DataFilterItem item in this.Filter.Items)
                {
                    if (!item.IsValid)
                    {
                        continue;
                    }
                    String itemClause = PrepareRowFilter(table, item);

                    if (filterClause != null)
                    {
                        filterClause += " AND ";
                    }
                    filterClause += "(" + itemClause + ")";
                }
            }

            if ((filterClause == null) || String.IsNullOrEmpty(table.DefaultView.RowFilter))
            {
                append = false;
            }
            return append ? ("(" + table.DefaultView.RowFilter + ") AND " + filterClause) : filterClause;
        }

        /// <summary>
        /// Applies both removals to the item's SqlExpr: one for fields in the null list and one for
        /// fields in the not-null list.
        /// </summary>
        private static String PrepareRowFilter(DataTable table, DataFilterItem item)
        {
            String rowFiltered = item.SqlExpr;

            rowFiltered = PrepareRowFilter(table, rowFiltered, item.NullFieldList, "Or {0} = ''");
            rowFiltered = PrepareRowFilter(table, rowFiltered, item.NotNullFieldList, "Or {0} <> ''");

            return rowFiltered;
        }
        /// <summary>
        /// For each listed field that is not a String column of the table, including fields the
        /// table lacks, this removes the exact text built from exceptFilterStr. For a field Price
        /// that text is Or Price = '', so empty-string comparisons stay only on string columns. The
        /// match is a plain text Replace, so it only works when the expression uses that exact
        /// spacing and casing.
        /// </summary>
        private static String PrepareRowFilter(DataTable table, String sqlExpr, IList fieldList, String exceptFilterStr)
        {
            if (fieldList != null)
            {
                foreach (String fieldName in fieldList)
                {
                    if (table.Columns.Contains(fieldName) && table.Columns[fieldName].DataType == typeof(String))
                    {
                        continue;
                    }
                    
                    sqlExpr = sqlExpr.Replace(String.Format(exceptFilterStr, fieldName), "");
                }
            }
            return sqlExpr;
        }
        public String ConnectionString
        {
            get
            {
                return this.connectionString;
            }
        }    
        public Boolean FieldNameIgnoreCase
        {
            get
            {
                return this.fieldNameIgnoreCase;
            }
            set
            {
                this.fieldNameIgnoreCase = value;
            }
        }
    }
}
#endregion -CodeDom/Galbenia/Script/CustomDbPagerDataSource.cs-
