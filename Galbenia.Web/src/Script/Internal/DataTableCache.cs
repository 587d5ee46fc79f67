/*
 * Caches DataTables per session and item so later requests can read them back. DataTableCache sits
 * in front of two stores. A write goes to MemcachedStore when memcached is enabled, and to
 * FileCacheStore when it is off or its write fails; a read tries memcached first and then the
 * file. Both stores encode tables with DataTableSerializer's binary format. Per-item info in the
 * ASP.NET session holds the view's sort and filter and the memcached chunk count, so reads and
 * removals rely on HttpContext.Current. SessionCacheList keeps each session's item IDs in
 * memcached so a whole session can be cleared.
 */
using Galbenia.Web.Script.Internal;
using Galbenia.Serialization.Binary;
using System.IO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Web.SessionState;
using System.Web;
using Galbenia.Logging;

namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// DataTable 缓存。
	/// </summary>
	internal sealed class DataTableCache
	{
		#region 构造函数
		
		/// <summary>
		/// memCache is created only when useMemCacheD is true and stays null otherwise, and each
		/// public method checks for that. The file store is always built, so it is the fallback for
		/// every operation.
		/// </summary>
		public DataTableCache(bool useMemCacheD, string cacheFilePath, bool isDebugging)
		{
			this.isDebugging = isDebugging;
			if(useMemCacheD)
				memCache = new MemcachedStore(isDebugging);
			fileCache = new FileCacheStore(cacheFilePath, isDebugging);
		}

		#endregion		

		#region 写

		/// <summary>
		/// When memcached is on and its write returns true, the file store is not touched. A false
		/// return, or memcached being off, sends the table to a file instead. The stopwatch is read
		/// only for debug log timings.
		/// </summary>
		public void Write(string sessionID, string itemID, DataTable table, Stopwatch watch)
		{
			bool success = false;
			if(memCache != null)
				success = memCache.Write(sessionID, itemID, table, watch);
			if(! success)
				fileCache.Write(sessionID, itemID, table, watch);
		}

		#endregion

		#region 读取

		/// <summary>
		/// A null from memcached, for instance for an item whose write fell back to a file, leads
		/// on to the file store. Null comes back only when neither store has the item.
		/// </summary>
		public DataTable Read(string sessionID, string itemID, Stopwatch watch)
		{
			DataTable table = null;
			if(memCache != null)
				table = memCache.Read(sessionID, itemID, watch);
			if(table == null)
				table = fileCache.Read(sessionID, itemID, watch);
			return table;
		}

		#endregion

		#region 删除

		/// <summary>
		/// Exists picks the store, so one call deletes from memcached or from the file store, not
		/// from both. The item's session info is then removed, which drops its saved sort, filter
		/// and chunk count.
		/// </summary>
		public void Remove(string sessionID, string itemID)
		{
			if(memCache != null && memCache.Exists(sessionID, itemID))
				memCache.Remove(sessionID, itemID);
			else
				fileCache.Remove(sessionID, itemID);
			RemoveTableInfo(itemID);
		}

		/// <summary>
		/// Memcached entries are removed through the session's item list, and files are removed by
		/// deleting the session's directory.
		/// </summary>
		public void Clear(string sessionID)
		{
			if(memCache != null)
				memCache.Clear(sessionID);
			fileCache.Clear(sessionID);
		}

		#endregion

		#region 判断存在

		public bool Exists(string sessionID, string itemID)
		{
			if(memCache != null && memCache.Exists(sessionID, itemID))
				return true;
			return fileCache.Exists(sessionID, itemID);
		}

		#endregion

		#region 清除所有的缓存

		/// <summary>
		/// In the file store this deletes only files at least 24 hours old, and it deletes a
		/// session directory only once all its .dat files are gone.
		/// </summary>
		public void ClearAll()
		{
			if(memCache != null)
				memCache.ClearAll();
			fileCache.ClearAll();
		}

		#endregion

		#region 字段

		private bool isDebugging;
		private MemcachedStore memCache;	
		private FileCacheStore fileCache;

		#endregion

		#region 私有方法

		/// <summary>
		/// Builds a readable label for an item. For example, session "abc" and item "t1" give
		/// "SessionID=abc，ItemID=t1", with a full-width comma.
		/// </summary>
		public static string FormatCacheID(string sessionID, string itemID)
		{
			return string.Format("SessionID={0}，ItemID={1}", sessionID, itemID);
		}

		/// <summary>
		/// Session key prefix for an item's _DataTableInfo; item "t1" is stored under session key
		/// "ti_t1".
		/// </summary>
		private const string TableInfoPrefix = "ti_";

		/// <summary>
		/// With create false, this returns null when there is no session or no entry. With create
		/// true, it adds a new _DataTableInfo when none exists, and it throws
		/// InvalidOperationException only when there is no session. It reads
		/// HttpContext.Current.Session, so it needs a current HTTP context.
		/// </summary>
		private static _DataTableInfo DoGetTableInfo(string itemID, bool create)
		{
			string key = TableInfoPrefix + itemID;
			HttpSessionState session = HttpContext.Current.Session;
			_DataTableInfo info = session == null ? null : (_DataTableInfo)session[key];
			if (info == null && create)
			{
				if (session == null)
					throw new InvalidOperationException("找不到 Session");
				info = new _DataTableInfo();
				session[key] = info;
			}
			return info;
		}

		/// <summary>
		/// A null session is ignored, so callers need no check of their own.
		/// </summary>
		internal static void RemoveTableInfo(HttpSessionState session, string itemID)
		{
			if (session != null)
				session.Remove(TableInfoPrefix + itemID);
		}

		internal static void RemoveTableInfo(string itemID)
		{
			RemoveTableInfo(HttpContext.Current.Session, itemID);
		}

		/// <summary>
		/// Never adds an entry; returns null when the item has no info or there is no session.
		/// </summary>
		public static _DataTableInfo FindTableInfo(string itemID)
		{
			return DoGetTableInfo(itemID, false);
		}

		/// <summary>
		/// Adds an empty entry when none exists, so the result is never null, but the call throws
		/// when there is no session.
		/// </summary>
		public static _DataTableInfo GetTableInfo(string itemID)
		{
			return DoGetTableInfo(itemID, true);
		}

		/// <summary>
		/// Records the default view's sort and filter so a table read back later can be shown the
		/// same way. Empty strings are stored when none are set, which clears any earlier values.
		/// The kept chunk count is dropped. Does nothing without a session or a table name,
		/// because the table name is the item ID.
		/// </summary>
		public static void InitCacheInfo(DataTable table)
		{
			HttpSessionState session = HttpContext.Current.Session;
			string itemID = table.TableName;
			if (session == null || string.IsNullOrEmpty(itemID))
				return;
			DataView view = table.DefaultView;
			bool hasSort = !string.IsNullOrEmpty(view.Sort);
			bool hasFilter = !string.IsNullOrEmpty(view.RowFilter);
			// Cannot throw here, because the session was checked for null above.
			_DataTableInfo info = GetTableInfo(itemID);
			if(hasSort)
				info.Sort = view.Sort;
			else
				info.Sort = "";
			if(hasFilter)
				info.RowFilter = view.RowFilter;
			else
				info.RowFilter = "";
			// A table added again is written again, maybe in another number of chunks, so a count
			// kept from an earlier read is dropped and read afresh from the store.
			info.ChunkCount = 0;
		}

		/// <summary>
		/// Re-applies the sort and filter saved by InitCacheInfo to a table that was read back. A
		/// missing entry or empty values leave the view's current sort and filter unchanged.
		/// FileCacheStore.Read calls this right after deserializing.
		/// </summary>
		public static void DealCacheTable(DataTable table, string itemID)
		{
			_DataTableInfo info = FindTableInfo(itemID);
			bool hasSort   = info != null && !string.IsNullOrEmpty(info.Sort);
			bool hasFilter = info != null && !string.IsNullOrEmpty(info.RowFilter);
			DataView view = table.DefaultView;
			if(hasSort)
				view.Sort = info.Sort;
			if(hasFilter)
				view.RowFilter = info.RowFilter;
		}

		#endregion
	}
}
			
namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// Shared base of both stores; it holds the debug flag and sends debug messages to Log.
	/// </summary>
	internal class CacheStoreBase
	{
		#region 构造函数

		public CacheStoreBase(bool isDebugging)
		{
			this.isDebugging = isDebugging;		
		}

		#endregion

		#region 日志

		/// <summary>
		/// Returns before formatting when not debugging, so the arguments are never formatted then.
		/// isInfo chooses Info over Warn.
		/// </summary>
		private void DebugLog(bool isInfo, string format, params object[] args)
		{
			if(! isDebugging)
				return;
			string text = string.Format(format, args);
			if(isInfo)
				Log.Info(text);
			else
				Log.Warn(text);
		}

		protected void DebugInfo(string format, params object[] args)
		{
			DebugLog(true, format, args);
		}

		protected void DebugWarn(string format, params object[] args)
		{
			DebugLog(false, format, args);
		}

		#endregion
		
		#region 字段

		/// <summary>
		/// Protected so that MemcachedStore can pass the flag on to the MemcachedClient and
		/// SessionCacheList objects it creates.
		/// </summary>
		protected bool isDebugging;

		#endregion
	}
}
namespace Galbenia.Web.Script.Internal
{
	/// <summary>
	/// 文件缓存。
	/// </summary>
	internal sealed class FileCacheStore : CacheStoreBase
	{
		#region 构造函数

		/// <summary>
		/// A null or empty path falls back to data\cache under the application base directory.
		/// Files are laid out as root\sessionID\itemID.dat; for example, session "abc" and item
		/// "t1" give root\abc\t1.dat.
		/// </summary>
		public FileCacheStore(string cacheFilePath, bool isDebugging) : base(isDebugging)
		{
			if(string.IsNullOrEmpty(cacheFilePath))
				cacheFilePath = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, @"data\cache");
			this.cacheFilePath = cacheFilePath;
		}

		#endregion

		#region 写入/读取文件

