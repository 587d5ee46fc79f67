/*
 * Caches session items in the ASP.NET HttpContext.Cache and, when an external-cache threshold is
 * configured, moves large DataTables into a DataTableCache store. For such a table,
 * HttpContext.Cache holds only a DataTableCacheInfo with a weak reference, the current request
 * keeps a strong reference in HttpContext.Items, and a background thread writes the table to the
 * store. Get reloads the table from the store once the weak reference has died. The writer,
 * readers and removers of one item coordinate through a named mutex built from the session and
 * item ID, and Remove marks the info so that a pending write is skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Web;
using Galbenia.Configuration;
using System.Data;
using Galbenia.Logging;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script
{
	/// <summary>
	/// 管理Sessinon缓存和内存缓存的工具类；
	/// 实际缓存管理实现类。
	/// 为Session管理的缓存类，如果其中的代码引用了Session的其他值或方法，引用的值或方法是当前这个Session的值或方法。
	/// </summary>
	internal class NormalCacheManager : ICacheProvider
	{
        /// <summary>
        /// 是否调试中。调试模式下打印部分调试信息。
        /// </summary>
        private bool isDebugging;
        /// <summary>
        /// 影响记录数超过此值时使用外部缓存；
        /// 值为-1时强制使用外部缓存。
        /// </summary>
        private int recordThreshold = Int32.MinValue;

        /// <summary>
        /// Exists only when the threshold setting is present, which is also what turns
        /// UseExternalCache on.
        /// </summary>
        private DataTableCache tableCache;
        /// <summary>
        /// LoadCache keeps its own view parameters for each call and does not use these.
        /// </summary>
        private string filter = string.Empty;
        private string sort  = string.Empty;

        /// <summary>
        /// 转储缓存外部线程的启动参数。
        /// </summary>
        private sealed class ThreadStartParam
        {
            /// <summary>
            /// Snapshot handed to the writer thread: the item's identity, the info shared with
            /// Remove, and the table to write.
            /// </summary>
            public string SessionID;
            public string ItemID;
            public DataTableCacheInfo Info;
            public DataTable Table;
        }
        /// <summary>
        /// Placeholder kept in HttpContext.Cache in place of a large table; Remove, LoadCache and
        /// the writer thread each lock this same instance when touching its fields.
        /// </summary>
        private sealed class DataTableCacheInfo
        {
            /// <summary>
            /// Weak, so the garbage collector may reclaim the table once no request holds it in
            /// HttpContext.Items; it is null after LoadCache has seen the table collected, or when
            /// CheckRestoreCache created the info.
            /// </summary>
            public WeakReference TableReference;
            /// <summary>
            /// Set by Remove so that a writer thread that has not yet written skips the write.
            /// </summary>
            public bool Removed;
        }

        public NormalCacheManager(bool isDebugging)
		{
            this.isDebugging = isDebugging;

            string text = AppSettings.GetString("SessionCache.ExternalCacheRecordThreshold");
            if (!String.IsNullOrEmpty(text))
            {
                // Values below -1 are clamped. For example, "500" sends tables with more than 500
                // rows to the store, while "-7" becomes -1 and, because Rows.Count > -1 always
                // holds, sends every DataTable there. Non-numeric text makes Int32.Parse throw
                // here.
                this.recordThreshold = Math.Max(Int32.Parse(text), -1);

                //不管有没开启外部缓存，都需要重建
                text = AppSettings.GetString("SessionCache.ExternalCacheProvider");
                // Only the value memcached, in any letter case, selects the memcached store;
                // anything else, including a missing setting, passes false.
                bool enableMemcache = (text != null && text.ToLower() == "memcached");

                string path = AppSettings.GetString("SessionCache.FilePath");
                this.tableCache = new DataTableCache(enableMemcache, path, isDebugging);
                // Entries left in the store from an earlier run are discarded at startup; ClearAll
                // logs failures instead of throwing them.
                ClearAll();
            }
		}
		#region ICacheProvider 成员
		public void Add(string sessionID, string itemID, Object data)
		{
			string key = SessionCacheManager.GetCacheKey(sessionID, itemID);
			HttpContext context = HttpContext.Current;
			System.Web.Caching.Cache cache = context.Cache;
            // Only DataTables above the threshold take the external path; everything else lives in
            // HttpContext.Cache for at most 12 hours, with no sliding expiration.
            if (!GetNeedExternalCache(data))
			{
				cache.Insert(key, data, null, DateTime.Now.AddHours(12), TimeSpan.Zero);
			}
			else
			{
                DataTable table = (DataTable)data;
                // The table name is overwritten with the item ID, and Get sets it again after a
                // reload.
                table.TableName = itemID;
                DataTableCache.InitCacheInfo(table);

                DataTableCacheInfo info = new DataTableCacheInfo();
                info.TableReference = new WeakReference(table);
                // Inserted with no expiration; the table itself stays reachable only through the
                // weak reference and the request items.
                cache.Insert(key, info);

                //包存DataTable(减少Session占用内存)
                context.Items[key] = table;

				// The caller returns without waiting for the write; the item's named mutex lets
				// readers and Remove wait for it when they need the written data.
				Thread thread = new Thread(Thread_WriteDataTable);
				thread.IsBackground = true;
				ThreadStartParam param = new ThreadStartParam();
                param.Info = info;
                param.SessionID = sessionID;
                param.ItemID = itemID;
				param.Table = table;
				thread.Start(param);
			}
		}
		public void Clear(string sessionID)
		{            
            // External entries are cleared first, then every HttpContext.Cache key that starts
            // with "__" plus the session ID is removed.
            if (UseExternalCache)
            {
                tableCache.Clear(sessionID);
            }
             
            string match = "__" + sessionID;
			IList<string> keys = new List<string>();

			System.Web.Caching.Cache cache = System.Web.HttpContext.Current.Cache;
			foreach (DictionaryEntry item in cache)
			{
				string key = (string)item.Key;
				if (key.StartsWith(match))
				{					
					keys.Add(key);
				}
			}
			// Keys are collected in a first pass so that the cache is not modified while it is
			// being enumerated.
			foreach (string key in keys)
			{
				cache.Remove(key);
			}
		}
		public void ClearAll()
		{
            // Without a configured threshold there is no external store to clear, and
            // HttpContext.Cache entries are left alone.
            if (this.tableCache == null)
                return;

            try
            {
                tableCache.ClearAll();
            }
			catch (Exception ex)
			{
                Log.Fatal("清理所有缓存失败", ex);
			}
        }
		public Object Get(string sessionID, string itemID)
		{
			System.Web.HttpContext context = HttpContext.Current;
			string cacheKey = SessionCacheManager.GetCacheKey(sessionID, itemID);
			object answer = context.Cache.Get(cacheKey);
            // A miss triggers recovery unless the request's items carry the key with a "_removed"
            // suffix.
            if (answer == null && !context.Items.Contains(cacheKey + "_removed"))
            {
                if (UseExternalCache)
                {
                    // cache 丢失可能是由外部线程在保存或清理
                    if (!CheckRestoreCache(context, sessionID, itemID, cacheKey, ref answer))
                    {
                        // The store does not hold the item yet, possibly because a writer thread
                        // is still busy; after waiting on its mutex, the store is checked once
                        // more.
                        Stopwatch watch = Stopwatch.StartNew();
                        bool waited = WaitWriteEnd("取缓存时", sessionID, itemID, watch);
                        if (waited)
                        {
                            CheckRestoreCache(context, sessionID, itemID, cacheKey, ref answer);
                        }
                    }
                }

                if (answer == null)
                {
                    DebugLogState("缓存丢失：{0}", sessionID, itemID);
                }
			}
			// For an external item, the table comes from this request's items if present,
			// otherwise from LoadCache. It is then kept in the request items so that later calls
			// in the same request skip the reload.
			if (answer is DataTableCacheInfo)
			{
                //------------------ DataTable被回收 ------------------------------------                             
                DataTableCacheInfo info = (DataTableCacheInfo)answer;
                answer = context.Items[cacheKey];
                // If LoadCache returns null, answer stays null, so Get returns null rather than
                // the placeholder.
                if(answer == null)
                {
                    DataTable table = LoadCache(sessionID, itemID, info);
                    if (table != null)
                    {
                        table.TableName = itemID;
                        answer = table;
                        context.Items[cacheKey] = answer;
                    }
                }
            }
			return answer;                
		}
		public void Remove(string sessionID, string itemID)
		{
			// A null session ID stands for the current session as reported by SessionCacheManager.
			if (sessionID == null)
			{
				sessionID = SessionCacheManager.SessionID;
			}
			string key = SessionCacheManager.GetCacheKey(sessionID, itemID);
			HttpContext context = HttpContext.Current;
			System.Web.Caching.Cache cache = context.Cache;

            // The external store is skipped while the request items carry "__initializing".
            if(tableCache != null && !context.Items.Contains("__initializing"))
            {
                object info = cache.Get(key);
                bool hasCacheInfo = (info is DataTableCacheInfo);
                // Any other cached object is an in-memory value with nothing stored outside; a
                // missing entry may still have a stored copy, which RemoveTableCache checks for.
                if (info == null || hasCacheInfo)
                {
                    if (hasCacheInfo)
                    {
                        // Removed is set before the wait, so a writer that has not yet taken the
                        // mutex will skip its write.
                        lock (info)
                        {
                            ((DataTableCacheInfo)info).Removed = true;
                        }
                        // A write already running would put the entry back after this removal.
                        WaitWriteEnd("移除缓存时", sessionID, itemID, Stopwatch.StartNew());
                    }
                    RemoveTableCache(hasCacheInfo, sessionID, itemID);
                }
            }            
            // The HttpContext.Cache entry is removed whichever branch ran above.
            SessionCacheManager.RemoveFromHttpContextCache(cache, key);               
		}
		#endregion

        /// <summary>
        /// 获取互斥体名称；
        /// 名称最大只能为260字符。
        /// </summary>
        /// <param name="sessionID">会话ID</param>
        /// <param name="itemID">缓存项目ID</param>
        /// <returns>互斥体名称</returns>
        private string GetMutexName(string sessionID, string itemID)
        {
            string name = sessionID + '_' + itemID;
            // Example: a 250-character session ID, the underscore and a 20-character item ID give
            // 271 characters, which are cut to the first 260; items whose names share those 260
            // characters then share one mutex.
            if(name.Length <= 260)
            {
                return name;
            }
            else
            {
                return name.Substring(0, 260);
            }
        }
        /// <summary>
        /// 加载缓存。
        /// 如果缓存的表被回收，则需要读取转储的缓存表。
        /// </summary>
        /// <param name="sessionID"></param>
        /// <param name="itemID"></param>
        /// <param name="cacheInfo"></param>
        /// <returns></returns>
        private DataTable LoadCache(string sessionID,string itemID,DataTableCacheInfo cacheInfo)
        {
            //------------------ DataTable被回收 ------------------------------------           
            //保留视图参数
            string filter = null;
            string sort = null;
            // The view's filter and sort are read only while the old table is still reachable.
            if (cacheInfo.TableReference != null && (DataTable)cacheInfo.TableReference.Target != null)
            {
                filter = (cacheInfo.TableReference.Target as DataTable).DefaultView.RowFilter;
                sort = (cacheInfo.TableReference.Target as DataTable).DefaultView.Sort;
            }

            // 表未被回收
            if (cacheInfo.TableReference != null && cacheInfo.TableReference.IsAlive)
            {
                DebugLogState("表没被回收：{0}", sessionID, itemID);
                // A live table is returned as is, without touching the store.
                return (DataTable)cacheInfo.TableReference.Target;
            }

            // 表已被回收
            if (cacheInfo.TableReference != null)
            {
                lock (cacheInfo)
                {
                    // Clearing the reference under the lock records that this table is gone, so
                    // later calls go straight to the store.
                    cacheInfo.TableReference = null;
                }
                DebugLogState("表已被回收：{0}", sessionID, itemID);
            }

            // 外部线程可能还未完成转储
            Stopwatch watch = Stopwatch.StartNew();
            // The read happens only after any writer running at this moment has finished.
            WaitWriteEnd("读缓存时", sessionID, itemID, watch);

            DataTable table = tableCache.Read(sessionID, itemID, watch);
            if (table == null)
                return null;

            //还原视图参数
            if (filter != null)
            {
                table.DefaultView.RowFilter = filter;
                table.DefaultView.Sort = sort;
            }
            return table;
        }
        /// <summary>
        /// 等待外部线程完成缓存写入。
        /// </summary>
        /// <returns>如果发生了等待，返回为true。</returns>
        private bool WaitWriteEnd(string state, string sessionID, string itemID, Stopwatch watch)
        {
            string mutexName = GetMutexName(sessionID, itemID);
            bool createdNew;
            // The mutex is opened without taking ownership; if createdNew is true, no writer had
            // the name open, and the method returns false at once.
            using (Mutex mutex = new Mutex(false, mutexName, out createdNew))
            {
                if (!createdNew)
                {
                    try
                    {
                        // Blocks until the current owner releases the mutex. An
                        // AbandonedMutexException means the owner ended without releasing, and the
                        // wait still grants ownership, so ReleaseMutex is valid either way.
                        mutex.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                    }
                    // Ownership is given back immediately, since the wait only serves to let the
                    // writer finish.
                    mutex.ReleaseMutex();
                    DebugLog("{0}等待缓存写完成：费时 {1:n0}毫秒，SessionID {2}，ItemID {3}", state, watch.ElapsedMilliseconds, sessionID, itemID);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 输出调试信息，级别为信息性。
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        private void DebugLog(string format, params Object[] args)
        {
            if (!isDebugging) return;
            string message = String.Format(format, args);
            Log.Info(message);
        }
        private void DebugLogState(string format, string sessionID, string itemID)
        {
            string info = DataTableCache.FormatCacheID(sessionID, itemID);
            // The formatted cache ID is the only argument, so formats passed here use only {0}.
            DebugLog(format, info);
        }
        private bool GetNeedExternalCache(object data)
        {
            if (UseExternalCache && data is DataTable)
            {
                DataTable table = (DataTable)data;
                // Example: with a threshold of 100, a 101-row table goes to the store and a
                // 100-row table stays in memory.
                return table.Rows.Count > this.recordThreshold;
            }
            return false;
        }
        /// <summary>
        /// 检查是否可恢复缓存表。
        /// </summary>
        /// <returns>如果可以恢复，返回为true。</returns>
        private bool CheckRestoreCache(HttpContext context, string sessionID, string itemID,
            string key, ref object answer)
        {
            // 缓存丢失可能是由外部线程在保存
            if (!tableCache.Exists(sessionID, itemID))
            {
                return false;
            }
            // The new placeholder has no table reference, so Get goes straight to LoadCache, which
            // reads the table from the store.
            answer = new DataTableCacheInfo();
            context.Cache.Insert(key, answer);
            DebugLogState("表恢复使用缓存：{0}", sessionID, itemID);
            return true;
        }

        private void Thread_WriteDataTable(Object state)
        {
            ThreadStartParam param = (ThreadStartParam)state;
            string sessionID = param.SessionID;
            string itemID = param.ItemID;

            Mutex mutex = null;
            bool ownsMutex = false;
            try
            {
                Stopwatch watch = Stopwatch.StartNew();
                // An earlier write of the same item is allowed to finish first.
                WaitWriteEnd("写缓存时", sessionID, itemID, watch);

                string mutexName = GetMutexName(sessionID, itemID);
                // The creator of the mutex owns it at once; otherwise the thread waits to own it.
                // ReleaseMutex is called only when ownsMutex is true.
                mutex = new Mutex(true, mutexName, out ownsMutex);
                if (!ownsMutex)
                {
                    try
                    {
                        mutex.WaitOne();
                    }
                    catch (AbandonedMutexException)
                    {
                    }
                    ownsMutex = true;
                }

                // An item removed before its write started is not written.
                bool removed;
                // Read under the same lock that Remove takes when setting the flag.
                lock (param.Info)
                {
                    removed = param.Info.Removed;
                }
                if (!removed)
                {
                    // *********** Stream 的写入是费时的 ***********
                    tableCache.Write(sessionID, itemID, param.Table, watch);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged as fatal and not rethrown, so the thread then ends normally.
                string message = String.Format("写表到缓存“{0}”失败", DataTableCache.FormatCacheID(sessionID, itemID));
                Log.Fatal(message, ex);
            }
            finally
            {
                // Dropping this reference leaves the table reachable only through the request
                // items and the weak reference.
                param.Table = null; //主线程会释放缓存表

                if (mutex != null)
                {
                    if (ownsMutex)
                    {
                        mutex.ReleaseMutex();
                    }
                    // Close releases the handle; the named mutex goes away once no thread holds it
                    // open, which lets WaitWriteEnd see createdNew again.
                    mutex.Close();
                }
            }
        }

        private void RemoveTableCache(bool hasCacheInfo, string sessionID, string itemID)
        {
            int start = Environment.TickCount;
            // With a placeholder, a stored copy is assumed and removed directly; otherwise Exists
            // is asked first.
            if(hasCacheInfo || tableCache.Exists(sessionID, itemID))
            {
                tableCache.Remove(sessionID, itemID);
            }
            int spent = Environment.TickCount - start;
            // Removals that take over 1000 ms by the tick count are logged with their cache key.
            if (spent > 1000)
            {
                string key = SessionCacheManager.GetCacheKey(sessionID, itemID);
                Log.Info(String.Format("移除TableCache“{0}”费时 {1}", key, spent));
            }
        }
        private bool UseExternalCache
        {
            get
            {
                // The Int32.MinValue default means no threshold was configured; after the
                // constructor's clamp, any configured value is at least -1.
                return this.recordThreshold >= -1;
            }
        }
    }
}
