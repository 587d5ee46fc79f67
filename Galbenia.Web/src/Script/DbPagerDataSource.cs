/*
 * Extends the in-memory pager source with stored query parameters and a subtotal mode. After the
 * base loads and caches the table, GetQueryData checks the state. In Subtotal mode a table without
 * the __subtotal column is regrouped by groupFields, and a subtotal row is appended after each
 * innermost group. The result then replaces the cached table. CancelSubtotal removes the marked
 * rows and the column and caches the table again.
 */
namespace Galbenia.Web.Script
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Collections.Generic;

	using Galbenia.Common;
	using Galbenia.Logging;
	using Galbenia.Web.Common;
	using Galbenia.Web.Script;

	/// <summary>
	/// <para>
	/// DataTable不进行序列化到Session,而是保存在内存中
	/// </para>
	/// </summary>
	[Serializable]
	public abstract class DbPagerDataSource : DbPagerDataSourceBase
	{
		#region IPagerDataSourceGetQueryParams 成员
		protected IHashObject queryParams;
		#endregion
		protected DbPagerDataSource(string connectionString)
			: base(connectionString)
        {
			queryParams = new HashObject();

			this.PagerDataSourceState = PagerDataSourceState.Normal;
		}

		public override void SetQueryParams(IHashObject queryParams)
		{
			base.SetQueryParams(queryParams);
			this.queryParams = queryParams;
		}

		protected internal override DataTable GetQueryData()
		{
			DataTable queryCache = base.GetQueryData();

			// Conversion runs once per cached table: the __subtotal column it adds is the sign
			// that the table is already grouped.
			if (this.PagerDataSourceState == PagerDataSourceState.Subtotal && !queryCache.Columns.Contains("__subtotal"))
			{
				queryCache = ConvertToSubtotalByGroups(queryCache, this.groupFields, this.subtotalFields);
				CacheDataTable(queryCache);
			}
			return queryCache;
		}

		protected internal override void CancelSubtotal()
		{
			base.CancelSubtotal();

			DataTable table = this.GetQueryData();
			if (table.Columns.Contains("__subtotal"))
			{
				// Walks backwards so RemoveAt does not shift rows not yet checked; any row with a
				// non-empty __subtotal value is a generated subtotal row.
				for (int i = table.Rows.Count - 1; i >= 0; i--)
				{
					if (!String.IsNullOrEmpty(table.Rows[i]["__subtotal"].ToString()))
					{
						table.Rows.RemoveAt(i);
					}
				}
				table.Columns.Remove("__subtotal");
			}

			CacheDataTable(table);
		}

		/// <summary>
		/// 返回查询DB得到的参数。
		/// </summary>
		public override object GetQueryParams()
		{
			return queryParams;
		}

		protected DataTable ConvertToSubtotalByGroups(DataTable table, List<string> groupFields, List<string> subtotalFields)
		{
			// Nothing to group or sum returns the table as is, without the marker column, so
			// GetQueryData will attempt the conversion again on its next call.
			if (groupFields == null || groupFields.Count == 0 || subtotalFields == null || subtotalFields.Count == 0)
			{
				return table;
			}
			DataTable newTable = new DataTable();
			// The marker column is added to the source table first so each source row's ItemArray
			// matches the new table's column count and order.
			table.Columns.Add("__subtotal");
			foreach (DataColumn column in table.Columns)
			{
				DataColumn newColumn = new DataColumn();
				newColumn.DataType = column.DataType;
				newColumn.Caption = column.Caption;
				newColumn.ColumnName = column.ColumnName;
				newTable.Columns.Add(newColumn);
			}

			DataRow[] rows = new DataRow[table.Rows.Count];
			table.Rows.CopyTo(rows, 0);
			List<DataRow>[] groupRows = GroupByFields(rows, groupFields, subtotalFields, groupFields[0]);
			foreach (List<DataRow> groupRowList in groupRows)
			{
                foreach (DataRow row in groupRowList)
                {
                    var newRow = newTable.NewRow();
                    newRow.ItemArray = row.ItemArray;
                    newTable.Rows.Add(newRow);
                }
			}
			return newTable;
		}

		private List<DataRow>[] GroupByFields(DataRow[] rows, List<string> groupFields, List<string> subtotalFields, string firstGroupField)
		{
			// Each level takes the first remaining group field, and the recursive calls below get
			// their own copies of the rest; e.g. [Region, City] gives one leaf group per Region
			// and City pair.
			string groupField = groupFields[0];
			groupFields.RemoveAt(0);

			Dictionary<string, List<DataRow>> arrangedRows = new Dictionary<string, List<DataRow>>();
			foreach (DataRow row in rows)
			{
				// Rows are bucketed by the text of the field value, so DBNull falls into the
				// empty-string group.
				string key = row[groupField] == null ? "" : row[groupField].ToString();

                List<DataRow> groupRows;
                if (!arrangedRows.TryGetValue(key, out groupRows))
                {
                    groupRows = new List<DataRow>();
                    arrangedRows.Add(key, groupRows);
                }
				groupRows.Add(row);
			}

            List<DataRow>[] rowGroups = new List<DataRow>[arrangedRows.Values.Count];
            arrangedRows.Values.CopyTo(rowGroups, 0);

            if (groupFields.Count != 0)
            {
                List<List<DataRow>> result = new List<List<DataRow>>();
                foreach (var rowGroup in rowGroups)
                {
                    var newGroupFields = new List<string>();
                    newGroupFields.AddRange(groupFields.ToArray());
                    result.AddRange(GroupByFields(rowGroup.ToArray(), newGroupFields, subtotalFields, firstGroupField));
                }
                return result.ToArray();
            }
            else
            {
                for (int i = rowGroups.Length - 1; i >= 0; i--)
                {
                    var rowGroup = rowGroups[i];
                    DataRow subtotalRow = rowGroup[0].Table.NewRow();
                    foreach (var row in rowGroup)
                    {
                        foreach (var field in subtotalFields)
                        {
                            decimal total;
                            // A fresh row's field is DBNull, whose empty text fails to parse and
                            // leaves total at 0; e.g. amounts 3 and 4.5 give 3, then 7.5, while
                            // DBNull source values add nothing.
                            decimal.TryParse(subtotalRow[field] == null ? "0" : subtotalRow[field].ToString(), out total);
                            subtotalRow[field] = total + (Convert.IsDBNull(row[field]) ? 0m : Convert.ToDecimal(row[field]));
                        }
                    }
                    // Labels the row in the outermost group field and flags it in __subtotal so
                    // CancelSubtotal can find and remove it.
                    subtotalRow[firstGroupField] = "小计：";
                    subtotalRow["__subtotal"] = 1;
                    rowGroup.Add(subtotalRow);
                }
                return rowGroups;
            }
		}
	}
}
