/*
 * Creates any missing log tables for MySql or SQL Server, each with a bigint auto-increment id
 * primary key followed by nullable columns. GetTables lists each table's columns as name and
 * abstract-kind pairs, ColumnType turns each kind into the database's type, and BuildCreateTable
 * assembles the statement. CheckCreateLogTables drives them, running a create only where
 * TableExists finds nothing, then records whether an online table exists. The error counter and
 * its limit are state shared with the log writer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galbenia.Configuration;
using Galbenia.Web.Common;
using Galbenia.Web.Script;
using DbType = Galbenia.Web.Script.DbType;

namespace Galbenia.Web.Extensions.Logging {
	/// <summary>
	/// 日志数据库的表：没有时按 LogWriter 写入的字段建立（MySql 与 SQL Server），
	/// 每张表有自增的 id；Session 中记录的变量（LogModule.LogSessionFields）作为
	/// weblog、sqllog、carpalog 的附加字段。另记录写日志的出错次数与是否有在线用户表（online）。
	/// </summary>
	internal static class LogModuleDDL {
		/// <summary>
		/// 连续写日志出错的次数（LogWriter 以 Interlocked 累加）。
		/// </summary>
		public static int ErrorCount;

		/// <summary>
		/// 出错超过这个次数后停止写日志（LogModule.MaxErrorCount，默认 100）。
		/// </summary>
		public static readonly int MaxErrorCount = AppSettings.GetInt("LogModule.MaxErrorCount", 100);

		/// <summary>
		/// Volatile so that a value written by CheckCreateLogTables is seen by readers on other
		/// threads without a lock.
		/// </summary>
		private static volatile bool hasOnlineTable;

		/// <summary>
		/// 日志数据库中是否有在线用户表 online（最近一次 CheckCreateLogTables 的结果）。
		/// </summary>
		public static bool HasOnlineTable {
			get { return hasOnlineTable; }
		}

		// Column kinds, turned into each database's type by ColumnType.
		private const string Int = "int", Long = "bigint", ULong = "ubigint", Date = "datetime", Bool = "bit", Text = "text", Money = "decimal";

		/// <summary>
		/// Length-limited strings carry their length in the kind itself: Str(200) gives "str:200",
		/// which ColumnType reads back after the prefix.
		/// </summary>
		private static string Str(int length) {
			return "str:" + length;
		}

		private static readonly string[] sessionTables = { "weblog", "sqllog", "carpalog" };

		/// <summary>
		/// Arguments must come in name, kind pairs; an odd count makes the last nameTypes[i + 1]
		/// throw IndexOutOfRangeException.
		/// </summary>
		private static List<KeyValuePair<string, string>> Columns(params string[] nameTypes) {
			List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
			for (int i = 0; i < nameTypes.Length; i += 2)
				result.Add(new KeyValuePair<string, string>(nameTypes[i], nameTypes[i + 1]));
			return result;
		}

		/// <summary>
		/// The tables and the columns LogWriter writes into them.
		/// </summary>
		private static IDictionary<string, List<KeyValuePair<string, string>>> GetTables(DbType dbType) {
			var tables = new Dictionary<string, List<KeyValuePair<string, string>>>();
			tables["weblog"] = Columns("type", Int, "dateTime", Date, "millisecond", Int, "elapsed", Long, "businessElapsed", Long,
				"status", Int, "domain", Str(200), "url", Str(500), "params", Str(200), "referrer", Str(200), "ipAddress", Str(50),
				"server", Str(50), "requestbytes", Long, "responsebytes", Long, "requestguid", ULong, "ipLocation", Str(100), "browser", Str(200));
			tables["sqllog"] = Columns("_sql", Str(2000), "requestguid", ULong, "type", Int, "dateTime", Date, "elapsed", Long, "domain", Str(200),
				"url", Str(500), "stack", Text, "params", Str(200), "ipAddress", Str(50), "executeElapsed", Long, "fetchElapsed", Long,
				dbType == DbType.SqlServer2000 ? "_rowCount" : "rowCount", Int, "error", Str(400));
			// The client timing rows and the client speed rows share this table.
			tables["clientlog"] = Columns("requestguid", ULong, "networkElapsed", Long, "clientElapsed", Long, "type", Int, "dateTime", Date,
				"clientDateTime", Date, "loadElapsed", Long, "clientElapsedUI", Long, "loadDataElapsed", Long, "receivePackageSize", Long,
				"title", Str(200), "url", Str(500), "params", Str(200), "ipAddress", Str(50), "requestId", ULong, "formGuid", Str(50),
				"sendPackageSize", Long, "slVersion", Str(50));
			tables["carpalog"] = Columns("type", Str(20), "dateTime", Date, "content", Text, "exception", Text, "ipaddress", Str(50),
				"isdebugenabled", Bool, "iserrorenabled", Bool, "isfatalenabled", Bool, "isinfoenabled", Bool, "iswarnenabled", Bool);
			tables["clientinfo"] = Columns("type", Int, "dateTime", Date, "clientDateTime", Date, "cpu", Str(200), "memory", Money,
				"otherInfo", Text, "os", Str(200), "slVersion", Str(50));
			if (dbType == DbType.MySql) {
				tables["explainlog"] = Columns("selecttype", Str(50), "tablename", Str(100), "_type", Str(50), "possiblekeys", Str(500),
					"_key", Str(200), "keylen", Str(50), "ref", Str(200), "_rows", Str(50), "_sql", Text, "userid", Str(50), "extra", Str(500));
			}
			// Each configured session field is added to each of these three tables as a
			// 100-character string column, after passing through SqlHelper.FilterField. All three
			// keys are set above, so the indexer finds them.
			foreach (string table in sessionTables) {
				foreach (string field in LogQueue.LogSessionFieldList) {
					tables[table].Add(new KeyValuePair<string, string>(SqlHelper.FilterField(field), Str(100)));
				}
			}
			return tables;
		}

		private static string ColumnType(string kind, DbType dbType) {
			bool mySql = dbType == DbType.MySql;
			// Str(200) becomes varchar(200) on MySql and nvarchar(200) elsewhere. Int, Long and
			// Date fall to the default branch and are used as written (int, bigint, datetime) on
			// both databases.
			if (kind.StartsWith("str:", StringComparison.Ordinal))
				return (mySql ? "varchar(" : "nvarchar(") + kind.Substring(4) + ")";
			switch (kind) {
				case ULong: return mySql ? "bigint unsigned" : "decimal(20,0)";
				case Bool: return mySql ? "tinyint(1)" : "bit";
				case Text: return mySql ? "text" : dbType == DbType.SqlServer2000 ? "ntext" : "nvarchar(max)";
				case Money: return "decimal(18,4)";
				default: return kind;
			}
		}

		/// <summary>
		/// Creates the log tables that db's database lacks, then looks for the online table.
		/// </summary>
		public static void CheckCreateLogTables(DbHelper db) {
			DbType dbType = db.DbType;
			// Each table is checked on its own, so a database missing only some tables gets just
			// those. Existing tables are never altered, so a session field configured later does
			// not appear in a table already created.
			foreach (var table in GetTables(dbType)) {
				if (!TableExists(db, table.Key))
					db.ExecuteNonQuerySQL(BuildCreateTable(table.Key, table.Value, dbType));
			}
			// Checked after the creates and on every call, so the flag reflects the latest check.
			hasOnlineTable = TableExists(db, "online");
		}

		/// <summary>
		/// Every column is nullable. For table t with one Int column a on MySql, the result is
		/// "create table t (id bigint not null auto_increment primary key, a int null) default
		/// charset=utf8". On SQL Server the id uses identity(1,1) and no charset clause follows.
		/// </summary>
		internal static string BuildCreateTable(string tableName, IList<KeyValuePair<string, string>> columns, DbType dbType) {
			bool mySql = dbType == DbType.MySql;
			StringBuilder sb = new StringBuilder();
			sb.Append("create table ").Append(tableName).Append(" (");
			sb.Append(mySql ? "id bigint not null auto_increment primary key" : "id bigint identity(1,1) not null primary key");
			foreach (var column in columns) {
				sb.Append(", ").Append(column.Key).Append(' ').Append(ColumnType(column.Value, dbType)).Append(" null");
			}
			sb.Append(')');
			if (mySql)
				sb.Append(" default charset=utf8");
			return sb.ToString();
		}

		private static bool TableExists(DbHelper db, string tableName) {
			db.AddParameter("tableName", tableName);
			// MySql searches information_schema within the current database; SQL Server searches
			// sysobjects for user tables (xtype 'U'). A count above zero means the table exists.
			string sql = db.DbType == DbType.MySql
				? "select count(*) from information_schema.TABLES where TABLE_SCHEMA=database() and TABLE_NAME=@tableName"
				: "select count(*) from sysobjects where name=@tableName and xtype='U'";
			return db.ExecuteIntSQL(sql) > 0;
		}
	}
}