		/// <summary>
		/// The session directory is created on demand, and FileMode.Create replaces any earlier
		/// file for the item. IO and serializer errors are not caught, so they reach the caller of
		/// DataTableCache.Write.
		/// </summary>
		public void Write(string sessionID, string itemID, DataTable table, Stopwatch watch)
		{
			string dir;
			string file = GetCacheFileName(sessionID, itemID, out dir);
			if(! Directory.Exists(dir))
				Directory.CreateDirectory(dir);
			long size = DataTableSerializer.Serialize(table, file);
			DebugInfo( "写表到缓存：记录数 {0}，费时 {1}，大小 {2:n0}，文件 {3}", 
				table.Rows.Count, watch.Elapsed, size, file);
		}

		/// <summary>
		/// A missing file returns null with a debug warning. A file that fails to deserialize, such
		/// as one with a foreign header, raises ScriptException naming the file and wrapping the
		/// inner exception.
		/// </summary>
		public DataTable Read(string sessionID, string itemID, Stopwatch watch)
		{
			string file = GetCacheFileName(sessionID, itemID);
			if(File.Exists(file))
			{
				DataTable table;
				int size;
				try
				{
					table = DataTableSerializer.Deserialize(file, out size);
				}
				catch(Exception e)
				{
					throw new ScriptException( string.Format("读取缓存文件“{0}”失败，{1}", file, e.Message), e);
				}
				DataTableCache.DealCacheTable(table, itemID);
				DebugInfo("从缓存读表：记录数 {0}，费时 {1}，大小 {2:n0}，文件 {3}",
					table.Rows.Count, watch.Elapsed, size, file);
				return table;
			}
			else
			{
				DebugWarn("缓存文件不存在：{0}", file);
				return null;
			}
		}

		/// <summary>
		/// A missing file is a no-op. A failed delete is logged as fatal and swallowed.
		/// </summary>
		public void Remove(string sessionID, string itemID)
		{
			string file = GetCacheFileName(sessionID, itemID);
			if(File.Exists(file))
			{
				try
				{
					File.Delete(file);
					DebugInfo("删除了缓存文件：{0}", file);
				}
				catch(Exception e)
				{
					Log.Fatal(string.Format("删除缓存文件“{0}”失败", file), e);
				}
			}
		}

		public void Clear(string sessionID)
		{
			string path = GetSessionCacheFilePath(sessionID);
			DeleteDir(path);
		}

		public bool Exists(string sessionID, string itemID)
		{
			string file = GetCacheFileName(sessionID, itemID);
			return File.Exists(file);
		}

		public void ClearAll()
		{
			if(! Directory.Exists(cacheFilePath))
				return;
			string[] paths = Directory.GetDirectories(cacheFilePath, "*", SearchOption.TopDirectoryOnly);
			foreach(string path in paths)
				CheckClear(path);
		}
		
		/// <summary>
		/// Deletes .dat files last written at least 24 hours ago, comparing local times on both
		/// sides. The directory is removed only when every .dat file was deleted. With 3 files of
		/// which 2 are old, deleted is 2 and the directory stays. With no .dat files, 0 equals 0
		/// and the directory goes with whatever it holds. A failed delete is not counted, so the
		/// directory is kept.
		/// </summary>
		private void CheckClear(string sessionDir)
		{
			if(! Directory.Exists(sessionDir))
				return;
			string[] files = Directory.GetFiles(sessionDir, "*.dat", SearchOption.TopDirectoryOnly);
			int deleted = 0;
			foreach(string file in files)
			{
				TimeSpan span = DateTime.Now - File.GetLastWriteTime(file);
				if(span.TotalHours >= 24)
				{
					try
					{
						File.Delete(file);
						deleted++;
					}
					catch(Exception e)
					{
						Log.Fatal(string.Format("删除缓存文件“{0}”失败", file), e);
					}
				}
			}
			if(files.Length == deleted)
				DeleteDir(sessionDir);
		}

		/// <summary>
		/// Recursive delete. A missing directory is a no-op, and failures are logged as fatal and
		/// swallowed.
		/// </summary>
		private void DeleteDir(string path)
		{
			if(Directory.Exists(path))
			{
				try
				{
					Directory.Delete(path, true);
					DebugInfo("删除了缓存目录：{0}", path);
				}
				catch(Exception e)
				{
					Log.Fatal(string.Format("删除缓存目录“{0}”失败", path), e);
				}
			}
		}

		private string GetCacheFileName(string sessionID, string itemID)
		{
			string path;
			return GetCacheFileName(sessionID, itemID, out path);
		}

		/// <summary>
		/// Also returns the session directory through path, which Write needs so it can create the
		/// directory before the file.
		/// </summary>
		private string GetCacheFileName(string sessionID, string itemID, out string path)
		{
			path = GetSessionCacheFilePath(sessionID);
			return Path.Combine(path, itemID + ".dat");
		}
		
		private string GetSessionCacheFilePath(string sessionID)
		{
			return Path.Combine(cacheFilePath, sessionID);
		}
		
		#endregion		
	
		#region 字段

		private string cacheFilePath; // 缓存文件路径

		#endregion
	}

}
namespace Galbenia.Web.Script.Internal
{
	using Enyim.Caching.Memcached;

	/// <summary>
	/// 会话缓存的列表。
	/// </summary>
	internal sealed class SessionCacheList
	{
		#region 构造函数

