/*
 * Loads a pager's rows once through the subclass's DoQuery and keeps the DataTable in
 * SessionCacheManager under the session and pager id, or in a field when there is no session id.
 * Paging, counts, sorting, filtering and summaries all read that table's DefaultView. GetQueryData
 * is the entry point: on a miss it queries with a disposable DbHelper, runs an optional
 * IPagerDataAfterLoad hook, applies the view sort and row filter, then caches. SetQueryParams, and
 * SetOrders without memory sort, drop the cache so the next read queries again. SetFilter and
 * in-memory sorting change the cached view in place.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;

using System.Data;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script
{
	/// <summary>
	/// DataTable不进行序列化到Session,而是保存在内存中
	/// </summary>
	[Serializable]
	public abstract class DbPagerDataSourceBase : CustomDbPagerDataSource, IPagerDataCalcSummary,
		IPagerDataSourceGetQueryParams, IPagerDataSourceServerBinding, IPagerDataSourceSupportsShowAll, IMemoryPagerDataSource
	{
		/// <summary>void SetServerBinding(bool value);</summary>
		[NonSerialized]
		private bool serverBinding;
		/// <summary>
		/// Together with serverBinding, selects what GetItemList returns; like the table field it
		/// is not serialized, so it is false again after deserialization.
		/// </summary>
		[NonSerialized]
		private bool showAll;

		/// <summary>
		/// Holds the table only when SessionID is null, in place of the session cache.
		/// </summary>
		[NonSerialized]
		private DataTable queryCacheForTestOnly;

		protected abstract DataTable DoQuery(DbHelper dbHelper);

		public abstract object GetQueryParams();

		protected DbPagerDataSourceBase(string connectionString)
			: base(connectionString)
		{
		}

		protected internal virtual DataTable GetQueryData()
		{
			DataTable queryCache = this.QueryCache;
			if (queryCache == null)
			{
				DbHelper dbHelper = CreateDbHelper();
				using (dbHelper)
				{
					queryCache = this.InternalDoQuery(dbHelper);
					if (this is IPagerDataAfterLoad)
					{
						queryCache = (this as IPagerDataAfterLoad).AfterLoad(dbHelper, queryCache);
					}
					// The explicit view sort wins; GetQueryViewSort, empty by default, is the
					// fallback.
					if (UseMemorySort && queryCache != null && queryCache.Columns.Count > 0)
					{
						var querySort = GetDataViewSort();
						queryCache.DefaultView.Sort = !string.IsNullOrEmpty(querySort) ? querySort : GetQueryViewSort();
					}
					// A table without columns gets no sort or filter, since expressions that name
					// missing columns cannot be applied to its view.
					if (queryCache != null && queryCache.Columns.Count > 0)
					{
						string dataViewFilter = GetDataViewFilter(queryCache);
						queryCache.DefaultView.RowFilter = dataViewFilter;
					}
					CacheDataTable(queryCache);
				}
			}
			else if (this.Filter != null || this.Order != null)
			{
				// 强制为视图排序，方法很诡异，参加UpdateTableInfo注释
				SessionCacheManager.UpdateTableInfo(queryCache);
			}
			return queryCache;
		}

		protected internal void CacheDataTable(DataTable queryCache)
		{
			if (this.SessionID != null)
			{
				// The name SessionID_PagerId is the same key InvalidateCache uses for
				// DataTableCache, and stale table info under it is dropped after each store.
				queryCache.TableName = this.SessionID + "_" + this.PagerId;
				SessionCacheManager.Add(this.SessionID, this.PagerId, queryCache);
				DataTableCache.RemoveTableInfo(queryCache.TableName);
			}
			else
			{
				this.queryCacheForTestOnly = queryCache;
			}
		}

		protected internal virtual string GetQueryViewSort()
		{
			return string.Empty;
		}

		public DataTable QueryCache
		{
			get
			{
				// Read-only lookup: returns null on a miss instead of querying; QueryData is the
				// loading counterpart.
				return this.SessionID != null ? (DataTable)SessionCacheManager.Get(this.SessionID, this.PagerId) : this.queryCacheForTestOnly;
			}
		}

		public DataTable QueryData
		{
			get
			{
				return GetQueryData();
			}
		}

		protected internal virtual DataTable InternalDoQuery(DbHelper dbHelper)
		{
			return DoQuery(dbHelper);
		}

		/// <summary>
		/// Removes both the cached table and its table info, so the next GetQueryData runs DoQuery
		/// again.
		/// </summary>
		public override void InvalidateCache()
		{
			SessionCacheManager.Remove(this.SessionID, this.PagerId);
			DataTableCache.RemoveTableInfo(this.SessionID + "_" + this.PagerId);
		}

		private bool needRequeryWhenReporting = true;
		public bool NeedRequeryWhenReporting
		{
			get
			{
				return needRequeryWhenReporting;
			}
			set
			{
				needRequeryWhenReporting = value;
			}
		}

		public override void SetQueryParams(IHashObject queryParams)
		{
			base.SetQueryParams(queryParams);
			// 因为IsReporting只能在查询阶段才能被设置，所以在设置好IsReporting后手动设置NeedRequeryWhenReporting
			if (!this.IsReporting || NeedRequeryWhenReporting)
			{
				this.InvalidateCache();
			}
		}

		private bool useMemorySort = Settings.DbPagerDataSourceDefaultUseMemorySort;
		public bool UseMemorySort
		{
			get
			{
				return useMemorySort;
			}
			set
			{
				useMemorySort = value;
			}
		}

		public override void SetOrders(DataOrder[] orders)
		{
			base.SetOrders(orders);

			// Captured before invalidation because dropping the table also loses its RowFilter,
			// which is restored at the end on the reloaded or re-sorted view.
			string lastDataViewFilter = LastDataViewFilter;
			// Without memory sort GetQueryData applies no view sort, so the table is discarded and
			// reloaded, leaving row order to DoQuery.
			if (!UseMemorySort)
			{
				this.InvalidateCache();
			}
			DataTable queryCache = this.GetQueryData();
			if (UseMemorySort)
			{
				if (queryCache != null && queryCache.Columns.Count > 0)
				{
					// Sets the table's culture so string comparisons in the view sort follow zh-CN
					// rules.
					queryCache.Locale = System.Globalization.CultureInfo.GetCultureInfo("zh-CN");
					queryCache.DefaultView.Sort = GetDataViewSort();
				}
				// 强制为视图排序，方法很诡异，参加UpdateTableInfo注释
				SessionCacheManager.UpdateCacheInfo(queryCache);
			}
			if (!String.IsNullOrEmpty(lastDataViewFilter))
			{
				queryCache.DefaultView.RowFilter = lastDataViewFilter;
			}
		}

		public override void SetFilter(DataFilter filter)
		{
			base.SetFilter(filter);//globalFilter也会被替换
			// A null filter returns after the base call without touching the view, so any
			// RowFilter already on the cached table stays in effect.
			if (filter == null)
			{
				return;
			}
			DataTable queryCache = this.GetQueryData();
			if (queryCache.Columns.Count == 0)
			{
				// 没有数据的情况下，不必设置过滤
				return;
			}
			string dataViewFilter = GetDataViewFilter(queryCache);
			try
			{
				queryCache.DefaultView.RowFilter = dataViewFilter;
			}
			catch (Exception ex)
			{
				// Wraps the failure with the generated expression text so the rejected filter
				// appears in the error.
				throw new InvalidOperationException(string.Format("设置过滤失败，“{0}”", dataViewFilter), ex);
			}
			// 强制为视图排序，方法很诡异，参加UpdateTableInfo注释
			SessionCacheManager.UpdateCacheInfo(queryCache);
		}

		private string LastDataViewFilter
		{
			get
			{
				DataTable queryCache = this.QueryCache;
				return queryCache == null ? null : queryCache.DefaultView.RowFilter;
			}
		}

		#region IPagerDataSourceServerBinding 成员
		void IPagerDataSourceServerBinding.SetServerBinding(bool value)
		{
			serverBinding = value;
		}

		void IPagerDataSourceServerBinding.SetShowAll(bool value)
		{
			//参见CarpaPagerHandler.ExecuteWork。需要首先调用SetShowAll时再调用SetServerBinding。因为当ShowAll的时候，服务端传出所有的数据。
			showAll = value;
		}

		#endregion

		/// <summary>
		/// 返回查询结果的行数。由CarpaPagerHandler的ExecuteQueryData调用，
		/// 先调用GetItemCount，如果IPagerDataSourceColumnFilter==null再调用GetItemList。
		/// </summary>
		/// <returns>所有符合条件的项的数目。行数</returns>
		public override int GetItemCount()
		{
			return GetQueryData().DefaultView.Count;
		}

		/// <summary>
		/// 返回指定范围的查询结果。由CarpaPagerHandler的ExecuteQueryData调用。
		/// 先调用GetItemCount，如果IPagerDataSourceColumnFilter==null再调用GetItemList。
		/// </summary>
		/// <returns>查询结果。一组IHashObject</returns>
		public override object GetItemList(int first, int count)
		{
			DataTable dataTable = GetQueryData();
			if (!serverBinding)
			{
				return DbHelper.DataTableToItemList(dataTable, first, count);
			}
			else
			{
				if (!showAll)// 是GetServerBindingValue的运行环境
				{
					// A negative count asks for everything and is replaced with the table's full
					// row count.
					if (count < 0)
					{
						count = dataTable.Rows.Count;
					}
					return DbHelper.DataTableToObjectList(dataTable, first, count);
				}
				else
				{
					// 为了显示摘要信息，似乎应该计算，而不是返回count。返回DataTable，为GetServerBindingColumnValue准备。
					return dataTable;
				}
			}
		}

		protected internal virtual DataTable GetQueryDataForSummary()
		{
			return GetQueryData();
		}

		void IPagerDataCalcSummary.CalcSummaryItems(SummaryItemCollection items)
		{
			DataTable dataTable = this.GetQueryDataForSummary();
			DataView dataView = dataTable.DefaultView;
			int itemCount = dataView.Count;
			// 需要自己计算的项目
			var countTypeSelfDefineItems = new List<SummaryItem>();
			foreach (SummaryItem item in items)
			{
				// Lowercases the item's DataField in place when field names ignore case, so the
				// row lookup below uses the lowered name.
				if (this.FieldNameIgnoreCase)
				{
					item.DataField = item.DataField.ToLower();
				}
				// Items that already carry a value are left untouched; Count takes the view's row
				// count, while Sum, Min, Max and Average are collected for the row scan.
				if (item.Value == null)
				{
					if (item.SummaryKind == SummaryKind.Count)
					{
						item.Value = itemCount;
					}
					else if (item.SummaryKind == SummaryKind.Sum || item.SummaryKind == SummaryKind.Min
						|| item.SummaryKind == SummaryKind.Max || item.SummaryKind == SummaryKind.Average)
					{
						item.Value = null;
						countTypeSelfDefineItems.Add(item);
					}
				}
			}
			IPagerDataCalcSummaryRowFilter filterRow = null;
			if (countTypeSelfDefineItems.Count > 0)
			{
				filterRow = (this as IPagerDataCalcSummaryRowFilter);
				List<SummaryItem> maskedItems = new List<SummaryItem>();
				List<SummaryItem> overflowItems = new List<SummaryItem>();
				// Scans rows in view order; an IPagerDataCalcSummaryRowFilter implementation can
				// exclude rows from Sum, Min, Max and Average, but not from Count.
				for (int i = 0; i < itemCount; i++)
				{
					DataRow oir = dataView[i].Row;
					if (filterRow != null && !filterRow.FilterRow(oir))
					{
						continue;
					}
					foreach (SummaryItem item in countTypeSelfDefineItems)
					{
						Object ov = oir[item.DataField];
						if (ov == null || ov is DBNull || Galbenia.Common.NumberUtils.IsInfinityOrNaN(ov))
						{
							// ignore null and NaN
						}
						else
						{
							object itemValue = item.Value;
							// The first non-null value seeds Min or Max, and later values replace
							// it by IComparable comparison; e.g. 5, 2, 9 gives Min 2 and Max 9.
							if (item.SummaryKind == SummaryKind.Min || item.SummaryKind == SummaryKind.Max)
							{
								IComparable valued;
								if (itemValue != null)
								{
									valued = (IComparable)itemValue;
								}
								else
								{
									valued = (IComparable)ov;
									item.Value = ov;
								}
								if (item.SummaryKind == SummaryKind.Min)
								{
									if (valued.CompareTo(ov) > 0)
									{
										item.Value = ov;
									}
								}
								else if (item.SummaryKind == SummaryKind.Max)
								{
									if (valued.CompareTo(ov) < 0)
									{
										item.Value = ov;
									}
								}
							}
							else
							{
								decimal od = 0.0m;
								String os = ov as string;
								if (os != null)
								{
									// Numeric strings are parsed; the masked text **** flags the
									// item so its final value is masked too, and any other
									// unparsable string adds 0.
									if (!Decimal.TryParse(os, out od))
									{
										if (os == "****")
										{
											if (!maskedItems.Contains(item))
											{
												maskedItems.Add(item);
											}
										}
									}
								}
								else
								{
									try
									{
										od = (decimal)Convert.ChangeType(ov, typeof(decimal));
									}
									catch (OverflowException)
									{
										// 不知道该如何处理decimal.Min/Max的情况，
										// 以及DBNull、null、string、NaN、Infinity、-Infinity，那可能就是OverflowException
										continue;
									}
								}
								decimal oitemv = itemValue == null ? 0.0m : (decimal)itemValue;
								try
								{
									// A running total that overflows marks the item, which ends as
									// null whatever later rows add.
									item.Value = oitemv + GetValueForSummary(item.DataField, od);
								}
								catch (OverflowException)
								{
									if (!overflowItems.Contains(item))
									{
										overflowItems.Add(item);
									}
								}
							}
						}
					}
				}
				foreach (SummaryItem item in countTypeSelfDefineItems)
				{
					// The divisor is itemCount, the view row count, which includes rows skipped by
					// the row filter or for null values; e.g. sum 10 over 3 rows gives 3.33.
					if (item.SummaryKind == SummaryKind.Average && itemCount > 0 && item.Value != null)
					{
						item.Value = Math.Round((decimal)item.Value / itemCount, 2);
					}
				}
				// Masking and overflow are applied last, so they override any computed sum or
				// average.
				foreach (SummaryItem maskedItem in maskedItems)
				{
					maskedItem.Value = "****";
				}
				foreach (SummaryItem overflowItem in overflowItems)
				{
					overflowItem.Value = null;
				}
			}
		}

		private decimal GetValueForSummary(string dataField, decimal value)
		{
			// Unless the setting is on, values are summed raw and DoGetValueForSummary is not
			// consulted.
			if (!Settings.DbPagerDataSourceRoundValueForSummary)
				return value;

			return DoGetValueForSummary(dataField, value);
		}

		///<summary>对于摘要计算中的单个值，可以被override。以便ABC：Funder中的业务数据可以返回单位分而不至于溢出</summary>
		protected virtual decimal DoGetValueForSummary(string dataField, decimal value)
		{
			return value;
		}

		internal IHashObjectList GetPreloadItems(string fields)
		{
			var queryData = this.QueryData;
			var result = new HashObjectList() as IHashObjectList;
			var track = new List<DataColumn>();
			// Entries left empty by stray commas are skipped; the last decimal column among the
			// fields becomes the one that decides which rows are kept.
			var flds = fields.Split(new char[] {','});
			System.Data.DataColumn globalTrackingColumn = null;
			foreach (var field in flds)
			{
				if (!string.IsNullOrEmpty(field))
				{
					var c = queryData.Columns[field];
					track.Add(c);
					if (c.DataType == typeof(decimal))
					{
						globalTrackingColumn = c;
					}
				}
			}
			if (globalTrackingColumn == null)
			{
				throw new Exception(fields + " 中没有金额字段");
			}

			// Walks Rows rather than the view, so __rowIndex is the row's position in the table
			// and filtered-out rows are included; e.g. fields Id,Amount yield {__rowIndex, Id,
			// Amount} for each row with a non-null amount.
			for (var i = 0; i < queryData.Rows.Count; i++)
			{
				var r = queryData.Rows[i];
				var amount = r[globalTrackingColumn];
				if (amount == DBNull.Value)
				{
					continue;
				}

				IHashObject item = new HashObject();
				item["__rowIndex"] = i;
				foreach (var x in track)
				{
					item[x.ColumnName] = r[x];
				}
				result.Add(item);
			}
			return result;
		}

		#region IMemoryPagerDataSource 成员

		/// <summary>
		/// Always reports an in-memory pager, since paging runs over the cached table.
		/// </summary>
		bool IMemoryPagerDataSource.GetIsMemoryPager()
		{
			return true;
		}

		#endregion
	}
}
