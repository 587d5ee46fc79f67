/*
 * Gives pages a database helper and session-bound pager cache operations. Each cache method
 * forwards to the matching DbPagerInfo static call with the page's own Session, so it acts on the
 * pager tables cached for the current user session. DbPage<T> adds a typed parameter object that
 * exists from construction and is replaced wholesale when the page receives its parameter
 * dictionary.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Galbenia.Web.Script.UI;

namespace Galbenia.Web.Script
{
	public class DbPage : Page
	{
		/// <summary>
		/// Fetched from DbHelper.GetContextDbHelper on every access rather than stored in the page,
		/// so callers get whatever helper the current context holds.
		/// </summary>
		protected DbHelper DbHelper
		{
			get
			{
				return DbHelper.GetContextDbHelper();
			}
		}

		protected DataTable GetDbPagerDataTable(string pagerId)
		{
			return DbPagerInfo.GetDbPagerDataTable(this.Session, pagerId);
		}

		/// <summary>注意：Caption名称会与DataTable中的Column重复，会导致Save无法自动保存，需要后台单独保存。</summary>
		protected void AddRowToPagerDataSourceCache(string pagerId, HashObject data)
		{
			DbPagerInfo.AddRowToPagerDataSourceCache(this.Session, pagerId, data);
		}

		/// <summary>注意：Caption名称会与DataTable中的Column重复，会导致Save无法自动保存，需要后台单独保存。</summary>
		protected void ModifyRowInPagerDataSourceCache(string pagerId, string keyField, HashObject data)
		{
			DbPagerInfo.ModifyRowInPagerDataSourceCache(this.Session, pagerId, keyField, data);
		}


		/// <summary>注意：Caption名称会与DataTable中的Column重复，会导致Save无法自动保存，需要后台单独保存。</summary>
		protected void ModifyRowInPagerDataSourceCache(string pagerId, string[] keyFields, HashObject data)
		{
			DbPagerInfo.ModifyRowInPagerDataSourceCache(this.Session, pagerId, keyFields, data);
		}

		/// <summary>注意：Caption名称会与DataTable中的Column重复，会导致Save无法自动保存，需要后台单独保存。</summary>
		protected void DeleteRowInPagerDataSourceCache(string pagerId, string keyField, IComparable keyValue)
		{
			DbPagerInfo.DeleteRowInPagerDataSourceCache(this.Session, pagerId, keyField, keyValue);
		}

		protected void DeleteRowInPagerDataSourceCache(string pagerId, string[] keyFields, HashObject data)
		{
			DbPagerInfo.DeleteRowInPagerDataSourceCache(this.Session, pagerId, keyFields, data);
		}

		protected void InvalidatePagerDataSourceCache(string pagerId)
		{
			DbPagerInfo.InvalidatePagerDataSourceCache(this.Session, pagerId);
		}

		/// <summary>
		/// 如果keyFieldValue为null，返回-255
		/// 如果未找到，返回-1。
		/// 如果重复，返回-2。
		/// 其它，返回行序号。
		/// </summary>
		protected int InvalidatePagerDataSourceCache(string pagerId, string keyField, IComparable keyValue)
		{
			return DbPagerInfo.InvalidatePagerDataSourceCache(this.Session, pagerId, keyField, keyValue);
		}

		protected static object GetPagerDataSourceColumnExpands(object dataSource)
		{
			return PagerInfo.GetDataSourceColumnExpands(dataSource);
		}
	}

	public class DbPage<T> : DbPage where T : new()
	{
		protected T pageParams;

		public DbPage()
		{
			// A non-nullable value type has a non-null default(T), so the field takes default(T);
			// for a reference type default(T) is null and a new T() is built instead.
			this.pageParams = default(T) != null ? default(T) : new T();

		}

		public override void SetPageParams(System.Collections.Generic.IDictionary<string, object> pageParams)
		{
			// Replaces the whole parameter object with one converted from the dictionary, so
			// values set on the previous object are not carried over.
			this.pageParams = this.ConvertToType<T>(pageParams);
		}
	}
}