		/// <summary>
		/// Stores in memcached, with the bare session ID as the key, the array of item IDs cached
		/// for one session, so MemcachedStore.Clear can reach every item key. It uses the shared
		/// client from MemcachedClient.SharedMemcached rather than a per-key client. An empty
		/// session ID is rejected the same way as a null one.
		/// </summary>
		public SessionCacheList(string sessionID, bool isDebugging)
		{
			if(string.IsNullOrEmpty(sessionID))
				throw new ArgumentNullException("sessionID");
			this.sessionID = sessionID;
			this.isDebugging = isDebugging;
			this.memcached = MemcachedClient.SharedMemcached;
		}

		#endregion

		#region 加入、保存缓存列表
		
		/// <summary>
		/// Loads, changes and saves the list. An item already listed is not added again, so each ID
		/// appears once and nothing is written in that case.
		/// </summary>
		public void Add(string itemID)
		{
			List<string> list = Load();
			if (! list.Contains(itemID))
			{
				list.Add(itemID);
				Save(list);
			}
		}
		
		/// <summary>
		/// A missing key gives an empty list.
		/// </summary>
		private List<string> Load()
		{
			string[] arr = memcached.Get<string[]>(sessionID);
			List<string> list = new List<string>();
			if (arr != null)
				list.AddRange(arr);
			return list;
		}

		/// <summary>
		/// An empty list deletes the key instead of storing an empty array, so Load's missing-key
		/// case also stands for an empty list.
		/// </summary>
		private void Save(List<string> list)
		{
			if(list.Count > 0)
			{
				string[] arr = list.ToArray();
				// StoreMode.Set stores the list whether or not the key already exists; a failure
				// is only logged when debugging.
				bool succ = memcached.Store(StoreMode.Set, sessionID, arr);
				if(! succ)
					DebugWarn("写会话缓存列表失败：{0}", sessionID);
			}
			else
				RemoveList();
		}

		private void RemoveList()
		{
			bool success = memcached.Remove(sessionID);
			if(! success)
				DebugWarn("移除缓存列表失败：{0}", sessionID);
		}

		private void DebugWarn(string format, params object[] args)
		{
			if(! isDebugging)
				return;
			string text = string.Format(format, args);			
			Log.Warn(text);
		}
		
		private static TimeSpan GetValidFor()
		{
			return new TimeSpan(24, 0, 0);
		}
		
		#endregion

		#region 删除缓存

		/// <summary>
		/// An unlisted item is a no-op. Removing the last item deletes the list key through Save.
		/// </summary>
		public void Remove(string itemID)
		{
			List<string> list = Load();
			if(list.Contains(itemID))
			{
				list.Remove(itemID);
				Save(list);
			}
		}

		#endregion

		#region 清空会话缓存列表

		/// <summary>
		/// Calls the handler once per listed item and then deletes the list key; an empty or
		/// missing list does nothing. MemcachedStore passes a handler that leaves the list alone,
		/// so the list is not rewritten for each item before it is dropped.
		/// </summary>
		public void Clear(RemoveSessionCacheHandler onRemoveSessionCache)
		{
			if(onRemoveSessionCache == null)
				throw new ArgumentNullException("onRemoveSessionCache");

			List<string> list = Load();
			if(list.Count > 0)
			{
				foreach(string itemID in list)
					onRemoveSessionCache(sessionID, itemID);
				RemoveList();
			}
		}

		#endregion

		#region 字段

		private string sessionID;
		private bool isDebugging;
		private Enyim.Caching.MemcachedClient memcached;

		#endregion
	}

	internal delegate void RemoveSessionCacheHandler(string sessionID, string itemID);
}
namespace Galbenia.Web.Script.Internal
{
	using Galbenia.Logging;
	using Enyim.Caching;
	using Enyim.Caching.Memcached;

	/// <summary>
	/// Memcached 缓存。
	/// </summary>
	internal sealed class MemcachedStore : CacheStoreBase
	{
		#region 构造函数

		public MemcachedStore(bool isDebugging) : base(isDebugging)
		{
		}

		#endregion

		#region 写入

		/// <summary>
		/// Item key is the session ID, an underscore, then the item ID; for example, "abc" and "t1"
		/// give "abc_t1".
		/// </summary>
		private static string GetCacheKey(string sessionID, string itemID)
		{
			return sessionID + '_' + itemID;
		}

		/// <summary>
		/// Serializes the table into a chunked MemcachedStream under the item key. On success, the
		/// chunk count is stored through a client for the same key. On an IO failure, the chunks
		/// the stream reports are deleted and false is returned, which makes DataTableCache write a
		/// file instead. The item is added to the session list in both cases.
		/// </summary>
		public bool Write(string sessionID, string itemID, DataTable table, Stopwatch watch)
		{
			string key = GetCacheKey(sessionID, itemID);
			
			int size, chunkCount;
			bool success = DoWrite(key, table, out size, out chunkCount);

			MemcachedClient memcached = CreateMemcachedClient(key);
			if(success)
				memcached.WriteChunkCount(chunkCount);
			else
				memcached.Delete(chunkCount);
			
			new SessionCacheList(sessionID, isDebugging).Add(itemID);

			DebugInfo("写表到缓存：记录数 {0}，费时 {1}，大小 {2:n0}，Key={3}",
				table.Rows.Count, watch.Elapsed, size, key);

			return success;
		}

