/*
 * Drains the shared log queue on one background thread and writes each item to database tables, or
 * hands it to pluggable log managers. The static constructor reads the LogModule settings,
 * optionally loads ILogManager and IWeblogManager implementations by reflection, and starts
 * DoWrite. DoWrite waits on LogQueue.WaitHandle, empties LogQueue.Queue under its lock and passes
 * the items to WriteItems. WriteItems checks the log tables once per connection string, sends each
 * item by runtime type to a writer, and flushes the batch lists when BatchInsertCount is above 1.
 * The batch lists, insert templates, column lengths and per-visitor caches are static and are read
 * and changed by the writer thread.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Threading;

using Galbenia.Logging;
using Galbenia.Common;

using Galbenia.Configuration;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using DbType = Galbenia.Web.Script.DbType;

namespace Galbenia.Web.Extensions.Logging {
	/// <summary>
	/// 解析队列的日志项，分类写入到数据库中。
	/// </summary>
	internal static class LogWriter {
		/// <summary>
		/// Numeric values are stored in the type column when an item carries no RequestType of its
		/// own: Get = 0, Resource = 1, Ajax = 2, Error = 3.
		/// </summary>
		private enum RequestType { Get, Resource, Ajax, Error }
		/// <summary>
		/// A URL containing this marker is treated as an ajax method call and is rewritten by
		/// ParseMethodUrl.
		/// </summary>
		private const string cAjax = ".ajax";

		/// <summary>
		/// The only thread that runs DoWrite; its IsAlive also controls the DoWrite loop.
		/// </summary>
		private static Thread writeThread = null;
		private static Hashtable lastPages = Hashtable.Synchronized(new Hashtable());
		/// <summary>
		/// Maps the same visitor key to the last connection string seen on a request that had a
		/// session; DealWebLogItemConnectionString reuses it for session-less requests.
		/// </summary>
		private static Hashtable lastConnectionStrings = Hashtable.Synchronized(new Hashtable());
		/// <summary>
		/// Defaults are used until CheckMySqlTable reads the real column lengths; these fields are
		/// static, so the most recently checked MySQL database sets them for every connection.
		/// </summary>
		private static int maxSqlLen = 2000;
		private static int webLogParamsLen = 200, sqlLogParamsLen = 200;

		/// <summary>
		/// Rows wait in these four lists only when batching is on (BatchInsertCount &gt; 1);
		/// DoMakeInsert empties each list after a successful flush, and WriteItems empties all of
		/// them on failure.
		/// </summary>
		private static IList<HashObject> batchWebLogDataList = new List<HashObject>();
		private static IList<HashObject> batchSqlLogDataList = new List<HashObject>();
		private static IList<HashObject> batchGalbeniaLogDataList = new List<HashObject>();
		private static IList<HashObject> batchClientLogDataList = new List<HashObject>();
		/// <summary>
		/// Holds one INSERT prefix per table name, built from the first batched row for that table
		/// and kept for the life of the process.
		/// </summary>
		private static IDictionary<string, string> logTableInsertTemplates = new Dictionary<string, string>();

		/// <summary>
		/// Times the interval between online-user cleanups in DoWrite's passes.
		/// </summary>
		private static System.Diagnostics.Stopwatch _writerWatch;
		/// <summary>
		/// Default 1 turns batching off and inserts every row on its own; a larger value both turns
		/// batching on and caps the number of rows per INSERT statement.
		/// </summary>
		private static int BatchInsertCount;
		private static readonly bool debugOnlineClear;
		private static readonly int LogItemWriteDelay;
		private static readonly bool LogItemGalbeniaLogToDB;
		private static readonly bool IsLogWeblog;
		private static readonly bool LogIpLocation;
		private static readonly string LogManagerType;
		private static readonly string WebLogManagerType;
		/// <summary>
		/// Keyed by lower-cased database name and filled only by CheckSql2000Table, so only SQL
		/// Server 2000 databases get optional-column flags.
		/// </summary>
		private static IDictionary<string, LogTableInfo> profileLogTableInfo = new Dictionary<string, LogTableInfo>();

		/// <summary>
		/// Manager creation comes before the thread starts, so no item is written before LogManager
		/// and WebLogManager are settled. If creation throws, LogEnabled is set to false and the
		/// exception leaves the type initializer, so later use of this class throws
		/// TypeInitializationException.
		/// </summary>
		static LogWriter() {
			BatchInsertCount = AppSettings.GetInt("LogModule.BatchInsertCount", 1);
			debugOnlineClear = AppSettings.GetBool("LogModule.DebugOnlineClear");
			LogItemWriteDelay = AppSettings.GetInt("LogModule.LogItemWriteDelay", 1);
			LogItemGalbeniaLogToDB = AppSettings.GetBool("LogModule.GalbeniaLogToDB", false);
			IsLogWeblog = AppSettings.GetBool("LogModule.LogWeblog", false);
			LogIpLocation = AppSettings.GetBool("LogModule.LogIpLocation", false);
			LogManagerType = AppSettings.GetString("LogModule.LogManagerType");

			WebLogManagerType = AppSettings.GetString("LogModule.WebLogManagerType");

            // Order matters: CreateWeblogManager does nothing once a LogManager exists.
            CreateNosqlLogManager();
            CreateWeblogManager();
			
			// A background thread does not keep the process alive at shutdown, and lowest priority
			// keeps log writing behind request work.
			writeThread = new Thread(DoWrite);
			writeThread.Priority = ThreadPriority.Lowest;
			writeThread.IsBackground = true;
			writeThread.Start();

			// 关键：标记LogModule已经开始。如果LogModule启动之前出现了异常，则LogQueue可以保存报错日志
			LogQueue.LogModuleStarted = true;
			LogInfo("LogWriter 启动");

			//初始化客户端日志的支持
			Settings.ClientSpeedLogger = new ClientSpeedLogger();
			Settings.ClientInfoLogger = new ClientInfoLogger();

			if(LogItemGalbeniaLogToDB) {
				Log.RegisterGalbeniaLog(new GalbeniaLog());
				LogInfo("GalbeniaLog写入数据库");
			}
		}

        /// <summary>
        /// Expects "TypeName,AssemblyName"; with fewer than two comma-separated parts it does
        /// nothing, and parts after the second are ignored. A type that is not found or is not an
        /// ILogManager leaves LogManager null, so the database paths are used instead.
        /// </summary>
        private static void CreateNosqlLogManager()
        {
            if (string.IsNullOrEmpty(LogManagerType)) return;
            string[] parts = LogManagerType.Split(',');
            if (parts.Length < 2) return;
            string typeName = parts[0];
            string assName = parts[1];
            try
            {
                LogManager = Assembly.Load(parts[1]).CreateInstance(parts[0]) as ILogManager;
                LogInfo("CreateNosqlLogManager 成功!");
            }
            catch (Exception err)
            {
                // Logging is turned off before rethrowing so the queue stops collecting items that
                // would have no writer.
                LogQueue.LogEnabled = false;
                throw new Exception("创建日志管理对象出错，请检查Web.config中“LogModule.LogManagerType”配置是否正确", err);
            }
        }

        /// <summary>
        /// Same "TypeName,AssemblyName" format. Because IsRun is called on the result, a type that
        /// is not found or is not an IWeblogManager makes the call throw, which takes the catch
        /// path.
        /// </summary>
        private static void CreateWeblogManager()
        {
            if (string.IsNullOrEmpty(WebLogManagerType) || LogManager != null) return;
            string[] parts = WebLogManagerType.Split(',');
            if (parts.Length < 2) return;
            try
            {
                WebLogManager = Assembly.Load(parts[1]).CreateInstance(parts[0]) as IWeblogManager;
                LogInfo("CreateWeblogManager 成功/失败=" + WebLogManager.IsRun());
            }
            catch (Exception err)
            {
                LogQueue.LogEnabled = false;
                throw new Exception("创建日志管理对象出错，请检查Web.config中“LogModule.WebLogManagerType”配置是否正确", err);
            }
        }
        private static ILogManager _logManager;
        /// <summary>
        /// When set, this manager receives all web and SQL log rows, and the database writers for
        /// those two kinds return early.
        /// </summary>
        public static ILogManager LogManager
        {
            get { return _logManager; }
            set { _logManager = value; }
        }

        private static IWeblogManager _webLogManager;
        /// <summary>
        /// Used for web and client logs only while IsRun() is true; rows also go to the database
        /// only when its IsWriteMySql is true.
        /// </summary>
        public static IWeblogManager WebLogManager
        {
            get { return _webLogManager; }
            set { _webLogManager = value; }
        }
        /// <summary>
        /// 注册nosql日志数据管理器
        /// </summary>
        /// <param name="logManager"></param>
        public static void RegisterLogManager(ILogManager logManager)
        {
            // Replaces LogManager at run time; from then on web and SQL logs bypass both
            // WebLogManager and the database.
            if (logManager == null)
            {
                throw new Exception("注册sqllog数据管理器sqlLogWriter不能为null");
            }
            LogManager = logManager;
            LogInfo("RegisterLogManager 成功!");

        }
		/// <summary>
		/// Has no body; calling it still runs the static constructor first if the type is not yet
		/// initialized, which starts the writer thread.
		/// </summary>
		internal static void Start() {
		}

        //写日志记录对象
		private static void DoWrite() {
			// Runs only on writeThread. Each pass waits for a signal, copies all queued items out,
			// writes them, then sleeps before waiting again.
			LogInfo("LogWriter 开始");
			// Old rotated Galbenia log files are pruned once, when the thread starts.
			CheckGalbeniaLogFile();
			_writerWatch = System.Diagnostics.Stopwatch.StartNew();
			// The condition stays true while this thread runs; the loop ends only when WriteItems
			// aborts the thread after too many failures.
			while(writeThread.IsAlive) {
				// Resetting before the queue is emptied, not after, keeps a signal raised while
				// items are being copied out, so the next WaitOne returns at once instead of
				// leaving those items waiting.
				LogQueue.WaitHandle.WaitOne();
				LogQueue.WaitHandle.Reset();
				IList<LogItem> items = new List<LogItem>();
				// Items are copied out under the lock so the slow database writes run without
				// holding it.
				lock(LogQueue.Queue) {
					while(LogQueue.Queue.Count > 0) {
						items.Add(LogQueue.Queue.Dequeue());
					}
				}
				WriteItems(items);
                // With the default of 1 ms, or 10 ms when the setting is 0 or less, the pause lets
                // more items gather before the next pass.
                Thread.Sleep(LogItemWriteDelay > 0 ? LogItemWriteDelay : 10);
			}
		}

		/// <summary>
		/// Opens one connection on the master connection string per pass and uses it for every item
		/// bound to that database and for the batch flush; items bound to other databases get their
		/// own connection in WriteCustomItem.
		/// </summary>
		private static void WriteItems(IList<LogItem> items) {
			try {
				var connectionString = LogQueue.ConnectionString;
				using(var db = new DbHelper(connectionString, false, false)) {
					db.IsLoggingSql = false;
					CheckCreateLogTables(db, connectionString);

					foreach(LogItem item in items) {
						WriteItemByDBHelper(connectionString, db, item);
					}
					// With batching off, every row was already inserted inside
					// WriteItemByDBHelper.
					if(BatchInsertCount > 1) {
						BatchWriteItems(db);
					}
				}

				// 删除旧的在线用户数据
				DealOnlineDataAndWait();
			} catch(Exception err) {
				// Rows already batched from a failed pass are dropped so they are never combined
				// with the next pass; items of that pass are not written again.
				batchSqlLogDataList.Clear();
				batchWebLogDataList.Clear();
				batchClientLogDataList.Clear();
				batchGalbeniaLogDataList.Clear();

				// ErrorCount is shared and incremented atomically and is not reset here. For
				// example, with MaxErrorCount 10, failures 1 to 10 are only logged and the 11th
				// turns database logging off, empties the queue and aborts this thread.
				if(Interlocked.Increment(ref LogModuleDDL.ErrorCount) > LogModuleDDL.MaxErrorCount) {
					// 停止写日志
					LogQueue.LogDbEnabled = false;
					LogQueue.LogModuleStarted = false;
					lock(LogQueue.Queue) {
						LogQueue.Queue.Clear();
					}

					Log.ErrorText(string.Format("写日志失败{0}次，日志相关功能将自动停用，待运维恢复日志数据库访问并重启程序。", LogModuleDDL.MaxErrorCount), err);
					writeThread.Abort();
				} else {
					Log.ErrorText(string.Format("写日志出错，第{0}次", LogModuleDDL.ErrorCount), err);
				}
			}
		}

        /// <summary>
        /// Builds the same fields as the database path with db null, so the row count goes under
        /// rowCount, and then adds the full SQL text without truncation to maxSqlLen.
        /// </summary>
        private static void doSqlLogManager(SqlLogItem sqlLogItem)
        {
            HashObject data = GetSqlLogData(sqlLogItem, null);

            data["_sql"] = sqlLogItem.Sql;
            LogManager.WriteSqlLog(data);
        }

		/// <summary>
		/// An item with no connection string, or with exactly the master string, is written on the
		/// shared connection and batched when enabled; any other string gets a new connection and a
		/// direct insert. The comparison is exact string equality.
		/// </summary>
		private static void WriteItemByDBHelper(string masterConnectionString, DbHelper db, LogItem item) {
			// 处理webLogItem.ConnectionString
			DealWebLogItemConnectionString(item);

			string connectionString = item.ConnectionString;
			if(string.IsNullOrEmpty(connectionString) || connectionString == masterConnectionString) {
				// 核心数据库，使用原始连接进行批量插入
				WriteItem(db, item, BatchInsertCount > 1);
			} else {
				// 独立数据库，需要新建立连接，单行插入即可
				WriteCustomItem(item, connectionString);
			}
		}
		/// <summary>
		/// 处理webLogItem.ConnectionString
		/// </summary>
		private static void DealWebLogItemConnectionString(LogItem item) {
			// Only web items that have no connection string and no session are filled in, from the
			// last connection string recorded for the same visitor key.
			if(item.ConnectionString == null && item is WebLogItem) {
				WebLogItem webLogItem = (WebLogItem)item;
				int userID = GetItemUserID(webLogItem);
				if(webLogItem.SessionId == null && lastConnectionStrings.ContainsKey(userID)) {
					// 当页面在Application_Start和Session_Start中请求内容时，还未设置好ConnectionString，
					// 此时使用lastConnectionStrings来设置到webLogItem中
					item.ConnectionString = (string)lastConnectionStrings[userID];
				}
			}
		}
		/// <summary>
		/// Opens and disposes a connection for each such item; the table check is cached per
		/// connection string, so only the first item for a database pays for it.
		/// </summary>
		private static void WriteCustomItem(LogItem item, string connectionString) {
			using(var db = new DbHelper(connectionString, false, false)) {
				db.IsLoggingSql = false;
				CheckCreateLogTables(db, connectionString);
				WriteItem(db, item, false);
			}
		}

		/// <summary>
		/// Runs after every pass. Timed-out online users are cleared at most once per 60 seconds of
		/// stopwatch time, and only on a pass, so with no log traffic the thread stays in WaitOne
		/// and no clearing happens.
		/// </summary>
		private static void DealOnlineDataAndWait() {
			// 只要写日志，都会操作在线用户表
			if(false == Settings.OnlineUserManager) {
				_writerWatch.Stop();
				// 无需删除过期数据
				return;
			}
			if(debugOnlineClear)
				Log.Debug("[LM] HasOnlineTable=" + LogModuleDDL.HasOnlineTable);
			if(false == LogModuleDDL.HasOnlineTable) {
				// 不记录在线用户情况
				return;
			}

			// 每分钟删除过期数据，默认20分钟没有访问则为过期时间
			long t = _writerWatch.ElapsedMilliseconds;
			if(debugOnlineClear)
				Log.Debug("[LM] t=" + t);
			// For example, a pass at 61 s clears and restarts the watch, while a pass at 59 s does
			// nothing. The argument is 60 * 20 = 1200.
			if(t > 60 * 1000) {
				_writerWatch.Reset();
				_writerWatch.Start();
				if(debugOnlineClear)
					Log.Debug("[LM] OnlineClear");
				OnlineUserManager.CustomOnlineUserManager.ClearTimeOut(60 * 20);
			}
		}

		/// <summary>
		/// Dumps the public instance fields of primitive type as "[name] value" lines into the
		/// error log, skipping ConnectionString and null or empty values.
		/// </summary>
		private static void WriteItemToFile(string error, LogItem item) {
			StringBuilder sb = new StringBuilder();
			sb.Append("写日志出错：").Append(error.Replace('\n', ' ')).AppendLine();
			BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
			foreach(FieldInfo field in item.GetType().GetFields(flags)) {
				if(false == ReflectionUtils.IsPrimitiveType(field.FieldType))
					continue;

				string name = field.Name;
				object value = field.GetValue(item);

				if(name == "ConnectionString")
					continue;	// skip field ConnectionString
				if(value == null)
					continue;	// null
				if(value.GetType() == typeof(string) && (string)value == "")
					continue;	// empty string
				sb.Append('[').Append(name).Append("] ").Append(value).AppendLine();
			}
			Log.ErrorText(sb.ToString(), null);
		}

		/// <summary>
		/// Chooses a writer by runtime type in this order, so the first matching type wins; an item
		/// of no listed type is dropped. Only web, SQL, client and Galbenia items follow isBatch;
		/// the others always insert directly.
		/// </summary>
		private static void WriteItem(DbHelper db, LogItem item, bool isBatch) {
			if(item is WebLogItem) {
				WriteWebLog((WebLogItem)item, db, isBatch);
			} else if(item is SqlLogItem) {
				WriteSqlLog((SqlLogItem)item, db, isBatch);
			} else if(item is ClientLogItem) {
				WriteClientLog((ClientLogItem)item, db, isBatch);
			} else if(item is GalbeniaLogItem) {
				WriteGalbeniaLog((GalbeniaLogItem)item, db, isBatch);
			} else if(item is ClientSpeedLogItem) {
				WriteClientSpeedLog((ClientSpeedLogItem)item, db);
			} else if(item is ExplainLogItem) {
				SaveExplainLog((ExplainLogItem)item, db);
			} else if(item is ClientInfoLogItem) {
				WriteClientInfoLog((ClientInfoLogItem)item, db);
			}
		}

		/// <summary>
		/// Keyed by lower-cased connection string; an entry is set only after every check has
		/// finished, so a check that throws is tried again on the next pass.
		/// </summary>
		private static Hashtable logTablesChecked = new Hashtable();

		/// <summary>
		/// After the base tables exist, adds later columns or reads column flags depending on
		/// database type, then trims each table to its configured maximum row count.
		/// </summary>
		private static void CheckCreateLogTables(DbHelper db, string connectionString) {
			// 检查localhost_local_log数据库是否初始化
			string checkKey = connectionString.ToLower();
			if(logTablesChecked[checkKey] == null) {
				LogModuleDDL.CheckCreateLogTables(db);

				// 检查是否有新增字段
				if(db.DbType == DbType.MySql) {
					CheckMySqlTable(db);
				} else if(db.DbType == DbType.SqlServer2000) {
					CheckSql2000Table(db);
				}

				// 检查是否需要清理过期数据
				ClearLogRecords(db, "LogModule.MaxGalbeniaLogRecordCount", "carpalog");
				// Each table uses its own setting; ClearLogRecords skips the trim when the setting
				// is 0 or less.
				ClearLogRecords(db, "LogModule.MaxExplainLogRecordCount", "explainlog");
				ClearLogRecords(db, "LogModule.MaxWebLogRecordCount", "weblog");
				ClearLogRecords(db, "LogModule.MaxSqlLogRecordCount", "sqllog");
				ClearLogRecords(db, "LogModule.MaxClientLogRecordCount", "clientlog");
				ClearLogRecords(db, "LogModule.MaxClientInfoRecordCount", "clientinfo");

				logTablesChecked[checkKey] = true;
			}
		}

		/// <summary>
		/// Column lengths are read before columns are added. One try block covers all the steps, so
		/// a failure skips the remaining columns and is only logged.
		/// </summary>
		private static void CheckMySqlTable(DbHelper db) {
			try {
				maxSqlLen = GetFieldLen(db, "sqllog", "_sql");
				webLogParamsLen = GetFieldLen(db, "weblog", "params");
				sqlLogParamsLen = GetFieldLen(db, "sqllog", "params");

				// 以下字段为后面添加
				CreateMySqlLogTableField(db, "weblog", "domain", "varchar(200) comment '服务器域名'");
				CreateMySqlLogTableField(db, "weblog", "server", "varchar(50) comment '服务器主机名'");
				CreateMySqlLogTableField(db, "weblog", "requestbytes", "int(10) unsigned comment '客户端请求字节数'");
				CreateMySqlLogTableField(db, "weblog", "responsebytes", "int(10) unsigned comment '服务器返回字节数'");
				// The index clause is part of the column definition text, so the generated ALTER
				// TABLE adds the column and its index in one statement.
				CreateMySqlLogTableField(db, "weblog", "requestguid", "bigint(20) unsigned comment '请求ID', add index(requestguid)");
				CreateMySqlLogTableField(db, "weblog", "millisecond", "int(6) comment '请求时间对应的毫秒'");

				CreateMySqlLogTableField(db, "sqllog", "stack", "text comment '调用堆栈'");
				CreateMySqlLogTableField(db, "sqllog", "domain", "varchar(200) comment '服务器域名'");
				CreateMySqlLogTableField(db, "sqllog", "requestguid", "bigint(20) unsigned comment '请求ID,关联weblog表', add index(requestguid)");
			} catch(Exception err) {
				Log.Error("GetFieldLen 出错", err);
			}
		}

		/// <summary>
		/// Records which optional columns exist rather than adding them; the web and SQL writers
		/// set those keys only when the flag is true.
		/// </summary>
		private static void CheckSql2000Table(DbHelper db) {
			try {
				// 以下字段为后面添加
				LogTableInfo logTableInfo = new LogTableInfo {
					WebLogHasRequestIdField = GetSql2000LogTableHasField(db, "weblog", "requestId"),
					WebLogHasReadNetworkElapsed = GetSql2000LogTableHasField(db, "weblog", "readNetworkElapsed"),
					WebLogHasEndDateTime = GetSql2000LogTableHasField(db, "weblog", "endDateTime"),
					WebLogHasFormGuid = GetSql2000LogTableHasField(db, "weblog", "formGuid"),

					SqlLogHasRequestIdField = GetSql2000LogTableHasField(db, "sqllog", "requestId"),
					SqlLogHasConnectElapsedField = GetSql2000LogTableHasField(db, "sqllog", "connectElapsed"),
					SqlLogHasProcedureNameField = GetSql2000LogTableHasField(db, "sqllog", "procedureName")
				};
				// Keyed by database name, not by connection string, so two connection strings to
				// the same database share one entry.
				profileLogTableInfo[db.Connection.Database.ToLower()] = logTableInfo;
			} catch(Exception err) {
				Log.Error("GetSqlLogHasField 出错", err);
			}
		}

		/// <summary>
		/// The table and column names are formatted into the statement; DESCRIBE returns a row only
		/// when the column exists.
		/// </summary>
		private static bool GetMySqlLogTableHasField(DbHelper db, string tableName, string fieldName) {
			// mysql: Describe log_localhost sqlKey
			DataRow row = db.ExecuteFirstRowSQL(string.Format("Describe {0} {1}", tableName, fieldName));
			return row != null;
		}
		/// <summary>
		/// Adds the column only when it is missing, so repeated checks on later starts leave
		/// existing columns alone.
		/// </summary>
		private static void CreateMySqlLogTableField(DbHelper db, string tableName, string fieldName, string fieldParams) {
			bool hasField = GetMySqlLogTableHasField(db, tableName, fieldName);
			if(hasField)
				return;

			// alter table log_localhost add column requestId long
			db.ExecuteNonQuerySQL(string.Format("alter table {0} add column {1} {2}", tableName, fieldName, fieldParams));
		}

		/// <summary>
		/// Matches a column by name in any object named tableName in sysobjects; a returned row
		/// means the column exists.
		/// </summary>
		private static bool GetSql2000LogTableHasField(DbHelper db, string tableName, string fieldName) {
			// sqlserver: SELECT a.Name FROM syscolumns a INNER JOIN sysobjects b ON a.ID=b.ID WHERE b.Name='sysobjects' AND a.Name='id'
			db.AddParameter("tableName", tableName);
			db.AddParameter("fieldName", fieldName);
			DataRow row = db.ExecuteFirstRowSQL("SELECT a.Name FROM syscolumns a INNER JOIN sysobjects b ON a.ID=b.ID WHERE b.Name=@tableName AND a.Name=@fieldName");
			return row != null;
		}

		/// <summary>
		/// Reads the declared character length of a column from information_schema in the current
		/// database; Convert.ToInt32 gives 0 for a null result.
		/// </summary>
		private static int GetFieldLen(DbHelper db, string tableName, string fieldName) {
			db.AddParameter("table_schema", db.Connection.Database);
			db.AddParameter("tableName", tableName);
			db.AddParameter("fieldName", fieldName);

			object len = db.ExecuteScalerSQL("SELECT character_maximum_length FROM information_schema.COLUMNS WHERE table_schema=@table_schema AND table_name=@tableName AND column_name=@fieldName");
			return Convert.ToInt32(len);
		}

		private static void LogInfo(string info) {
			Log.Info("[LM] " + info);
		}

		/// <summary>
		/// Not a real user id: the hash of IP, host name and browser concatenated, used only as an
		/// in-memory key, so different visitors can share a key.
		/// </summary>
		private static int GetItemUserID(WebLogItem item) {
			return (item.IPAddress + item.HostName + item.Browser).GetHashCode();
		}

		// 消除Web.config中配置WebLogManager不在线构成的影响，尽管这对当前系统都 是0影响。
		private static void WriteWebLog(WebLogItem item, DbHelper db, bool isBatch) {
            // Order: LogManager takes the row alone; else a running WebLogManager gets it and the
            // database also gets it only when IsWriteMySql; the database write then still needs
            // LogModule.LogWeblog.
            if (LogManager != null)
            {
                doWebLogManager(item);
                return;
            }
            if (WebLogManager != null && WebLogManager.IsRun())
            {
                WebLogManager.WriteWebLog(item);
                if (!WebLogManager.IsWriteMySql) return;
            }

            if (!IsLogWeblog) return;

            // BuildWeblogItem rewrites Url, Params and Referrer and updates the visitor caches, so
            // it must run before GetWebLogData reads the item.
            RequestType requestType = BuildWeblogItem(item);
            HashObject data = GetWebLogData(item,requestType);

			GetWebLogTableInfo(item, db, data);
			InsertWeblog(item, db, isBatch, requestType, data);
		}

        /// <summary>
        /// weblog管理器
        /// </summary>
        /// <param name="item"></param>
        private static void doWebLogManager(WebLogItem item)
        {
            // Applies the same rewriting as the database path but is not gated by
            // LogModule.LogWeblog and does not update online users.
            RequestType requestType = BuildWeblogItem(item);
            HashObject data = GetWebLogData(item, requestType);
            LogManager.WriteWebLog(data);
        }
		/// <summary>
		/// Classifies the request and rewrites the item in place, so the row is logged under the
		/// page rather than the resource or method URL. Error status overrides every other type.
		/// </summary>
		private static RequestType BuildWeblogItem(WebLogItem item) {
			RequestType requestType = RequestType.Get;
			int userID = GetItemUserID(item);
			string url = item.Url;
			// R.axd reports: Params keeps only what follows the first "r=", URL-decoded; for
			// example "a=1&r=%2Fx" becomes "/x".
			if(url.EndsWith("/R.axd")) {
				string prms = item.Params;
				int n = prms.IndexOf("r=");
				if(n >= 0)
					prms = prms.Substring(n + 2);
				item.Params = System.Web.HttpUtility.UrlDecode(prms);

				string referrer = item.Referrer;
				// The row is logged under the last text page of the same visitor key; the referrer
				// is dropped when it points to the same server or a loopback address.
				if(lastPages.ContainsKey(userID)) {
					item.Url = (string)lastPages[userID];
					if(SkipReferrer(referrer, item.Domain)) {
						// referrer 不需要客户端传到服务器端，可减少90%传输量
						item.Referrer = null;
					}
				} else if(string.IsNullOrEmpty(referrer) == false) {
					// 网站启动时，lastPages不会记录下数据，此时可以使用客户端报出来的referrer作为lastPage
					Uri uri;
					if(Uri.TryCreate(referrer, UriKind.Absolute, out uri)) {
						item.Url = uri.AbsolutePath;
						item.Referrer = null;
					}
				}
				requestType = RequestType.Resource;
			} else if(url.Contains(cAjax)) {
				// A method name of "js" marks a script fetch, logged as Resource with the full URL
				// in Params; any other name is an Ajax call with the method name in Params.
				string methedUrl=null, method=null;
				ParseMethodUrl(url, out methedUrl, out method);
				item.Url = methedUrl;
				bool isJs = (method == "js");
				item.Params = isJs ? url : method;
				requestType = isJs ? RequestType.Resource : RequestType.Ajax;

				// 为了减少日志数据库的空间占用
				item.Referrer = null;
			} else {
				if(item.RequestType == null) {
					// 为了减少日志数据库的空间占用
					string referrer = item.Referrer;
					if(SkipReferrer(referrer, item.Domain)) {
						Uri uri = new Uri(referrer);
						item.Referrer = uri.AbsolutePath;
					}
				}
				if(item.ContentType.Contains("text/")) {
					lastPages[userID] = item.Url;
				}
			}
			// Only requests that carry both a session and a connection string update the cache
			// used by DealWebLogItemConnectionString.
			if(item.SessionId != null && item.ConnectionString != null) {
				lastConnectionStrings[userID] = item.ConnectionString;
			}

			if(item.IsError) {
				requestType = RequestType.Error;
			}
			return requestType;
		}
		/// <summary>
		/// Online activity is updated as soon as the row is queued, even when batched and before
		/// the batch flush, and only for Get or Ajax requests with a session.
		/// </summary>
		private static void InsertWeblog(WebLogItem item, DbHelper db, bool isBatch, RequestType requestType, HashObject data) {
            if (isBatch)
            {
                batchWebLogDataList.Add(data);
            }
            else
            {
                db.Insert("webLog", data);
            }
			// 如果在OnlineUserManager中发现有数据丢失，那么需要把下句放入同步锁对象中
			if(LogModuleDDL.HasOnlineTable && (requestType == RequestType.Get || requestType == RequestType.Ajax) && item.SessionId != null
				&& Settings.OnlineUserManager) {
				OnlineUserManager.CustomOnlineUserManager.UpdateActiveTime(item.SessionId);
			}
		}

		/// <summary>
		/// Flags for optional columns found in a SQL Server 2000 log database; a false flag means
		/// the matching key is left out of the row.
		/// </summary>
		private class LogTableInfo {
			public bool WebLogHasRequestIdField;
			public bool WebLogHasReadNetworkElapsed;
			public bool WebLogHasEndDateTime;
			public bool WebLogHasFormGuid;

			public bool SqlLogHasRequestIdField;
			public bool SqlLogHasConnectElapsedField;
			public bool SqlLogHasProcedureNameField;
		}

		/// <summary>
		/// Adds optional columns only for SQL Server 2000 databases that were checked and have an
		/// entry.
		/// </summary>
		private static void GetWebLogTableInfo(WebLogItem item, DbHelper db, HashObject data) {
			LogTableInfo logTableInfo;
			if(db.DbType == DbType.SqlServer2000 && profileLogTableInfo.TryGetValue(db.Connection.Database.ToLower(), out logTableInfo) && logTableInfo != null) {
				if(logTableInfo.WebLogHasRequestIdField) {
					data["requestId"] = item.RequestId;
				}
				if(logTableInfo.WebLogHasReadNetworkElapsed) {
					data["readNetworkElapsed"] = item.ReadNetworkElapsed;
				}
				if(logTableInfo.WebLogHasEndDateTime) {
					data["endDateTime"] = item.EndDateTime;
				}
				if(logTableInfo.WebLogHasFormGuid) {
					data["formGuid"] = item.FormGuid;
				}
			}
		}

		/// <summary>
		/// Fills the item's own Data dictionary when present, so extra keys put there by the caller
		/// are written too. An explicit item.RequestType wins over the derived type. Params,
		/// referrer, ipLocation and browser are cut to their column sizes in characters.
		/// </summary>
		private static HashObject GetWebLogData(WebLogItem item,RequestType requestType) {
            HashObject data = item.Data != null ? item.Data : new HashObject();
			data["type"] = item.RequestType ?? (int)requestType;
			data["dateTime"] = item.DateTime;
			data["millisecond"] = item.DateTime.Millisecond;
			data["elapsed"] = item.ElapsedMilliseconds;
			data["businessElapsed"] = item.BusinessElapsedMilliseconds;
			data["status"] = item.Status;
			data["domain"] = item.Domain;
			data["url"] = item.Url;
			data["params"] = CheckStr(item.Params, webLogParamsLen);
			data["referrer"] = CheckStr(item.Referrer, 200);
			data["ipAddress"] = item.IPAddress;
			data["server"] = item.Server;
			data["requestbytes"] = item.RequestBytes;
			data["responsebytes"] = item.ResponseBytes;
			data["requestguid"] = item.RequestId;
            if (LogIpLocation)
            {
                // Loopback requests record the machine name instead of a lookup; the stored value
                // reads "processId|threadId|location", cut to 100 characters.
                string ipLocation = item.IPAddress != "127.0.0.1" ? IPSearcher.GetIPLocation(item.IPAddress) : Environment.MachineName;
                ipLocation = string.Format("{0}|{1}|{2}", item.ProcessId, item.ThreadId, ipLocation);
                data["ipLocation"] = CheckStr(ipLocation, 100);
            }
			data["browser"] = CheckStr(UserAgent.ParseBrowser(item.Browser), 200);
			return data;
		}

		#region SaveExplainLog
		/// <summary>
		/// Does nothing without a connection. On anything but MySQL it throws, and WriteItems then
		/// counts the whole pass as a failed write.
		/// </summary>
		private static void SaveExplainLog(ExplainLogItem item, DbHelper db=null) {
            if (db == null) return;
			HashObject data = new HashObject();
			data["selecttype"] = item.SelectType;
			data["tablename"] = item.TableName;
			data["_type"] = item.Type;
			data["possiblekeys"] = item.PossibleKeys;
			data["_key"] = item.Key;
			data["keylen"] = item.KeyLen;
			data["ref"] = item.Ref;
			data["_rows"] = item.Rows;
			data["_sql"] = item.SqlString;
			data["userid"] = item.UserId;
			data["extra"] = item.Extra;

			if(db.DbType == DbType.MySql) {
				db.Insert("explainlog", data);
			} else {
				throw new InvalidOperationException("WriteExplainLog暂不支持非MySql数据库");
			}
		}
		#endregion

        #region WriteSqlLog
        /// <summary>
        /// MySQL gets one row with the SQL cut to maxSqlLen characters. Other databases get one row
        /// per piece returned by StringUtils.SplitByByte, each repeating the other fields.
        /// </summary>
        private static void WriteSqlLog(SqlLogItem item, DbHelper db, bool isBatch=true) {
            if (LogManager != null)
            {
                doSqlLogManager(item);
                return;
            }
			HashObject data = GetSqlLogData(item, db);
			if(db.DbType == DbType.MySql) {
				data["_sql"] = DbHelper.CheckParameter(CheckStr(item.Sql, maxSqlLen));

				InsertSqlLog(db, data, isBatch);
			} else {
				GetSqlLogTableInfo(item, db, data);
				string[] items = StringUtils.SplitByByte(item.Sql, maxSqlLen);
                foreach (string str in items)
                {
					// In batch mode each piece needs its own dictionary, because the batch list
					// keeps references; sharing one would leave every queued row with the last
					// piece's SQL. Direct inserts run immediately, so reuse is fine there.
					HashObject chunk = data;
					if(isBatch) {
						chunk = new HashObject();
						foreach(string key in data.Keys) chunk[key] = data[key];
					}
					chunk["_sql"] = DbHelper.CheckParameter(str);
					InsertSqlLog(db, chunk, isBatch);
				}
			}
		}

		/// <summary>
		/// BuildSqlLogItem rewrites Url and Params first. SQL Server 2000 stores the row count
		/// under _rowCount; every other database, and the manager path where db is null, uses
		/// rowCount.
		/// </summary>
		private static HashObject GetSqlLogData(SqlLogItem item, DbHelper db) {
			RequestType requestType = BuildSqlLogItem(item);
            HashObject data = item.Data != null ? item.Data : new HashObject();
			data["requestguid"] = item.RequestId;
			data["type"] = item.RequestType ?? (int)requestType;
			data["dateTime"] = item.DateTime;
			data["elapsed"] = item.ElapsedMilliseconds;
			data["domain"] = item.Domain;
			data["url"] = item.Url;
			data["stack"] = item.Stack;
			data["params"] = CheckStr(item.Params, sqlLogParamsLen);
			data["ipAddress"] = item.IPAddress;
			data["executeElapsed"] = item.ExecuteElapsedMilliseconds;
			data["fetchElapsed"] = item.FetchElapsedMilliseconds;
			data[(db != null && db.DbType==DbType.SqlServer2000) ? "_rowCount" : "rowCount"] = item.RowCount;
			data["error"] = CheckStr(item.Error, 400);
			return data;
		}

		/// <summary>
		/// Not limited to SQL Server 2000 here, but only that type ever has an entry in
		/// profileLogTableInfo.
		/// </summary>
		private static void GetSqlLogTableInfo(SqlLogItem item, DbHelper db, HashObject data) {
			LogTableInfo logTableInfo;
			if(db!=null && profileLogTableInfo.TryGetValue(db.Connection.Database.ToLower(), out logTableInfo) && logTableInfo != null) {
				if(logTableInfo.SqlLogHasRequestIdField) {
					data["requestId"] = item.RequestId;
				}
				if(logTableInfo.SqlLogHasConnectElapsedField) {
					data["connectElapsed"] = item.ConnectElapsedMilliseconds;
				}
				if(logTableInfo.SqlLogHasProcedureNameField) {
					data["procedureName"] = item.ProcedureName;
				}
			}
		}

		/// <summary>
		/// A null Url sets both Url and Params to empty strings; an ajax URL becomes the page URL
		/// with the method name in Params. Unlike web items there is no "js" case.
		/// </summary>
		private static RequestType BuildSqlLogItem(SqlLogItem item) {
			RequestType requestType = RequestType.Get;
			if(item.Url != null) {
				if(item.Url.Contains(cAjax)) {
					string methedUrl=null, method=null;
					ParseMethodUrl(item.Url, out methedUrl, out method);
					item.Url = methedUrl;
					item.Params = method;
					requestType = RequestType.Ajax;
				}
			} else {
				item.Url = item.Params = string.Empty;
			}
			return requestType;
		}

		/// <summary>
		/// Appends to the batch list or inserts into sqlLog immediately; the batch list is flushed
		/// to table sqllog.
		/// </summary>
		private static void InsertSqlLog(DbHelper db, HashObject data, bool isBatch=true) {
            if (isBatch)
            {
                batchSqlLogDataList.Add(data);
            }
            else
            {
                db.Insert("sqlLog", data);
            }
		}
		#endregion

		#region WriteClientSpeedLog
		/// <summary>
		/// Never batched. Rows without a title are reported to the error log and dropped, and MySQL
		/// databases get only an error message.
		/// </summary>
		private static void WriteClientSpeedLog(ClientSpeedLogItem item, DbHelper db) {
            HashObject data = item.Data != null ? item.Data : new HashObject();
			data["type"] = item.RequestType;
			data["dateTime"] = item.DateTime;
			data["clientDateTime"] = item.ClientDateTime;
			data["loadElapsed"] = item.LoadElapsed;
			data["clientElapsed"] = item.ClientElapsed;
			data["clientElapsedUI"] = item.ClientElapsedUI;
			data["loadDataElapsed"] = item.LoadDataElapsed;
			data["networkElapsed"] = item.NetworkElapsed;
			data["receivePackageSize"] = item.ReceivePackageSize;
			data["title"] = item.Title;
			data["url"] = item.Url;
			data["params"] = string.IsNullOrEmpty(item.Params) ? "" : item.Params;
			data["ipAddress"] = item.IPAddress;
			data["requestId"] = item.RequestId;
			data["formGuid"] = item.FormGuid;
			data["sendPackageSize"] = item.SendPackageSize;
			data["slVersion"] = item.ClientSLVersion;

			if(item.Title == null) {
				Log.ErrorText("当前日志不存在title", null);
			} else {
				if(db.DbType == DbType.MySql) {
					Log.ErrorText("WriteClientSpeedLog暂不支持MySql数据库", null);
				} else {
					db.Insert("clientLog", data);
				}
			}
		}
		#endregion

		#region WriteGalbeniaLog
		/// <summary>
		/// The saveLogErrorToDb flag is cleared on the DbHelper before any insert into carpalog,
		/// here for direct inserts and in BatchWriteItems for batches.
		/// </summary>
		private static void WriteGalbeniaLog(GalbeniaLogItem item, DbHelper db, bool isBatch) {
            HashObject data = item.Data != null ? item.Data : new HashObject();
			data["type"] = item.Type;
			data["dateTime"] = item.DateTime;
			data["content"] = item.Content;
			data["exception"] = item.Exception;
			data["ipaddress"] = item.IPAddress;
			data["isdebugenabled"] = item.IsDebugEnabled;
			data["iserrorenabled"] = item.IsErrorEnabled;
			data["isfatalenabled"] = item.IsFatalEnabled;
			data["isinfoenabled"] = item.IsInfoEnabled;
			data["iswarnenabled"] = item.IsWarnEnabled;

			if(isBatch) {
				batchGalbeniaLogDataList.Add(data);
			} else {
				db.saveLogErrorToDb = false;
				db.Insert("carpalog", data);
			}
		}
		#endregion

		#region WriteClientLog
		/// <summary>
		/// Only three fields are stored; batched rows go through DoMakeInsert without session
		/// fields.
		/// </summary>
		private static void WriteClientLog(ClientLogItem item, DbHelper db, bool isBatch) {
            if (WebLogManager != null && WebLogManager.IsRun())
            {
                WebLogManager.WriteClientLog(item);
                if (!WebLogManager.IsWriteMySql) return;
            }
            HashObject data = new HashObject();
			data["requestguid"] = item.RequestGuid;
			data["networkelapsed"] = item.NetworkElapsed;
			data["clientelapsed"] = item.ClientElapsed;

			if(isBatch) {
				batchClientLogDataList.Add(data);
			} else {
				db.Insert("clientlog", data);
			}
		}
		#endregion

		#region WriteClientInfoLog
		/// <summary>
		/// Always stored with type Get (0) and never batched; MySQL databases get only an error
		/// message.
		/// </summary>
		private static void WriteClientInfoLog(ClientInfoLogItem item, DbHelper db) {
			HashObject data = item.Data != null ? item.Data : new HashObject();
			data["type"] = (int)RequestType.Get;
			data["dateTime"] = item.DateTime;
			data["clientDateTime"] = item.ClientDateTime;
			data["cpu"] = item.CPU;
			data["memory"] = item.Memory;
			data["otherInfo"] = item.OtherInfo;
			data["os"] = item.Os;
			data["slVersion"] = item.SlVersion;

			if(db.DbType == DbType.MySql) {
				Log.ErrorText("WriteClientInfoLog暂不支持MySql数据库", null);
			} else {
				db.Insert("clientInfo", data);
			}
		}
		#endregion

		/// <summary>
		/// 保证字符串的长度不超过最大长度
		/// </summary>
		private static string CheckStr(string str, int maxLength) {
			// Cuts by characters, not bytes; a 250-character string with maxLength 200 keeps the
			// first 200, and null is returned unchanged.
			return (str != null && str.Length > maxLength) ? str.Substring(0, maxLength) : str;
		}

		/// <summary>
		/// True for a non-empty referrer that starts with the given server value or with a loopback
		/// http address.
		/// </summary>
		private static bool SkipReferrer(string referrer, string server) {
			return string.IsNullOrEmpty(referrer) == false
				&& (referrer.StartsWith(server) || referrer.StartsWith("http://127.0.0.1") || referrer.StartsWith("http://localhost"));
		}

		/// <summary>
		/// Example: "/priv/sample/sample.list.ajax/M" loses ".ajax", splits into "", "priv",
		/// "sample", "sample.list", "M", giving method "M"; "sample.list" becomes
		/// "sample/list.gspx", minus the length of "sample" is "/list.gspx", and with five parts
		/// the result is "/priv/list.gspx". Fewer than three parts, or a segment shorter than the
		/// one before it, makes the indexing or Substring throw.
		/// </summary>
		private static void ParseMethodUrl(string methodUrl, out string url, out string method) {
			// /${priv}/sample/sample.ajax/MethodA
			methodUrl = methodUrl.Replace(cAjax, string.Empty);
			string[] parts = methodUrl.Split('/');
			int n = parts.Length;

			method = parts[n - 1];
			url = parts[n - 2].Replace('.', '/') + ".gspx";
			string key = parts[n - 3];
			url = url.Substring(key.Length);
			if(n >= 5) {
				url = '/' + parts[n - 4] + url;
			}
		}

		#region BatchWriteItems
		/// <summary>
		/// Each table is flushed in turn; clientlog rows have no session columns, and the
		/// saveLogErrorToDb flag is cleared before the carpalog flush.
		/// </summary>
		private static void BatchWriteItems(DbHelper db) {
			DoMakeInsert(db, batchSqlLogDataList, "sqllog", true);
			DoMakeInsert(db, batchWebLogDataList, "weblog", true);
			DoMakeInsert(db, batchClientLogDataList, "clientlog", false);
			db.saveLogErrorToDb = false;
			DoMakeInsert(db, batchGalbeniaLogDataList, "carpalog", true);
		}

		/// <summary>
		/// Sends rows in multi-row INSERT statements of at most BatchInsertCount rows. For example,
		/// 5 rows with a count of 2 give statements of rows 1-2, 3-4 and 5; the template starts
		/// each statement when n is 0.
		/// </summary>
		private static void DoMakeInsert(DbHelper db, IList<HashObject> sqlDataList, string tableName, bool hasSessionKey = true) {
			if(sqlDataList.Count < 1)
				return;

			string template = GetInsertTemplate(sqlDataList[0], tableName, hasSessionKey);

			int n = 0;
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < sqlDataList.Count; i++) {
				if(n > 0) sb.Append(","); else sb.Append(template);	// 如果n==0，即每次批量插入开始，插入模本
				AppendDataValues(db, sqlDataList[i], sb, hasSessionKey, n);
				n++;
				if(i == sqlDataList.Count - 1) {
					// 最后一个，如果此时批量里多余0条记录，需要写入
					db.ExecuteNonQuerySQL(sb.ToString());
				} else if(n == BatchInsertCount) {
					db.ExecuteNonQuerySQL(sb.ToString());
					n = 0;
					sb.Clear();
				}
			}
			// Cleared only after every statement succeeded; if one throws, WriteItems clears the
			// lists instead.
			sqlDataList.Clear();
		}

		/// <summary>
		/// Columns follow the first row's key order with the session fields moved to the end in
		/// LogSessionFieldList order. AppendDataValues emits values in that same order, so every
		/// row for a table must enumerate its non-session keys in the same order as the row that
		/// built the cached template.
		/// </summary>
		private static string GetInsertTemplate(HashObject data, string tableName, bool hasSessionKey) {
			// 不再比较datas中第一个对象的字段列表，因为可能在一次批量插入中，weblog记录有两种，一种IsSessionRequest，一种不是。
			// 后面的记录可能缺少Session相关按字段，这样的批量插入会引发SQL执行出错，这里不再比较字段列表
			// 开发环境下测试通过。

			string insertTemplate;
			logTableInsertTemplates.TryGetValue(tableName, out insertTemplate);

			if(!string.IsNullOrEmpty(insertTemplate)) {
				return insertTemplate;
			} else {
				string[] keys = new string[data.Count];
				data.Keys.CopyTo(keys, 0);
				List<string> strkeys = new List<string>(keys);

				if(hasSessionKey) {
					foreach(string field in LogQueue.LogSessionFieldList) {
						// Removing and re-adding puts each session field at the end even when the
						// row lacks it, matching the 0 that AppendDataValues writes for it.
						if(strkeys.Contains(field)) {
							strkeys.Remove(field);
						}
						strkeys.Add(field);
					}
				}

				insertTemplate = string.Format("insert into {0} ({1}) values ", tableName, string.Join(",", strkeys.ToArray()));
				logTableInsertTemplates.Add(tableName, insertTemplate);
				return insertTemplate;
			}
		}

		private static void AppendDataValues(DbHelper db, HashObject data, StringBuilder sb, bool hasSessionKey, int row) {
			List<object> values = new List<object>(data.Values);
			List<string> keys = new List<string>(data.Keys);

			if(hasSessionKey) {
				foreach(string field in LogQueue.LogSessionFieldList) {
					object value = 0;
					if(data.ContainsKey(field)) {
						value = data[field];
						int index = keys.IndexOf(field);
						keys.RemoveAt(index);
						values.RemoveAt(index);
					}
					values.Add(value);
				}
			}

			int n = 0;
			sb.Append("(");
			foreach(object v in values) {
				if(n > 0) sb.Append(","); n++;

				if(v == null || DBNull.Value.Equals(v)) {
					sb.Append("null");
					continue;
				}

				Type t = v.GetType();
				if(t == typeof(string) || t == typeof(DateTime)) {
					string name = "p" + row + "_" + n;
					db.AddParameter(name, v);
					sb.Append('@').Append(name);
				} else if(t == typeof(decimal) || t == typeof(int) || t == typeof(long) || t == typeof(ulong)
					|| t == typeof(double) || t == typeof(short) || t == typeof(bool)) {
					sb.Append(v);
				} else {
					sb.Append("null");
				}

			}
			sb.Append(")");
		}
		#endregion

		#region ClearLogRecords
		/// <summary>
		/// This nested class hides System.IO.FileInfo inside LogWriter; it pairs a path with the
		/// date suffix used for sorting.
		/// </summary>
		class FileInfo {
			public string File;
			public string Date;
		}

		/// <summary>
		/// Runs once when the writer thread starts; a failure is only logged, so log writing still
		/// begins.
		/// </summary>
		private static void CheckGalbeniaLogFile() {
						int maxGalbeniaLogFileCount = 0;
						try {
							maxGalbeniaLogFileCount = AppSettings.GetInt("LogModule.MaxGalbeniaLogFileCount");
							if(maxGalbeniaLogFileCount > 0) {
								ClearGalbeniaLogFile(maxGalbeniaLogFileCount);
							}
						} catch(Exception err) {
							Log.Error("清除 GalbeniaLog 文件失败，MaxGalbeniaLogFileCount=" + maxGalbeniaLogFileCount, err);
						}
				}
				/// <summary>
				/// Searches BaseDirectory/data for *GalbeniaLog*. Files with no suffix after the
				/// last dot, or with "txt", count as current and are never deleted. Rotated files
				/// are sorted by suffix and the oldest are removed: with 8 files and a maximum of
				/// 5, min(8 - 5 - 1, 7) = 2 are deleted.
				/// </summary>
				private static void ClearGalbeniaLogFile(int maxGalbeniaLogFileCount) {
						string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
						// *GalbeniaLog.txt  *GalbeniaLog.txt.20110513
						string[] files = Directory.GetFiles(directory, "*GalbeniaLog*");
						int n = files.Length;
						if(files.Length <= 1)
								return;
			
						// 对 files 按日期排序，文件没有扩展名的，则认为当前文件
						List<FileInfo> infos = new List<FileInfo>(n);
						foreach(string file in files) {
								int dotIndex = file.LastIndexOf('.');
				                string date = dotIndex > 0 ? file.Substring(dotIndex + 1) : null;
				                if(string.IsNullOrEmpty(date) || date.ToLower()=="txt")
						                continue;
			
						        FileInfo info = new FileInfo();
						        info.File = file;
						        info.Date = date;
						        infos.Add(info);
						}
		
						infos.Sort(delegate(FileInfo info1, FileInfo info2) {
								return string.Compare(info1.Date, info2.Date);
						});
						int delCount = 0;
						n = Math.Min(n - maxGalbeniaLogFileCount - 1, infos.Count);	// 当前文件，最新的
						for(int i = 0; i < n; i++) {
								string file = infos[i].File;
								System.IO.File.Delete(file);
								delCount++;
						}
		
						if(delCount > 0) {
							LogInfo("删除 " + delCount + " 个 " + "*GalbeniaLog.txt.*");
						}
				}

		/// <summary>
		/// Failures are logged without rethrowing, so one table's failure does not stop the trim of
		/// the others or the table check.
		/// </summary>
		private static void ClearLogRecords(DbHelper db, string configName, string tableName) {
						int maxRecordCount = 0;
						try {
							maxRecordCount = AppSettings.GetInt(configName);
							if(maxRecordCount > 0) {
								DoClearLogRecords(db, maxRecordCount, tableName);
							}
						} catch(Exception err) {
							Log.Error("清除 " + tableName + " 失败，" + configName + "=" + maxRecordCount, err);
						}
				}
				/// <summary>
				/// Keeps roughly the newest maxRecordCount ids: with max(id) 150000 and a limit of
				/// 100000, ids up to 50000 are deleted; when max(id) does not exceed the limit
				/// nothing happens.
				/// </summary>
				private static void DoClearLogRecords(DbHelper db, int maxRecordCount, string tableName) {
			
						int max = db.ExecuteIntSQL("select max(id) from " + tableName);
						int bigestID = max - maxRecordCount;
						if(bigestID <= 0)
								return;

                        // A 600-second timeout is set because deleting many rows can take much
                        // longer than an ordinary insert.
                        db.CommandTimeout = 600;//600秒
				        // When max(id) has reached int.MaxValue the whole table is truncated
				        // instead of deleting a range.
				        if(max >=int.MaxValue) {
						        // mysql: TRUNCATE table data; 暴力删除，数据不会记录在mysql.log中，速度很快
				                db.ExecuteNonQuerySQL("truncate table "+tableName);
						        LogInfo(string.Format("{0}.{1} 清空了所有数据", db.Connection.Database, tableName));
						} else {
						        // mysql: delete from data where id<10000000
				                int delCount = db.ExecuteNonQuerySQL("delete from " + tableName + " where id<=" + bigestID);
                                LogInfo(string.Format("{0}.{1} 清除了 id<= {2} 的记录 {3} 条，max(id)={4}，maxRecordCount={5}", db.Connection.Database, tableName, bigestID, delCount, max, maxRecordCount));
						}
				}
		#endregion
	}
}
