/*
 * Paging data sources for SQL queries keep the caller's query parameters, and SqlPagerParams
 * carries the clauses and row window for paging one query. The two SqlPagerDataSource classes
 * differ only in how an incoming IHashObject is stored: kept as it is, or converted to T.
 * CustomServerPagerDataSource stores parameters the same way but answers the server-binding
 * interface explicitly and ignores its switches. Each SetQueryParams runs the base implementation
 * first, and a null argument leaves the stored parameters unchanged.
 */
using System;
using System.Data.Common;
using System.Web;

namespace Galbenia.Web.Script
{
	/// <summary>
	/// Sql查询的分页参数
	/// </summary>
	public class SqlPagerParams
	{
		private string selectClause;
		private string limitSelectClause;

		private string orderClause;
		private string primaryField;

		/// <summary>
		/// Row offset and count are fixed by the constructor; only the clause strings can change
		/// afterwards.
		/// </summary>
		private int rowStart;
		private int rowCount;

		/// <summary>
		/// Internal, so only code in this assembly creates a window; neither value is
		/// range-checked.
		/// </summary>
		internal SqlPagerParams(int rowStart, int rowCount)
		{
			this.rowStart = rowStart;
			this.rowCount = rowCount;
		}

		/// <summary>
		/// 分页用的...Limit语句
		/// </summary>
		public string LimitClause
		{
			get
			{
				// Comma form of LIMIT with the offset first: rowStart 20 and rowCount 10 give "
				// limit 20,10". The leading space lets it be appended directly after another
				// clause.
				return " limit " + rowStart + ',' + rowCount;
			}
		}

		/// <summary>
		/// 分页时用的select语句（不计算总数）
		/// </summary>
		public string LimitSelectClause
		{
			get { return limitSelectClause; }
			set { limitSelectClause = value; }
		}

		/// <summary>
		/// 分页用的...查询部分
		/// </summary>
		public string SelectClause
		{
			get { return selectClause; }
			set { selectClause = value; }
		}

		/// <summary>
		/// 查询的主键字段名
		/// </summary>
		public string PrimaryField
		{
			get { return primaryField; }
			set { primaryField = value; }
		}

		/// <summary>
		/// 分页用的...排序部分
		/// </summary>
		public string OrderClause
		{
			get { return orderClause; }
			set { orderClause = value; }
		}

		/// <summary>
		/// 开始记录数
		/// </summary>
		public int RowStart
		{
			get { return rowStart; }
		}

		/// <summary>
		/// 请求记录数
		/// </summary>
		public int RowCount
		{
			get { return rowCount; }
		}
	}

	/// <summary>
	/// Sql查询数据源
	/// </summary>
	[Serializable]
	public abstract class SqlPagerDataSource : SqlPagerDataSourceBase
	{
		/// <summary>
		/// 查询参数存储
		/// </summary>
		protected IHashObject queryParams = new HashObject();

		protected SqlPagerDataSource(string connectionString)
			: base(connectionString)
		{
		}

		/// <summary>
		/// 实现IPagerDataSourceBinding.GetQueryParams
		/// </summary>
		/// <returns></returns>
		public override object GetQueryParams()
		{
			// Returns the stored hash, an empty HashObject until SetQueryParams supplies a
			// non-null one.
			return queryParams;
		}

		/// <summary>
		/// 实现IPagerDataSourceBinding.SetQueryParams
		/// </summary>
		/// <param name="queryParams"></param>
		public override void SetQueryParams(IHashObject queryParams)
		{
			base.SetQueryParams(queryParams);
			// A null argument keeps the current parameters instead of clearing them.
			if (queryParams != null)
				this.queryParams = queryParams;
		}
	}

	/// <summary>
	/// Sql查询数据源
	/// </summary>
	/// <typeparam name="T">QueryParams的类型</typeparam>
	[Serializable]
	public abstract class SqlPagerDataSource<T> : SqlPagerDataSourceBase where T : new()
	{
		/// <summary>
		/// 查询参数存储
		/// </summary>
		protected T queryParams = new T();

		protected SqlPagerDataSource(string connectionString)
			: base(connectionString)
		{
		}

		/// <summary>
		/// 实现IPagerDataSourceBinding.GetQueryParams
		/// </summary>
		/// <returns></returns>
		public override object GetQueryParams()
		{
			// Returns the stored T, which is a new T() from construction until a non-null hash is
			// set.
			return queryParams;
		}

		/// <summary>
		/// 实现IPagerDataSourceBinding.SetQueryParams
		/// </summary>
		/// <param name="queryParams"></param>
		public override void SetQueryParams(IHashObject queryParams)
		{
			base.SetQueryParams(queryParams);
			// The incoming hash is converted to T by ConvertToType; with null the previous object
			// stays in place.
			if (queryParams != null)
				this.queryParams = ConvertToType<T>(queryParams);
		}
	}

	/// <summary>
	/// 自定义服务器分页数据源
	/// </summary>
	[Serializable]
	public abstract class CustomServerPagerDataSource : PagerDataSource, IPagerDataSourceServerBinding
	{
		/// <summary>
		/// 查询参数存储
		/// </summary>
		protected IHashObject queryParams = new HashObject();

		/// <summary>
		/// 实现IPagerDataSourceBinding.SetQueryParams
		/// </summary>
		/// <param name="queryParams"></param>
		public override void SetQueryParams(IHashObject queryParams)
		{
			base.SetQueryParams(queryParams);
			if (queryParams != null)
				this.queryParams = queryParams;
		}

		#region IPagerDataSource Members

		/// <summary>
		/// Explicit interface implementation, so it is reachable only through an
		/// IPagerDataSourceServerBinding reference.
		/// </summary>
		object IPagerDataSourceServerBinding.GetQueryParams()
		{
			return queryParams;
		}

		/// <summary>
		/// Server binding and show-all requests are accepted and ignored, so callers' settings have
		/// no effect here.
		/// </summary>
		void IPagerDataSourceServerBinding.SetServerBinding(bool value)
		{
			// do nothing
		}

		void IPagerDataSourceServerBinding.SetShowAll(bool value)
		{
			// do nothing
		}

		#endregion
	}
}