		/// <summary>
		/// Only MemcachedIOException becomes false. Any other exception, such as an unsupported
		/// column type, propagates after the stream is disposed.
		/// </summary>
		private bool DoWrite(string key, DataTable table, out int size, out int chunkCount)
		{
			using(MemcachedStream stream = new MemcachedStream(key))
			{
				try
				{
					size = DataTableSerializer.Serialize(table, stream);
					stream.Flush();
					chunkCount = stream.ChunkCount;
					return true;
				}
				catch(MemcachedIOException)
				{
					size = 0;
					chunkCount = stream.ChunkCount;
					return false;
				}
			}
		}

		private MemcachedClient CreateMemcachedClient(string key)
		{
			return new MemcachedClient(key, isDebugging);
		}		
		#endregion

		#region 读取

		/// <summary>
		/// Reads as many chunks as GetChunkCount reports and deserializes only the first length
		/// bytes of the buffer. The milliseconds are taken right after the memcached read, so the
		/// log separates fetch time from total time. A null buffer returns null, which sends
		/// DataTableCache to the file store.
		/// </summary>
		public DataTable Read(string sessionID, string itemID, Stopwatch watch)
		{
			string key = GetCacheKey(sessionID, itemID);

			MemcachedClient memcached = CreateMemcachedClient(key);
			int length;
			int chunkCount = GetChunkCount(itemID, memcached);
			byte[] binary = memcached.Read(chunkCount, out length);
			long stopwatchElapsed = watch.ElapsedMilliseconds;

			if (binary == null)
			{
				DebugWarn("缓存不存在：{0}", key);
				return null;
			}
			else
			{
				DataTable table;
				int size;
				using (MemoryStream stream = new MemoryStream(binary, 0, length))
				{
					table = DataTableSerializer.Deserialize(stream, out size);
				}
				DebugInfo("从缓存读表：记录数 {0}，费时 {1}，大小 {2:n0}，Key={3}，读Memcached费时 {4} 毫秒",
					table.Rows.Count, watch.Elapsed, size, key, stopwatchElapsed);
				return table;
			}
		}

		/// <summary>
		/// A ChunkCount of 0 means unknown, so the count is read from memcached and kept in the
		/// session, and later calls skip that read. If memcached also reports 0, the value stays 0
		/// and memcached is asked again next time. GetTableInfo creates the session entry, so this
		/// throws when there is no session.
		/// </summary>
		private static int GetChunkCount(string itemID, MemcachedClient memcachedClient)
		{
			_DataTableInfo info = DataTableCache.GetTableInfo(itemID);
			if (info.ChunkCount == 0)
				info.ChunkCount = memcachedClient.ReadChunkCount();
			return info.ChunkCount;
		}

		#endregion

		#region 删除

		public void Remove(string sessionID, string itemID)
		{
			Remove(sessionID, itemID, true);
		}

		/// <summary>
		/// Used as the Clear handler. The list itself is dropped afterwards, so items are not taken
		/// off it one by one.
		/// </summary>
		private void RemoveInternal(string sessionID, string itemID)
		{
			Remove(sessionID, itemID, false);
		}

		/// <summary>
		/// With a chunk count of 0, nothing is deleted and only a debug warning is written. Every
		/// exception, including a missing session raised from GetChunkCount, is logged as fatal and
		/// swallowed.
		/// </summary>
		private void Remove(string sessionID, string itemID, bool removeFromList)
		{
			string key = GetCacheKey(sessionID, itemID);
			try
			{
				MemcachedClient memcached = CreateMemcachedClient(key);
				int chunkCount = GetChunkCount(itemID, memcached);
				if (chunkCount > 0)
				{
					bool success = memcached.Delete(chunkCount);
					if (success)
						DebugInfo("删除了缓存：{0} (ChunkCount={1})", key, chunkCount);
				}
				else
					DebugWarn("未删除缓存：{0} (ChunkCount=0)", key);

				if(removeFromList)
					new SessionCacheList(sessionID, isDebugging).Remove(itemID);
			}
			catch(Exception e)
			{
				Log.Fatal(string.Format("删除缓存“{0}”失败", key), e);
			}
		}

		#endregion

		#region 清除内存

		public void Clear(string sessionID)
		{
			new SessionCacheList(sessionID, isDebugging).Clear(RemoveInternal);
			DebugInfo("清除了会话缓存：{0}", sessionID);
		}

		#endregion

		#region 判断缓存是否存在

		/// <summary>
		/// Same lookup as GetChunkCount: a known count in the session is trusted without asking
		/// memcached, and a count read from memcached is cached there. A positive count means the
		/// item exists.
		/// </summary>
		public bool Exists(string sessionID, string itemID)
		{
			_DataTableInfo info = DataTableCache.GetTableInfo(itemID);
			if (info.ChunkCount == 0)
			{
				string key = GetCacheKey(sessionID, itemID);
				MemcachedClient memcached = CreateMemcachedClient(key);
				info.ChunkCount = memcached.ReadChunkCount();
			}
			return info.ChunkCount > 0;
		}

		#endregion

		#region 清除所有的缓存

		public void ClearAll()
		{
		}

