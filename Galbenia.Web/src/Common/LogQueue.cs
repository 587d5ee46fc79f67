using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using Galbenia.Configuration;
using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
	/// <summary>
	/// 待写入数据库的日志队列：请求、SQL、客户端日志加入队列，由 LogWriter 的后台线程批量写入。
	/// 日志模块（LogModule）启动并且有日志连接串（Settings.LogModuleConnectionString）时才入队。
	/// 设置（appSettings）：LogModule.SaveClientLog、LogModule.SaveResourceLog、
	/// LogModule.LogSessionFields（逗号分隔的 Session 变量名，随日志记录）、
	/// LogModule.LogSessionUserIdKey（Session 中用户编号的变量名，默认 UserId）、
	/// LogModule.LogUserIds（逗号分隔；设置后只记录这些用户的请求）。
	/// </summary>
	public static class LogQueue
	{
		private const string ContextKey = "__Galbenia.Web.Common.LogItem";
		private static readonly Queue<LogItem> queue = new Queue<LogItem>();
		private static readonly ManualResetEvent waitHandle = new ManualResetEvent(false);
		private static bool logEnabled = true;
		private static bool logModuleStarted;
		private static bool dbDisabled;
		private static IList<string> logSessionFieldList;
		private static HashSet<string> logUserIds;

		/// <summary>
		/// 待写入的日志；读写时先 lock 它。
		/// </summary>
		public static Queue<LogItem> Queue
		{
			get { return queue; }
		}

		/// <summary>
		/// 有新日志入队时置位，写日志线程等待它。
		/// </summary>
		public static ManualResetEvent WaitHandle
		{
			get { return waitHandle; }
		}

		public static string ConnectionString
		{
			get { return Settings.LogModuleConnectionString; }
		}

		/// <summary>
		/// 日志总开关；日志管理对象创建失败时关闭。
		/// </summary>
		public static bool LogEnabled
		{
			get { return logEnabled; }
			set { logEnabled = value; }
		}

		/// <summary>
		/// 写日志的线程是否已经启动。
		/// </summary>
		public static bool LogModuleStarted
		{
			get { return logModuleStarted; }
			set { logModuleStarted = value; }
		}

		/// <summary>
		/// Logging to the database is on while logging is enabled, the writer runs, a log
		/// connection string is set and writing has not failed (setting false records a failure).
		/// </summary>
		public static bool LogDbEnabled
		{
			get { return logEnabled && logModuleStarted && !dbDisabled && !string.IsNullOrEmpty(ConnectionString); }
			set { dbDisabled = !value; }
		}

		public static bool SaveClientLog
		{
			get { return AppSettings.GetBool("LogModule.SaveClientLog"); }
		}

		public static bool SaveResourceLog
		{
			get { return AppSettings.GetBool("LogModule.SaveResourceLog"); }
		}

		public static string LogSessionUserIdKey
		{
			get
			{
				string key = AppSettings.GetString("LogModule.LogSessionUserIdKey");
				return string.IsNullOrEmpty(key) ? "UserId" : key;
			}
		}

		/// <summary>
		/// Session 中随每条日志记录的变量名。
		/// </summary>
		public static IList<string> LogSessionFieldList
		{
			get
			{
				if (logSessionFieldList == null)
					logSessionFieldList = SplitSetting("LogModule.LogSessionFields");
				return logSessionFieldList;
			}
		}

		private static List<string> SplitSetting(string key)
		{
			List<string> result = new List<string>();
			string value = AppSettings.GetString(key);
			if (!string.IsNullOrEmpty(value))
			{
				foreach (string part in value.Split(','))
				{
					string s = part.Trim();
					if (s.Length > 0 && !result.Contains(s))
						result.Add(s);
				}
			}
			return result;
		}

		/// <summary>
		/// Enqueues item and wakes the writer; nothing happens while database logging is off.
		/// </summary>
		public static void Add(LogItem item)
		{
			if (item == null || !LogDbEnabled)
				return;
			lock (queue)
			{
				queue.Enqueue(item);
			}
			waitHandle.Set();
		}

		/// <summary>
		/// The request's log item set by LogModule; null when the request is not logged.
		/// </summary>
		public static LogItem GetLogItem(HttpContext context)
		{
			return context == null ? null : context.Items[ContextKey] as LogItem;
		}

		public static void SetLogItem(HttpContext context, LogItem item)
		{
			context.Items[ContextKey] = item;
		}

		/// <summary>
		/// Copies the LogSessionFieldList variables of session into item.Data.
		/// </summary>
		public static void LogSessionVar(LogItem item, HttpSessionState session)
		{
			if (item == null || session == null || LogSessionFieldList.Count == 0)
				return;
			if (item.Data == null)
				item.Data = new HashObject();
			foreach (string field in LogSessionFieldList)
			{
				item.Data[field] = session[field];
			}
		}

		/// <summary>
		/// With LogModule.LogUserIds set, only the listed users' requests are written.
		/// </summary>
		public static bool CanWrittenLog(string userId)
		{
			if (!LogDbEnabled)
				return false;
			if (logUserIds == null)
				logUserIds = new HashSet<string>(SplitSetting("LogModule.LogUserIds"), StringComparer.OrdinalIgnoreCase);
			return logUserIds.Count == 0 || (userId != null && logUserIds.Contains(userId));
		}
	}
}
