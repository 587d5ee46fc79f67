/*
 * Holds process-wide state for SQL logging. The state is an optional filter that decides whether a
 * statement is logged, and a synchronized table that keeps the last command seen for each
 * connection driver. It also writes a log item's simple public fields to the error log as text.
 * All members are static, so one filter and one table serve every caller in the application.
 */
#region Namespace
using System;
using System.Text;
using System.Reflection;
using System.Collections;

using Galbenia.Common;
using Galbenia.Web.Configuration;
using Galbenia.Configuration;
using Galbenia.Logging;
#endregion

namespace Galbenia.Web.Common
{
	/// <summary>
	/// SqlLoggerManager
    /// 1、Sql日志过滤器的注册
    /// 2、记录MySql连接最后执行的Sql与参数
	/// </summary>
	public static class SqlLogManager
	{
        private static ISqlLogFilter _sqlLogFilter = null;
        /// <summary>
        /// 获取或设置实现了ISqlLogFilter的类的实例
        /// </summary>
        public static ISqlLogFilter FilterProvider
        {
            get { return _sqlLogFilter; }
            // Unlike RegisterLogFilter, the setter accepts null, which removes filtering.
            set{ _sqlLogFilter=value;}
        }
        /// <summary>
        /// 注册过滤器.
        /// </summary>
        /// <param name="filter">实现了ISqlLogFilter的类的实例</param>
        public static void RegisterLogFilter(ISqlLogFilter filter)
        {
            // Registration rejects null, and a later registration replaces the earlier filter.
            if (filter == null)
                throw new Exception("注册LogManager过滤器不能为null");

            _sqlLogFilter = filter;
        }

        /// <summary>
        /// 写日志项到错误日志
        /// </summary>
        /// <param name="item">日志项</param>
        internal static void WriteLogItemToFile(string info, LogItem item)
        {
            StringBuilder sb = new StringBuilder();
            // Newlines in info become spaces, so the header stays on one line above the field
            // lines.
            sb.Append(info.Replace('\n',' ')).AppendLine();
            BindingFlags flag = BindingFlags.Instance | BindingFlags.Public;
            foreach (FieldInfo fi in item.GetType().GetFields(flag))
            {
                // Only public instance fields whose type ReflectionUtils treats as primitive are
                // written. Properties are not included.
                if (!ReflectionUtils.IsPrimitiveType(fi.FieldType))
                    continue;
                string name = fi.Name;
                object val = fi.GetValue(item);
                // Skips ConnectionString, null values and empty strings. Each remaining field is
                // written as "[Name] value" on its own line.
                if (name != "ConnectionString" && val != null && (val.GetType() != typeof(string) || !string.IsNullOrEmpty((string)val)))
                {
                    sb.Append('[').Append(name).Append("] ").Append(val).AppendLine();
                }
            }            
            Log.ErrorText(sb.ToString(),null);
        }

        internal static bool CanWrittenSqlLog(SqlLogFilterItem item)
        {
            // Logging is allowed when no filter is registered or the SQL text is null or empty.
            // Otherwise the filter's answer is used.
            if (FilterProvider == null || string.IsNullOrEmpty(item.Sql))
                return true;

            return FilterProvider.Filter(item);
        }

        /// <summary>
        /// 用于MySql Pool扫描
        /// </summary>
        internal static Hashtable MysqlConnectionInfos
        {
            get { return mysqlConnectionInfos; }
        }
        internal static void LogMySqlConnection(System.Data.Common.DbConnection connection, DateTime accessTime, string commandText, string paramsText)
        {
            try
            {
                // Reads the connection's "driver" field by reflection, public or not. Any failure,
                // including a connection type without that field, ends in the catch below.
                object driver = connection.GetType().InvokeMember("driver", BindingFlags.GetField | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, connection, null);
                if (driver != null)
                {
                    // Keyed by the driver's hash code. Each call overwrites the previous entry, so
                    // only the latest command and parameters per driver are kept.
                    mysqlConnectionInfos[driver.GetHashCode()] = new MysqlConnectionInfo { AccessTime = accessTime, CommandText = commandText, ParamsText = paramsText };
                }
            }
            catch (Exception ex)
            {
                // Errors are logged as fatal and not rethrown.
                Log.Fatal("LogMySqlConnection失败", ex);
            }
        }
        /// <summary>
        /// Wrapped with Hashtable.Synchronized because many requests may record connections at the
        /// same time.
        /// </summary>
        private static Hashtable mysqlConnectionInfos = Hashtable.Synchronized(new Hashtable());
	}

    public class SqlLogFilterItem
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public SqlLogFilterItem(string sql, string dbServer)
        {
            this.Sql = sql;
            this.DbServer = dbServer;
        }
        /// <summary>
        /// Sql
        /// </summary>
        public string Sql;
        public string DbServer;

    }

    internal sealed class MysqlConnectionInfo
    {
        public DateTime AccessTime;
        public string CommandText;
        public string ParamsText;
    }
}