		#endregion
	}
}
namespace Galbenia.Serialization.Binary
{
	using System.IO;
	using System;
	using System.Collections.Generic;
	using System.Data;

	/// <summary>
	/// <b>DataTableSerializer</b> 用于 <see cref="DataTable"/> 的序列化与反序列化。
	/// </summary>
	public class DataTableSerializer
	{
		#region 常量

		/// <summary>
		/// Header bytes written first and checked by CheckHeader, followed by cVersion. A stream
		/// with other bytes or another version is refused on read.
		/// </summary>
		private const byte cTag0 = 0x43;
		private const byte cTag1 = 0x50;
		private const byte cTag2 = 0x54;
		private const byte cVersion = 0x01;
		/// <summary>
		/// Guids are written as their raw 16-byte ToByteArray form with no length prefix, so the
		/// reader takes exactly this many bytes.
		/// </summary>
		private const int cGuidByteLength = 16;

		#endregion

		#region 数据类型、值与代码之间的转换

		/// <summary>
		/// typeCodes decides which column types can be serialized. A column whose DataType is not a
		/// key here makes Serialize throw InvalidOperationException.
		/// </summary>
		static DataTableSerializer()
		{
			cTag = new byte[] {cTag0, cTag1, cTag2};
			typeCodes = new Dictionary<Type, byte>();

			// 添加 .NET 类型到代码的映射
			typeCodes.Add(typeof(string),   DbDataType.String);
			typeCodes.Add(typeof(int),      DbDataType.Int);
			typeCodes.Add(typeof(decimal),  DbDataType.Decimal);
			typeCodes.Add(typeof(long),     DbDataType.Long);
			typeCodes.Add(typeof(ulong),    DbDataType.ULong);
			typeCodes.Add(typeof(bool),     DbDataType.Bool);
			typeCodes.Add(typeof(byte),     DbDataType.Byte);
			typeCodes.Add(typeof(byte[]),   DbDataType.ByteArray);
			typeCodes.Add(typeof(DateTime), DbDataType.DateTime);
			typeCodes.Add(typeof(uint),     DbDataType.UInt);
			typeCodes.Add(typeof(char),     DbDataType.Char);
			typeCodes.Add(typeof(char[]),   DbDataType.CharArray);
			typeCodes.Add(typeof(double),   DbDataType.Double);
			typeCodes.Add(typeof(float),    DbDataType.Float);
			typeCodes.Add(typeof(sbyte),    DbDataType.SByte);
			typeCodes.Add(typeof(short),    DbDataType.Short);
			typeCodes.Add(typeof(ushort),   DbDataType.UShort);
			typeCodes.Add(typeof(Guid),     DbDataType.Guid);
			typeCodes.Add(typeof(object),   DbDataType.Object);
		}

		/// <summary>
		/// 数据库类型常量。
		/// </summary>
		private static class DbDataType
		{
			public const byte DBNull    = 0;
			public const byte Null      = 1;
			public const byte String    = 2;
			public const byte Int       = 3;
			public const byte Decimal   = 4;
			public const byte Long      = 5;
			public const byte ULong     = 6;
			public const byte Bool      = 7;
			public const byte Byte      = 8;
			public const byte ByteArray = 9;
			public const byte DateTime  = 10;
			public const byte UInt      = 11;
			public const byte Char      = 12;
			public const byte CharArray = 13;
			public const byte Double    = 14;
			public const byte Float     = 15;
			public const byte SByte     = 16;
			public const byte Short     = 17;
			public const byte UShort    = 18;
			public const byte Guid      = 19;
			public const byte Object    = 100;
		}

		static byte[] cTag;
		static IDictionary<Type, byte> typeCodes;

		#endregion

		#region 序列化方法

		/// <summary>
		/// 序列化到指定的文件。
		/// </summary>
		/// <param name="table"></param>
		/// <param name="filename"></param>
		/// <returns>写入的字节数。</returns>
		public static int Serialize(DataTable table, string filename)
		{
			using (FileStream fs = new FileStream(filename, FileMode.Create))
			using (BufferedStream bs = new BufferedStream(fs))
				return Serialize(table, bs);
		}

		/// <summary>
		/// 序列化到指定的流。
		/// </summary>
		/// <param name="table"></param>
		/// <param name="stream"></param>
		/// <returns>流的长度。</returns>
		public static int Serialize(DataTable table, Stream stream)
		{
			BinaryWriter bw = new BinaryWriter(stream);
			bw.Write(cTag);
			bw.Write(cVersion);
			byte[] codes;
			WriteColumns(bw, table, out codes);
			WriteRows(bw, table, codes);
			stream.Flush();
			return (int)stream.Length;
		}

		/// <summary>
		/// codes keeps each column's type code in column order, so rows can write their values
		/// without looking the types up again.
		/// </summary>
		private static void WriteColumns(BinaryWriter bw, DataTable table, out byte[] codes)
		{
			int count = table.Columns.Count;
			codes = new byte[count];
			bw.Write(count);
			int iCode = 0;
			byte code;
			foreach (DataColumn col in table.Columns)
			{
				WriteColumn(bw, col, out code);
				codes[iCode] = code;
				iCode++;
			}
		}

		/// <summary>
		/// Name and MaxLength are written before the type is checked, so an unsupported type throws
		/// after part of the column is already written.
		/// </summary>
		private static void WriteColumn(BinaryWriter bw, DataColumn column, out byte code)
		{
			bw.Write(column.ColumnName);
			bw.Write(column.MaxLength);
			code = GetTypeCode(column.DataType);
			bw.Write(code);
		}

		private static byte GetTypeCode(Type type)
		{
			byte code;
			if (! typeCodes.TryGetValue(type, out code))
				throw new InvalidOperationException("不支持的数据类型 " + type.FullName);
			return code;
		}

		private static void WriteRows(BinaryWriter bw, DataTable table, byte[] codes)
		{
			bw.Write(table.Rows.Count);
			foreach (DataRow row in table.Rows)
				Write(bw, row.ItemArray, codes);
		}

		private static void Write(BinaryWriter bw, object[] arr, byte[] codes)
		{
			if (arr == null)
				throw new ArgumentNullException("arr");
			for (int i = 0; i < arr.Length; i++)
				Write(bw, arr[i], codes[i]);
		}

		/// <summary>
		/// DBNull and null are checked first and written as one marker byte. In an Object column
		/// the code comes from each value's runtime type; for example, an int 5 writes code 3 and
		/// then four bytes. A type with no code, or a plain object instance whose code 100 has no
		/// case below, throws InvalidOperationException.
		/// </summary>
		private static void Write(BinaryWriter bw, object obj, byte code)
		{
			if (obj == DBNull.Value)
			{
				bw.Write(DbDataType.DBNull);
				return;
			}
			if (obj == null)
			{
				bw.Write(DbDataType.Null);
				return;
			}

			Type type;
			if (code == DbDataType.Object)
			{
				type = obj.GetType();
				code = GetTypeCode(type);
			}

			bw.Write(code);
			byte[] buffer;
			switch (code)
			{
				case DbDataType.String:
					bw.Write((string)obj);
					break;
				case DbDataType.Int:
					bw.Write((int)obj);
					break;
				case DbDataType.Decimal:
					bw.Write((decimal)obj);
					break;
				case DbDataType.Long:
					bw.Write((long)obj);
					break;
				case DbDataType.ULong:
					bw.Write((ulong)obj);
					break;
				case DbDataType.Bool:
					bw.Write((bool)obj);
					break;
				case DbDataType.Byte:
					bw.Write((byte)obj);
					break;
				case DbDataType.ByteArray:
					buffer = (byte[])obj;
					bw.Write(buffer.Length);
					bw.Write(buffer);
					break;
				case DbDataType.DateTime:
					DateTime dt = (DateTime)obj;
					// Only the ticks are stored, so DateTimeKind is lost and values read back as
					// Unspecified.
					bw.Write(dt.Ticks);
					break;
				case DbDataType.UInt:
					bw.Write((uint)obj);
					break;
				case DbDataType.Char:
					bw.Write((char)obj);
					break;
				case DbDataType.CharArray:
					char[] chs = (char[])obj;
					bw.Write(chs.Length);
					bw.Write(chs);
					break;
				case DbDataType.Double:
					bw.Write((double)obj);
					break;
				case DbDataType.Float:
					bw.Write((float)obj);
					break;
				case DbDataType.SByte:
					bw.Write((sbyte)obj);
					break;
				case DbDataType.Short:
					bw.Write((short)obj);
					break;
				case DbDataType.UShort:
					bw.Write((ushort)obj);
					break;
				case DbDataType.Guid:
					Guid guid = (Guid)obj;
					buffer = guid.ToByteArray();
					if (buffer.Length != cGuidByteLength)
						throw new InvalidOperationException("Guid.ToByteArray().Length != 16");
					bw.Write(buffer);
					break;
				default:
					throw new InvalidOperationException("不支持的数据类型 " + code);
			}
		}

		#endregion

		#region 反序列化方法

		internal static DataTable Deserialize(string filename)
		{
			int size;
			return Deserialize(filename, out size);
		}

		internal static DataTable Deserialize(string filename, out int size)
		{
			using (FileStream fs = new FileStream(filename, FileMode.Open))
				return Deserialize(fs, out size);
		}


		/// <summary>
		/// 从指定的流反序列化。
		/// </summary>
		/// <param name="stream"></param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException"></exception>
		public static DataTable Deserialize(Stream stream)
		{
			int size;
			return Deserialize(stream, out size);
		}

		/// <summary>
		/// size is read inside the using block because disposing the BinaryReader closes the
		/// stream, after which Length would throw. As a result, the caller's stream is closed on
		/// return, and size is the whole stream length.
		/// </summary>
		internal static DataTable Deserialize(Stream stream, out int size)
		{
			DataTable table = new DataTable();
			size = 0;

			// 二进制读取器
			using (BinaryReader br = new BinaryReader(stream))
			{
				// 检查文件头
				CheckHeader(br);

				// 读取列的元数据
				int columnCount = ReadColumns(br, table);

				// 读取行
				ReadRows(br, table, columnCount);

				size = (int)stream.Length;
			}

			return table;
		}

		/// <summary>
		/// 反序列化列。
		/// </summary>
		/// <param name="br"></param>
		private static int ReadColumns(BinaryReader br, DataTable table)
		{
			int count = br.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				DataColumn col = ReadColumn(br);
				table.Columns.Add(col);
			}
			return count;
		}
		
		/// <summary>
		/// 从 <see cref="BinaryReader"/> 中反序列化一列。
		/// </summary>
		/// <param name="br"></param>
		/// <returns></returns>
		private static DataColumn ReadColumn(BinaryReader br)
		{
			return new DataColumn()
			{
				ColumnName = br.ReadString(),
				MaxLength = br.ReadInt32(),
				DataType = ReadDataType(br),
			};
		}

		/// <summary>
		/// Inverse of typeCodes. Codes 0 and 1 are value markers, not column types, so they throw
		/// here like unknown codes.
		/// </summary>
		private static Type ReadDataType(BinaryReader br)
		{
			byte type = br.ReadByte();
			switch (type)
			{
				case DbDataType.String:
					return typeof(string);
				case DbDataType.Int:
					return typeof(int);
				case DbDataType.Decimal:
					return typeof(decimal);
				case DbDataType.Long:
					return typeof(long);
				case DbDataType.ULong:
					return typeof(ulong);
				case DbDataType.Bool:
					return typeof(bool);
				case DbDataType.Byte:
					return typeof(byte);
				case DbDataType.ByteArray:
					return typeof(byte[]);
				case DbDataType.DateTime:
					return typeof(DateTime);
				case DbDataType.UInt:
					return typeof(uint);
				case DbDataType.Char:
					return typeof(char);
				case DbDataType.CharArray:
					return typeof(char[]);
				case DbDataType.Double:
					return typeof(double);
				case DbDataType.Float:
					return typeof(float);
				case DbDataType.SByte:
					return typeof(sbyte);
				case DbDataType.Short:
					return typeof(short);
				case DbDataType.UShort:
					return typeof(ushort);
				case DbDataType.Guid:
					return typeof(Guid);
				case DbDataType.Object:
					return typeof(object);
				default:
					throw new InvalidOperationException("未知的列数据类型 " + type);
			}
		}

		/// <summary>
		/// 反序列化行。
		/// </summary>
		/// <param name="br"></param>
		private static void ReadRows(BinaryReader br, DataTable table, int columnCount)
		{
			int rowCount = br.ReadInt32();
			for (int i = 0; i < rowCount; i++)
			{
				object[] arr = Read(br, columnCount);
				table.Rows.Add(arr);
			}
		}

		/// <summary>
		/// 检查文件头格式和当前类的版本号是否正确。
		/// </summary>
		/// <param name="br"></param>
		private static void CheckHeader(BinaryReader br)
		{
			byte[] tag = br.ReadBytes(3);
			if (tag[0] != cTag0 || tag[1] != cTag1 || tag[2] != cTag2)
				throw new InvalidOperationException( 
					string.Format("错误的文件标识 {0}{1}{2}",
					(char)tag[0], (char)tag[1], (char)tag[2]));
			byte version = br.ReadByte();
			if (version != cVersion)
				throw new InvalidOperationException("不支持版本号 " + version);
		}

		/// <summary>
		/// 从 <see cref="BinaryReader"/> 中读取一行数据。
		/// </summary>
		/// <param name="br"></param>
		/// <returns></returns>
		private static object[] Read(BinaryReader br, int columnCount)
		{
			object[] arr = new object[columnCount];
			for (int i = 0; i < columnCount; i++)
			{
				object obj = Read(br);
				arr[i] = obj;
			}
			return arr;
		}

		/// <summary>
		/// 从 <see cref="BinaryReader"/> 中读取一个值。
		/// </summary>
		/// <param name="br"></param>
		/// <returns></returns>
		private static object Read(BinaryReader br)
		{
			byte type = br.ReadByte();
			switch (type)
			{
				case DbDataType.DBNull:
					return DBNull.Value;
				case DbDataType.Null:
					return null;
				case DbDataType.String:
					return br.ReadString();
				case DbDataType.Int:
					return br.ReadInt32();
				case DbDataType.Decimal:
					return br.ReadDecimal();
				case DbDataType.Long:
					return br.ReadInt64();
				case DbDataType.ULong:
					return br.ReadUInt64();
				case DbDataType.Bool:
					return br.ReadBoolean();
				case DbDataType.Byte:
					return br.ReadByte();
				case DbDataType.ByteArray:
					int count = br.ReadInt32();
					return br.ReadBytes(count);
				case DbDataType.DateTime:
					return new DateTime(br.ReadInt64());
				case DbDataType.UInt:
					return br.ReadUInt32();
				case DbDataType.Char:
					return br.ReadChar();
				case DbDataType.CharArray:
					count = br.ReadInt32();
					return br.ReadChars(count);
				case DbDataType.Double:
					return br.ReadDouble();
				case DbDataType.Float:
					return br.ReadSingle();
				case DbDataType.SByte:
					return br.ReadSByte();
				case DbDataType.Short:
					return br.ReadInt16();
				case DbDataType.UShort:
					return br.ReadUInt16();
				case DbDataType.Guid:
					byte[] buffer = br.ReadBytes(cGuidByteLength);
					return new Guid(buffer);
				default:
					throw new InvalidOperationException("未知的数据类型 " + type);
			}
		}

		#endregion
	}

}
