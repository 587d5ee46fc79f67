/*
 * Wraps one lazily opened ADO.NET connection and a list of pending parameters that the next
 * command consumes. Every execution goes through Run, which opens the connection if needed and
 * builds a command from the pending parameters, escaping LIKE values and enlisting any open
 * transaction. Run then hands the command to a delegate that reads tables, a scalar or output
 * values, logs it, and clears the parameters whether or not it succeeded. The database kind is
 * guessed from connection-string keys and, for SQL Server, refined from the server version on
 * demand. Static helpers turn result tables into hash objects or field-plus-row arrays.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Diagnostics;
using System.Web;
using Galbenia.Configuration;
using Galbenia.Logging;
using Galbenia.Web.Common;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// 数据库访问帮助类：一个连接，一组待用的参数，执行 SQL 或存储过程。
    /// 连接通过 DbProviderFactories 按提供者的固定名称打开：SQL Server 为 "System.Data.SqlClient"，
    /// MySql 为 "MySql.Data.MySqlClient"；配置文件 connectionStrings 中有相同连接串的项时，用该项的 providerName。
    /// 每次执行后参数清空。用完后 Dispose。
    /// </summary>
    public class DbHelper : IDisposable
    {
        public const string SqlServerProviderName = "System.Data.SqlClient";
        public const string MySqlProviderName = "MySql.Data.MySqlClient";
        /// <summary>
        /// Key under which the request's shared instance is stored in HttpContext.Items.
        /// </summary>
        private const string ContextKey = "__Galbenia.Web.Script.DbHelper";
        /// <summary>
        /// Name of the return-value parameter that ExecuteOutputParameterProcedureAndReturnValue
        /// adds straight to the command; it is never part of the pending list.
        /// </summary>
        private const string ReturnValueName = "@__ReturnValue";

        /// <summary>
        /// The string actually opened: the given one, plus the configured charset for MySql.
        /// </summary>
        private readonly string connectionString;
        /// <summary>
        /// The string as given; the provider factory is looked up with it so that it matches
        /// configured entries as they were written.
        /// </summary>
        private readonly string originalConnectionString;
        /// <summary>
        /// Kind guessed from connection-string keys at construction and never changed afterwards;
        /// it decides quoting, LIKE escaping, the parameter-name query and the MySql connection
        /// log.
        /// </summary>
        private readonly DbType initialDbType;
        /// <summary>
        /// Null until DbType is first read.
        /// </summary>
        private DbType? dbType;
        private DbProviderFactory factory;
        private DbConnection connection;
        private DbTransaction transaction;
        /// <summary>
        /// Parameters waiting for the next command, in the order they will be bound; Run empties it
        /// after each command it runs.
        /// </summary>
        private readonly List<ParameterItem> parameters = new List<ParameterItem>();
        private bool fieldNameToLower = true;
        private bool isSelecting;
        private bool isLoggingSql = true;
        /// <summary>
        /// -1 leaves the provider's own timeout in place.
        /// </summary>
        private int commandTimeout = -1;
        /// <summary>
        /// Set once by Dispose; after that Connection throws, and GetContextDbHelper creates a new
        /// instance.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// 执行出错时是否把错误写入数据库日志；日志模块自己的连接关闭它，免得写日志出错再写日志。
        /// </summary>
        public bool saveLogErrorToDb = true;

        public DbHelper(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException("connectionString", "数据库连接串不能为空");
            this.originalConnectionString = connectionString;
            // The kind is guessed from the string as given, and only a MySql result gets the
            // configured charset appended.
            this.initialDbType = GetDbType(connectionString);
            this.connectionString = AppendCharset(connectionString, this.initialDbType);
        }

        /// <param name="fieldNameToLower">查询结果的字段名是否转成小写</param>
        public DbHelper(string connectionString, bool fieldNameToLower)
            : this(connectionString)
        {
            this.fieldNameToLower = fieldNameToLower;
        }

        /// <param name="fieldNameToLower">查询结果的字段名是否转成小写</param>
        /// <param name="isSelecting">是否只用于查询</param>
        public DbHelper(string connectionString, bool fieldNameToLower, bool isSelecting)
            : this(connectionString, fieldNameToLower)
        {
            this.isSelecting = isSelecting;
        }

        #region 属性

        /// <summary>
        /// Includes any charset appended for MySql.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
        }

        /// <summary>
        /// SQL Server 连接在第一次读取时打开连接，按服务器版本区分 2000（8.x）与以后的版本。
        /// </summary>
        public DbType DbType
        {
            get
            {
                // Computed once and cached. MySql needs no round trip, while SQL Server reads
                // ServerVersion, which opens the connection if it is not open yet.
                if (!dbType.HasValue)
                {
                    if (initialDbType == DbType.MySql)
                    {
                        dbType = DbType.MySql;
                    }
                    else
                    {
                        string version = Connection.ServerVersion;
                        // A version starting with "08." gives Sql2000; a null version or any other
                        // prefix gives SqlServer.
                        dbType = version != null && version.StartsWith("08.", StringComparison.Ordinal) ? DbType.Sql2000 : DbType.SqlServer;
                    }
                }
                return dbType.Value;
            }
        }

        /// <summary>
        /// 打开的连接（第一次读取时打开）。
        /// </summary>
        public DbConnection Connection
        {
            get
            {
                CheckDisposed();
                // Opened on first use and kept until Dispose; if Open throws, the field stays null
                // and the next read tries again.
                if (connection == null)
                {
                    DbConnection conn = Factory.CreateConnection();
                    conn.ConnectionString = connectionString;
                    conn.Open();
                    connection = conn;
                }
                return connection;
            }
        }

        public bool HasBegunTransaction
        {
            get { return transaction != null; }
        }

        /// <summary>
        /// 命令超时（秒）；小于 0 时使用提供者的默认值。
        /// </summary>
        public int CommandTimeout
        {
            get { return commandTimeout; }
            set { commandTimeout = value; }
        }

        /// <summary>
        /// Read when results are lowered, so a change affects only later calls.
        /// </summary>
        public bool FieldNameToLower
        {
            get { return fieldNameToLower; }
            set { fieldNameToLower = value; }
        }

        public bool IsSelecting
        {
            get { return isSelecting; }
            set { isSelecting = value; }
        }

        /// <summary>
        /// 是否把执行的 SQL 记入日志队列。
        /// </summary>
        public bool IsLoggingSql
        {
            get { return isLoggingSql; }
            set { isLoggingSql = value; }
        }

        private DbProviderFactory Factory
        {
            get
            {
                // Resolved lazily from the original connection string and kept per instance on top
                // of the static cache.
                if (factory == null)
                    factory = GetProviderFactory(originalConnectionString);
                return factory;
            }
        }

        /// <summary>
        /// Shared by all instances, keyed by the exact connection-string text.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DbProviderFactory> providerFactories = new ConcurrentDictionary<string, DbProviderFactory>();

        /// <summary>
        /// The provider factory of a connection string (see GetProviderName), looked up once per
        /// connection string: the configured connection strings do not change while the application runs.
        /// </summary>
        public static DbProviderFactory GetProviderFactory(string connectionString)
        {
            // GetOrAdd may run the lookup more than once when threads race on a new key, but only
            // one factory is stored; DbProviderFactories.GetFactory throws for a provider name
            // that is not registered.
            return providerFactories.GetOrAdd(connectionString,
                cs => DbProviderFactories.GetFactory(GetProviderName(cs, GetDbType(cs))));
        }

        /// <summary>
        /// The providerName of the configured connection string (connectionStrings) of the same
        /// server and login as connectionString (the databases of one server share its provider);
        /// without one, "MySql.Data.MySqlClient" for MySql and "System.Data.SqlClient" otherwise.
        /// </summary>
        internal static string GetProviderName(string connectionString, DbType type)
        {
            // Both sides are compared with their database keys removed, so
            // Server=db1;Database=A;Uid=u matches a configured Server=db1;Database=B;Uid=u. The
            // generic builder knows no synonyms, so the same server written under another key,
            // such as Data Source, does not match.
            string server = WithoutDatabase(connectionString);
            foreach (ConnectionStringSettings settings in ConfigurationManager.ConnectionStrings)
            {
                // The first configured entry that has a provider name and matches wins; entries
                // without a provider name are passed over.
                if (!string.IsNullOrEmpty(settings.ProviderName)
                    && string.Equals(WithoutDatabase(settings.ConnectionString), server, StringComparison.OrdinalIgnoreCase))
                    return settings.ProviderName;
            }
            // With no configured match, the provider follows the guessed kind.
            return type == DbType.MySql ? MySqlProviderName : SqlServerProviderName;
        }

        private static string WithoutDatabase(string connectionString)
        {
            // Key lookups in the builder ignore case, so DATABASE=x is removed as well.
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            builder.Remove("Initial Catalog");
            builder.Remove("Database");
            return builder.ConnectionString;
        }

        #endregion

        #region 连接类型

        /// <summary>
        /// Any one of these keys, in either of the spellings listed, marks a connection string as
        /// MySql.
        /// </summary>
        private static readonly string[] mySqlKeys = { "port", "charset", "character set", "sslmode", "ssl mode", "allowuservariables", "allow user variables", "convertzerodatetime", "convert zero datetime", "allowzerodatetime", "allow zero datetime", "uid" };

        /// <summary>
        /// MySql when the connection string carries a key only MySql knows (port, charset,
        /// sslmode, uid ...); otherwise SQL Server.
        /// </summary>
        internal static DbType GetDbType(string connectionString)
        {
            // Example: Server=h;Port=9000;Database=d gives MySql through port, while Data
            // Source=h;Initial Catalog=d;Integrated Security=true gives SqlServer. Key matching
            // ignores case.
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            foreach (string key in mySqlKeys)
            {
                if (builder.ContainsKey(key))
                    return DbType.MySql;
            }
            return DbType.SqlServer;
        }

        /// <summary>
        /// The appSettings value "DbHelper.ConnectionCharset" is added to a MySql connection
        /// string that names no charset.
        /// </summary>
        private static string AppendCharset(string connectionString, DbType type)
        {
            // Non-MySql strings come back unchanged.
            if (type != DbType.MySql)
                return connectionString;
            string charset = ConfigurationManager.AppSettings["DbHelper.ConnectionCharset"];
            // Without a configured charset the string is also left as it was.
            if (string.IsNullOrEmpty(charset))
                return connectionString;
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            // A charset already present under either spelling is kept.
            if (builder.ContainsKey("charset") || builder.ContainsKey("character set"))
                return connectionString;
            // Example: with the setting utf8, Server=h;Uid=u gains charset=utf8. The string is
            // rebuilt by the builder, so its formatting can differ from the input.
            builder["charset"] = charset;
            return builder.ConnectionString;
        }

        #endregion

        #region 参数

        /// <summary>
        /// One pending parameter as it was added; it becomes a DbParameter only when a command is
        /// built.
        /// </summary>
        private sealed class ParameterItem
        {
            internal string Name;
            internal object Value;
            internal ParameterDirection Direction;
            /// <summary>
            /// Marks a value that is wrapped in % and escaped when the command is built.
            /// </summary>
            internal bool IsLike;
        }

        /// <summary>
        /// "@" is put before a name given without it; null becomes DBNull.
        /// </summary>
        internal static string GetParameterName(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            // One leading @, ? or : is dropped and @ is put in front, so id, @id, ?id and :id all
            // become @id; BuildParameters names every parameter this way.
            if (name[0] == '@' || name[0] == '?' || name[0] == ':')
                name = name.Substring(1);
            return "@" + name;
        }

        public DbHelper AddParameter(string name, object value)
        {
            // Returns this so calls can be chained before an Execute method; the value is kept as
            // given and bound at execution.
            parameters.Add(new ParameterItem { Name = name, Value = value, Direction = ParameterDirection.Input });
            return this;
        }

        /// <summary>
        /// Adds value wrapped in "%" for LIKE; the wildcards %, _ and [ in value match literally.
        /// </summary>
        public DbHelper AddLikeParameter(string name, string value)
        {
            // Escaping waits until BuildParameters, which applies the dialect of the guessed
            // database kind.
            parameters.Add(new ParameterItem { Name = name, Value = value, Direction = ParameterDirection.Input, IsLike = true });
            return this;
        }

        /// <summary>
        /// An input/output parameter; value gives its start value and type. Its value after the
        /// call comes back from ExecuteProcedureAndOutputParameter and the like.
        /// </summary>
        public DbHelper AddOutputParameter(string name, object value)
        {
            // Uses InputOutput rather than Output, so the given value is also sent to the
            // database.
            parameters.Add(new ParameterItem { Name = name, Value = value, Direction = ParameterDirection.InputOutput });
            return this;
        }

        /// <summary>
        /// Wraps value in % and makes its wildcards literal in the dialect of type. For MySql a
        /// backslash goes before %, _ and \, so a_b becomes %a\_b%. Otherwise each %, _ and [ is
        /// put in brackets, so 50%_ becomes %50[%][_]%.
        /// </summary>
        internal static string EscapeLike(string value, DbType type)
        {
            // A null value becomes a lone %, which matches any non-null text.
            if (value == null)
                return "%";
            // The extra 8 leaves room for the two % signs and a few escapes; the builder grows as
            // needed.
            StringBuilder sb = new StringBuilder(value.Length + 8);
            sb.Append('%');
            foreach (char c in value)
            {
                if (type == DbType.MySql)
                {
                    if (c == '%' || c == '_' || c == '\\')
                        sb.Append('\\');
                    sb.Append(c);
                }
                else if (c == '%' || c == '_' || c == '[')
                {
                    sb.Append('[').Append(c).Append(']');
                }
                else
                {
                    sb.Append(c);
                }
            }
            sb.Append('%');
            return sb.ToString();
        }

        /// <summary>
        /// The DbParameters for the pending parameters, in the order they were added.
        /// </summary>
        internal IList<DbParameter> BuildParameters(DbCommand command)
        {
            // Each pending item becomes one parameter of the command, so position i here is
            // position i in the pending list, which ReadOutputs relies on.
            List<DbParameter> result = new List<DbParameter>(parameters.Count);
            foreach (ParameterItem item in parameters)
            {
                DbParameter p = command.CreateParameter();
                p.ParameterName = GetParameterName(item.Name);
                // LIKE escaping follows the guessed kind, so Sql2000 is escaped the same way as
                // SqlServer.
                object value = item.IsLike ? EscapeLike((string)item.Value, initialDbType) : item.Value;
                // Null is sent as DBNull.
                p.Value = value ?? DBNull.Value;
                p.Direction = item.Direction;
                // Non-string output parameters keep the size the provider infers from their value.
                if (item.Direction != ParameterDirection.Input)
                {
                    // Output strings need room for the answer.
                    if (value is string)
                        p.Size = 4000;
                }
                result.Add(p);
            }
            return result;
        }

        #endregion

        #region 执行

        /// <summary>
        /// Reading Connection opens it if needed; the open transaction and any non-negative timeout
        /// are attached before the pending parameters are added.
        /// </summary>
        private DbCommand CreateCommand(string text, CommandType type)
        {
            DbCommand command = Connection.CreateCommand();
            command.CommandText = text;
            command.CommandType = type;
            if (transaction != null)
                command.Transaction = transaction;
            if (commandTimeout >= 0)
                command.CommandTimeout = commandTimeout;
            foreach (DbParameter p in BuildParameters(command))
                command.Parameters.Add(p);
            return command;
        }

        /// <summary>
        /// Runs action on a command for text; the pending parameters are used once and cleared,
        /// also when the command fails.
        /// </summary>
        private T Run<T>(string text, CommandType type, Func<DbCommand, T> action)
        {
            if (string.IsNullOrEmpty(text))
                throw new ArgumentNullException("text");
            // Wall-clock start for the log records; the stopwatch measures the durations.
            DateTime startTime = DateTime.Now;
            Stopwatch watch = Stopwatch.StartNew();
            // Only the SQL log and the MySql connection log read the parameters' text.
            string paramsText = isLoggingSql || initialDbType == DbType.MySql ? FormatParameters() : null;
            try
            {
                long connectElapsed = 0;
                // When the connection is not open yet, it is opened here, outside the command, so
                // its cost is measured apart. If opening takes 40 ms and the whole call 100 ms,
                // the log shows 40 ms to connect and 60 ms to execute.
                if (connection == null)
                {
                    _ = Connection;
                    connectElapsed = watch.ElapsedMilliseconds;
                }
                using (DbCommand command = CreateCommand(text, type))
                {
                    // For MySql, each command's connection is logged before it runs, using the
                    // parameter text formatted up front.
                    if (initialDbType == DbType.MySql)
                        SqlLogManager.LogMySqlConnection(command.Connection, startTime, text, paramsText);
                    T result = action(command);
                    // Success is logged after the delegate returns, so reading the results counts
                    // in the elapsed time.
                    LogSql(text, type, paramsText, startTime, connectElapsed, watch.ElapsedMilliseconds, RowCountOf(result), null);
                    return result;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with zero rows and no separate connect time; with
                // saveLogErrorToDb off they are not logged anywhere, the SQL monitor included.
                if (saveLogErrorToDb)
                    LogSql(text, type, paramsText, startTime, 0, watch.ElapsedMilliseconds, 0, ex);
                // Rethrown unchanged to the caller.
                throw;
            }
            finally
            {
                // The parameters are used up by this command whether it succeeded or not, so the
                // next command starts with an empty list.
                parameters.Clear();
            }
        }

        /// <summary>
        /// Rows reported to the logs. A table counts its rows, and an array of tables sums them, so
        /// tables of 2, 0 and 5 rows give 7. An int result counts as itself, and any other result
        /// counts as 0.
        /// </summary>
        private static int RowCountOf(object result)
        {
            if (result is DataTable)
                return ((DataTable)result).Rows.Count;
            DataTable[] tables = result as DataTable[];
            if (tables != null)
            {
                int count = 0;
                foreach (DataTable table in tables)
                    count += table.Rows.Count;
                return count;
            }
            return result is int ? (int)result : 0;
        }

        /// <summary>
        /// "@a=1, @b=null" for the logs.
        /// </summary>
        private string FormatParameters()
        {
            // No parameters give null, which LogSql treats as no parameter text.
            if (parameters.Count == 0)
                return null;
            StringBuilder sb = new StringBuilder();
            foreach (ParameterItem item in parameters)
            {
                if (sb.Length > 0)
                    sb.Append(", ");
                // Values are written in invariant culture, so 1.5 stays 1.5 whatever the thread
                // culture is; names get the same @ form used in the command.
                sb.Append(GetParameterName(item.Name)).Append('=').Append(item.Value == null ? "null" : Convert.ToString(item.Value, CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Unless IsLoggingSql is off: a session debugging SQL sees every command in the SQL
        /// monitor; with LogModule.LogSql on, commands taking at least
        /// LogModule.LogSqlElapsedThreshold ms (every command of a debugging session when
        /// LogModule.SaveDebugSql is on, and every failed one) go to the log queue, with the call
        /// stack when LogModule.SaveSqlStack is on, if the SQL log filter lets them pass.
        /// </summary>
        private void LogSql(string text, CommandType type, string paramsText, DateTime startTime, long connectElapsed, long elapsed, int rowCount, Exception error)
        {
            // When turned off, nothing reaches the SQL monitor or the log queue.
            if (!isLoggingSql)
                return;
            try
            {
                HttpContext context = HttpContext.Current;
                // The request context can be null outside a request; below it is only used to add
                // request details.
                bool debugging = InternalUtils.IsDebuggingSql(context);
                if (debugging)
                {
                    // The monitor entry puts the SQL, the parameter text and any error message on
                    // separate lines, and its execute time leaves out the connect time.
                    string message = paramsText == null ? text : text + "\r\n" + paramsText;
                    if (error != null)
                        message += "\r\n" + error.Message;
                    Admin.SqlLog.Log(message, startTime, elapsed - connectElapsed, rowCount, 0, elapsed);
                }
                // Everything past this point is for the log queue, which needs both database
                // logging and LogModule.LogSql to be on.
                if (!LogQueue.LogDbEnabled || !AppSettings.GetBool("LogModule.LogSql"))
                    return;
                // Example: with a threshold of 500, a command that takes 620 ms is written. One
                // that takes 80 ms is written only if it failed or a debugging session saves debug
                // SQL.
                bool wanted = error != null
                    || elapsed >= AppSettings.GetInt("LogModule.LogSqlElapsedThreshold")
                    || (debugging && AppSettings.GetBool("LogModule.SaveDebugSql"));
                // The SQL log filter gets the text and the data source of the open connection, or
                // null when none is open.
                if (!wanted || !SqlLogManager.CanWrittenSqlLog(new SqlLogFilterItem(text, connection == null ? null : connection.DataSource)))
                    return;
                SqlLogItem item = new SqlLogItem();
                item.DateTime = startTime;
                // A procedure's name goes into its own field instead of the SQL field.
                if (type == CommandType.StoredProcedure)
                    item.ProcedureName = text;
                else
                    item.Sql = text;
                item.Params = paramsText;
                // The connection string stored is the one actually opened, including any appended
                // charset.
                item.ConnectionString = connectionString;
                item.ConnectElapsedMilliseconds = connectElapsed;
                item.ExecuteElapsedMilliseconds = elapsed - connectElapsed;
                item.ElapsedMilliseconds = elapsed;
                item.RowCount = rowCount;
                item.Error = error == null ? null : error.Message;
                if (AppSettings.GetBool("LogModule.SaveSqlStack"))
                    item.Stack = Environment.StackTrace;
                // The request path, the client address and the request's log ids are added only
                // inside an HTTP request.
                if (context != null)
                {
                    item.Url = context.Request.Path;
                    item.IPAddress = context.Request.UserHostAddress;
                    LogItem requestItem = LogQueue.GetLogItem(context);
                    if (requestItem != null)
                    {
                        item.RequestId = requestItem.RequestId;
                        item.UserId = requestItem.UserId;
                    }
                }
                LogQueue.Add(item);
            }
            catch (Exception ex)
            {
                // Logging must never break the command it reports on.
                Log.Error("记录 SQL 日志出错", ex);
            }
        }

        /// <summary>
        /// Loads the first result set into a new table; the reader is disposed before the table is
        /// returned.
        /// </summary>
        private static DataTable Fill(DbCommand command)
        {
            DataTable table = new DataTable();
            using (DbDataReader reader = command.ExecuteReader())
            {
                table.Load(reader);
            }
            return table;
        }

        /// <summary>
        /// Collects the result sets in the order the command returns them.
        /// </summary>
        private static DataTable[] FillAll(DbCommand command)
        {
            List<DataTable> tables = new List<DataTable>();
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (!reader.IsClosed)
                {
                    DataTable table = new DataTable();
                    // Load moves on to the next result set and closes the reader after the last.
                    table.Load(reader);
                    tables.Add(table);
                }
            }
            return tables.ToArray();
        }

        /// <summary>
        /// Renames the columns in place and returns the same table, so UserName becomes username on
        /// any culture; with FieldNameToLower off, names keep the database's case.
        /// </summary>
        private DataTable Lower(DataTable table)
        {
            if (fieldNameToLower)
            {
                foreach (DataColumn column in table.Columns)
                    column.ColumnName = column.ColumnName.ToLowerInvariant();
            }
            return table;
        }

        /// <summary>
        /// 执行查询 SQL，返回结果表。
        /// </summary>
        public DataTable ExecuteSQL(string sql)
        {
            // Column names are lowered after the command completes; any pending parameters are
            // used and cleared.
            return Lower(Run(sql, CommandType.Text, Fill));
        }

        /// <summary>
        /// 执行查询 SQL；paramValues 的每一项作为一个参数（键为参数名）。
        /// </summary>
        public DataTable ExecuteSQL(string sql, IDictionary<string, object> paramValues)
        {
            // Entries are added after any parameters already pending; a null dictionary adds
            // nothing.
            if (paramValues != null)
            {
                foreach (KeyValuePair<string, object> pair in paramValues)
                    AddParameter(pair.Key, pair.Value);
            }
            return ExecuteSQL(sql);
        }

        /// <summary>
        /// 执行不返回结果的 SQL，返回影响的行数。
        /// </summary>
        public int ExecuteNonQuerySQL(string sql)
        {
            // Returns the provider's affected-row count, which is also the row count logged.
            return Run(sql, CommandType.Text, c => c.ExecuteNonQuery());
        }

        /// <summary>
        /// 返回第一行第一列的值；没有行时返回 null。
        /// </summary>
        public object ExecuteScalerSQL(string sql)
        {
            object value = Run(sql, CommandType.Text, c => c.ExecuteScalar());
            // ExecuteScalar gives null when there are no rows and DBNull for a NULL value; both
            // come back as null.
            return value is DBNull ? null : value;
        }

        /// <summary>
        /// 第一行第一列转成整数；没有行或为空时返回 0。
        /// </summary>
        public int ExecuteIntSQL(string sql)
        {
            object value = ExecuteScalerSQL(sql);
            // Convert.ToInt32 rounds a fractional value half to even, so 2.5 becomes 2, and parses
            // a string such as "42" in invariant culture.
            return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 返回第一行；没有行时返回 null。
        /// </summary>
        public DataRow ExecuteFirstRowSQL(string sql)
        {
            DataTable table = ExecuteSQL(sql);
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        /// <summary>
        /// 执行查询，每行一个数据对象。
        /// </summary>
        public IHashObjectList Select(string sql)
        {
            return DataTableToObjectList(ExecuteSQL(sql));
        }

        /// <summary>
        /// 执行查询，每行一个数据对象；paramValues 的每一项作为一个参数。
        /// </summary>
        public IHashObjectList Select(string sql, IHashObject paramValues)
        {
            // An IHashObject is passed where an IDictionary<string, object> is taken, so its
            // entries become parameters under their keys.
            return DataTableToObjectList(ExecuteSQL(sql, paramValues));
        }

        /// <summary>
        /// 第一行的数据对象；没有行时返回 null。
        /// </summary>
        public IHashObject SelectFirstRow(string sql)
        {
            return DataTableFirstRowToObject(ExecuteSQL(sql));
        }

        /// <summary>
        /// 执行查询，返回紧凑的字段名 + 行数组形式。
        /// </summary>
        public _ScriptDbItemList ExecuteItemList(string sql)
        {
            DataTable table = ExecuteSQL(sql);
            // All rows, starting from the first.
            return DataTableToItemList(table, 0, table.Rows.Count);
        }

        /// <summary>
        /// 执行存储过程，返回第一个结果表（没有结果集时为空表）。
        /// </summary>
        public DataTable ExecuteProcedure(string pname)
        {
            DataTable[] tables = ExecuteProcedureEx(pname);
            // A procedure that returns no result set gives an empty table instead of null.
            return tables.Length > 0 ? tables[0] : new DataTable();
        }

        /// <summary>
        /// 执行存储过程，返回全部结果表。
        /// </summary>
        public DataTable[] ExecuteProcedureEx(string procedureName)
        {
            // Every table that comes back is lowered.
            DataTable[] tables = Run(procedureName, CommandType.StoredProcedure, FillAll);
            foreach (DataTable table in tables)
                Lower(table);
            return tables;
        }

        /// <summary>
        /// 执行存储过程，返回第一个结果表；参数取自 paramValues 中与存储过程的参数同名的项。
        /// </summary>
        public DataTable ExecuteProcedure(string procedureName, IHashObject paramValues)
        {
            // Parameters added by hand before this call stay first, ahead of those matched from
            // paramValues.
            AddProcedureParameters(procedureName, paramValues);
            return ExecuteProcedure(procedureName);
        }

        /// <summary>
        /// 执行存储过程，返回全部结果表；参数取自 paramValues 中与存储过程的参数同名的项。
        /// </summary>
        public DataTable[] ExecuteProcedureEx(string procedureName, IHashObject paramValues)
        {
            AddProcedureParameters(procedureName, paramValues);
            return ExecuteProcedureEx(procedureName);
        }

        /// <summary>
        /// 执行存储过程，返回 RETURN 值；参数取自 paramValues 中与存储过程的参数同名的项。
        /// </summary>
        public int ExecuteReturnValueProcedure(string procedureName, IHashObject paramValues)
        {
            AddProcedureParameters(procedureName, paramValues);
            return ExecuteReturnValueProcedure(procedureName);
        }

        /// <summary>
        /// 执行 SQL，返回全部结果表。
        /// </summary>
        public DataTable[] ExecuteSQLEx(string sql)
        {
            DataTable[] tables = Run(sql, CommandType.Text, FillAll);
            foreach (DataTable table in tables)
                Lower(table);
            return tables;
        }

        /// <summary>
        /// Adds the entries of paramValues that the procedure declares (matched by name without
        /// "@", ignoring case), in the procedure's order; a declared parameter missing from
        /// paramValues is left to its default. When the declared parameters cannot be read, every
        /// entry is added.
        /// </summary>
        private void AddProcedureParameters(string procedureName, IHashObject paramValues)
        {
            // With a null paramValues nothing is added, and the procedure runs with only the
            // parameters already pending.
            if (paramValues == null)
                return;
            // The lookup below runs its own query through Run, which would bind and then clear the
            // caller's pending parameters, so they are set aside and put back afterwards.
            List<ParameterItem> pending = new List<ParameterItem>(parameters);
            parameters.Clear();
            IList<string> declared = GetProcedureParameterNames(procedureName);
            parameters.AddRange(pending);
            // A procedure that declares no parameters also lands here, so it is sent every entry
            // as well.
            if (declared.Count == 0)
            {
                foreach (KeyValuePair<string, object> pair in paramValues)
                    AddParameter(pair.Key, pair.Value);
                return;
            }
            foreach (string name in declared)
            {
                // SQL Server names carry @ and MySql names do not; trimming lets both be found in
                // paramValues, so @userId is looked up as userId.
                string key = name.TrimStart('@');
                if (paramValues.ContainsKey(key))
                    AddParameter(key, paramValues[key]);
            }
        }

        private IList<string> GetProcedureParameterNames(string procedureName)
        {
            List<string> names = new List<string>();
            // MySql rows without a PARAMETER_MODE are left out, so only IN, OUT and INOUT
            // parameters are listed; both queries order the names as the procedure declares them.
            string sql = initialDbType == DbType.MySql
                ? "select PARAMETER_NAME from information_schema.PARAMETERS where SPECIFIC_SCHEMA=database() and SPECIFIC_NAME=@procedureName and PARAMETER_MODE is not null order by ORDINAL_POSITION"
                : "select name from sys.parameters where object_id=object_id(@procedureName) order by parameter_id";
            // The name is sent as a parameter, not spliced into the SQL, and Run clears it again.
            AddParameter("procedureName", procedureName);
            foreach (DataRow row in Run(sql, CommandType.Text, Fill).Rows)
            {
                // Rows with a NULL name are skipped.
                if (!(row[0] is DBNull))
                    names.Add(Convert.ToString(row[0], CultureInfo.InvariantCulture));
            }
            return names;
        }

        /// <summary>
        /// 执行存储过程，每行一个数据对象。
        /// </summary>
        public IHashObjectList ProcedureSelect(string procedureName)
        {
            return DataTableToObjectList(ExecuteProcedure(procedureName));
        }

        /// <summary>
        /// 执行存储过程，每行一个数据对象；参数取自 paramValues 中与存储过程的参数同名的项。
        /// </summary>
        public IHashObjectList ProcedureSelect(string procedureName, IHashObject paramValues)
        {
            return DataTableToObjectList(ExecuteProcedure(procedureName, paramValues));
        }

        /// <summary>
        /// 执行存储过程，返回它的 RETURN 值。
        /// </summary>
        public int ExecuteReturnValueProcedure(string procedureName)
        {
            IHashObject outputs;
            // The output values are read and then discarded.
            return ExecuteOutputParameterProcedureAndReturnValue(procedureName, out outputs);
        }

        /// <summary>
        /// 执行存储过程，返回结果表；outputParams 按加入时的名称给出各输出参数的值。
        /// </summary>
        public DataTable ExecuteProcedureAndOutputParameter(string procedureName, out IHashObject outputParams)
        {
            // The outputs are collected inside the delegate, while the command and its parameters
            // still exist.
            HashObject outputs = new HashObject();
            DataTable table = Run(procedureName, CommandType.StoredProcedure, c =>
            {
                // Outputs are read only after Fill has disposed the reader, because SqlClient
                // fills output parameters only once the reader is closed.
                DataTable t = Fill(c);
                ReadOutputs(c, outputs);
                return t;
            });
            outputParams = outputs;
            return Lower(table);
        }

        /// <summary>
        /// 执行存储过程，返回 RETURN 值；outputParams 按加入时的名称给出各输出参数的值。
        /// </summary>
        public int ExecuteOutputParameterProcedureAndReturnValue(string procedureName, out IHashObject outputParams)
        {
            HashObject outputs = new HashObject();
            int returnValue = Run(procedureName, CommandType.StoredProcedure, c =>
            {
                // The return-value parameter goes after the pending ones, so positions 0 to n-1
                // still match the pending list that ReadOutputs walks, and it is never read there.
                DbParameter ret = c.CreateParameter();
                ret.ParameterName = ReturnValueName;
                ret.DbType = System.Data.DbType.Int32;
                ret.Direction = ParameterDirection.ReturnValue;
                c.Parameters.Add(ret);
                c.ExecuteNonQuery();
                ReadOutputs(c, outputs);
                // A missing or NULL return value reads as 0.
                return ret.Value == null || ret.Value is DBNull ? 0 : Convert.ToInt32(ret.Value, CultureInfo.InvariantCulture);
            });
            outputParams = outputs;
            return returnValue;
        }

        private void ReadOutputs(DbCommand command, IHashObject outputs)
        {
            // The parameters were added in the same order as the pending list.
            for (int i = 0; i < parameters.Count; i++)
            {
                if (parameters[i].Direction == ParameterDirection.Input)
                    continue;
                object value = command.Parameters[i].Value;
                outputs[parameters[i].Name] = value is DBNull ? null : value;
            }
        }

        #endregion

        #region 增删改

        /// <summary>
        /// insert into table (fields) values (@fields)，值取自 record。
        /// </summary>
        public int Insert(string tableName, string[] fieldNames, IHashObject record)
        {
            // Example: fields id and name for table user on SQL Server give insert into [user]
            // ([id],[name]) values (@id,@name), with each value read from record by the same name.
            StringBuilder names = new StringBuilder();
            StringBuilder values = new StringBuilder();
            foreach (string field in fieldNames)
            {
                if (names.Length > 0)
                {
                    names.Append(',');
                    values.Append(',');
                }
                names.Append(QuoteName(field));
                values.Append(GetParameterName(field));
                AddParameter(field, record[field]);
            }
            return ExecuteNonQuerySQL(string.Format("insert into {0} ({1}) values ({2})", QuoteName(tableName), names, values));
        }

        /// <summary>
        /// insert into table，字段为 data 的全部键。
        /// </summary>
        public int Insert(string tableName, IHashObject data)
        {
            string[] fieldNames = new string[data.Count];
            // The columns follow the key order of data.
            data.Keys.CopyTo(fieldNames, 0);
            return Insert(tableName, fieldNames, data);
        }

        /// <summary>
        /// update table set fields[1..] where fields[0] = @fields[0]：第一个字段是主键。
        /// </summary>
        public int Update(string tableName, string[] fieldNames, IHashObject record)
        {
            // The first field is the key, so at least one more is needed to have something to set.
            if (fieldNames.Length < 2)
                throw new ArgumentException("至少需要主键与一个更新字段", "fieldNames");
            StringBuilder sets = new StringBuilder();
            for (int i = 1; i < fieldNames.Length; i++)
            {
                if (sets.Length > 0)
                    sets.Append(',');
                sets.Append(QuoteName(fieldNames[i])).Append('=').Append(GetParameterName(fieldNames[i]));
                AddParameter(fieldNames[i], record[fieldNames[i]]);
            }
            // Example: fields id, name and age give update [t] set [name]=@name,[age]=@age where
            // [id]=@id; the key's parameter is added last, after the set values.
            AddParameter(fieldNames[0], record[fieldNames[0]]);
            return ExecuteNonQuerySQL(string.Format("update {0} set {1} where {2}={3}", QuoteName(tableName), sets, QuoteName(fieldNames[0]), GetParameterName(fieldNames[0])));
        }

        /// <summary>
        /// delete from table where keyField = @keyField
        /// </summary>
        public int Delete(string tableName, string keyField, object keyValue)
        {
            AddParameter(keyField, keyValue);
            // Example: Delete("user", "id", 7) on SQL Server runs delete from [user] where
            // [id]=@id with @id set to 7.
            return ExecuteNonQuerySQL(string.Format("delete from {0} where {1}={2}", QuoteName(tableName), QuoteName(keyField), GetParameterName(keyField)));
        }

        /// <summary>
        /// The whole name becomes one identifier, so dbo.user is quoted as [dbo.user], not as a
        /// schema plus a table. A closing bracket is doubled, so a]b becomes [a]]b], and for MySql
        /// backticks are doubled the same way.
        /// </summary>
        private string QuoteName(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            if (initialDbType == DbType.MySql)
                return "`" + name.Replace("`", "``") + "`";
            return "[" + name.Replace("]", "]]") + "]";
        }

        #endregion

        #region 事务

        public void BeginTransaction()
        {
            // Only one transaction at a time; commands created while it is open are enlisted in
            // it.
            if (transaction != null)
                throw new InvalidOperationException("事务已经开始");
            // Opens the connection first if needed.
            transaction = Connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            if (transaction == null)
                throw new InvalidOperationException("没有开始的事务");
            // The transaction is disposed and cleared even when Commit throws, so a new one can be
            // begun afterwards.
            try
            {
                transaction.Commit();
            }
            finally
            {
                transaction.Dispose();
                transaction = null;
            }
        }

        public void RollbackTransaction()
        {
            if (transaction == null)
                throw new InvalidOperationException("没有开始的事务");
            // The same cleanup as for commit, whether or not Rollback succeeds.
            try
            {
                transaction.Rollback();
            }
            finally
            {
                transaction.Dispose();
                transaction = null;
            }
        }

        #endregion

        #region 转换

        /// <summary>
        /// 一行一个数据对象，键为列名。DBNull 变成 null。
        /// </summary>
        public static IHashObjectList DataTableToObjectList(DataTable table)
        {
            // A null table gives an empty list instead of throwing.
            return table == null ? new HashObjectList() : DataTableToObjectList(table, 0, table.Rows.Count);
        }

        /// <summary>
        /// count rows from first, one hash each; count below 0 means to the end. Deleted rows
        /// are skipped.
        /// </summary>
        public static IHashObjectList DataTableToObjectList(DataTable table, int first, int count)
        {
            HashObjectList list = new HashObjectList();
            // Example: with 10 rows, first 8 and count 5, end is min(10, 13) = 10, giving rows 8
            // and 9; a negative count runs to the last row.
            int end = count < 0 ? table.Rows.Count : Math.Min(table.Rows.Count, first + count);
            // A negative first starts at row 0 while end still uses first + count, so first -2
            // with count 5 yields rows 0 to 2.
            for (int i = Math.Max(0, first); i < end; i++)
            {
                DataRow row = table.Rows[i];
                // Deleted rows are skipped without being replaced, so the list can hold fewer than
                // count items.
                if (row.RowState != DataRowState.Deleted)
                    list.Add(DataRowToObject(row));
            }
            return list;
        }

        /// <summary>
        /// 第一行的数据对象；表为空时返回 null。
        /// </summary>
        public static IHashObject DataTableFirstRowToObject(DataTable table)
        {
            if (table == null || table.Rows.Count == 0)
                return null;
            return DataRowToObject(table.Rows[0]);
        }

        public static IHashObject DataRowToObject(DataRow row)
        {
            HashObject result = new HashObject();
            foreach (DataColumn column in row.Table.Columns)
            {
                object value = row[column];
                // Keys are the column names as they stand, already lowered if the table went
                // through Lower; DBNull becomes null.
                result[column.ColumnName] = value is DBNull ? null : value;
            }
            return result;
        }

        /// <summary>
        /// count rows from first as field names plus row arrays; count below 0 means to the end.
        /// </summary>
        public static _ScriptDbItemList DataTableToItemList(DataTable table, int first, int count)
        {
            int total = table.Rows.Count;
            // A negative first is raised to 0 before end is computed, unlike in
            // DataTableToObjectList.
            if (first < 0)
                first = 0;
            int end = count < 0 ? total : Math.Min(total, first + count);
            string[] fields = new string[table.Columns.Count];
            for (int i = 0; i < fields.Length; i++)
                fields[i] = table.Columns[i].ColumnName;
            // When first is past the last row, end - first is negative; the capacity is clamped to
            // 0 and no row is read.
            List<object> rows = new List<object>(Math.Max(0, end - first));
            for (int r = first; r < end; r++)
            {
                // ItemArray returns a new array, so replacing DBNull with null does not change the
                // row.
                object[] values = table.Rows[r].ItemArray;
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] is DBNull)
                        values[i] = null;
                }
                rows.Add(values);
            }
            // Each element of rows is an object[] in the same column order as fields.
            return new _ScriptDbItemList(fields, rows.ToArray());
        }

        /// <summary>
        /// keyValue 为 null 时返回 -255，未找到返回 -1，多于一行返回 -2，否则返回行序号。
        /// 值按字符串比较。
        /// </summary>
        public static int IndexOfRow(DataTable table, string keyField, IComparable keyValue)
        {
            if (keyValue == null)
                return -255;
            // Both sides are compared as invariant-culture text, so a keyValue of 5 matches a cell
            // that holds the string "5" or the int 5.
            string key = Convert.ToString(keyValue, CultureInfo.InvariantCulture);
            int found = -1;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                DataRow row = table.Rows[i];
                // Deleted rows are skipped, but the index returned is still the position in Rows,
                // counting them.
                if (row.RowState == DataRowState.Deleted)
                    continue;
                if (string.Equals(Convert.ToString(row[keyField], CultureInfo.InvariantCulture), key, StringComparison.Ordinal))
                {
                    // A second match ends the search at once with -2.
                    if (found >= 0)
                        return -2;
                    found = i;
                }
            }
            return found;
        }

        /// <summary>
        /// Masks the values of password-like settings in text that may hold a connection string
        /// or SQL ("pwd=..." / "password=..."), for the logs.
        /// </summary>
        public static string CheckParameter(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            // Example: Server=h;Pwd=abc;Database=d becomes Server=h;Pwd=******;Database=d. The key
            // keeps its case while matching ignores case, and the value ends at ;, a quote or
            // whitespace.
            return System.Text.RegularExpressions.Regex.Replace(text, @"(?i)\b(pwd|password)\s*=\s*[^;'""\s]*", "$1=******");
        }

        /// <summary>
        /// 新的 Cuid（用作主键）。
        /// </summary>
        public static ulong NewCuid()
        {
            return Cuid.NewCuid();
        }

        /// <summary>
        /// 创建请求共用 DbHelper 的工厂（应用启动时设置）。
        /// </summary>
        public static IDbHelperCreator Creator { get; set; }

        /// <summary>
        /// 当前请求共用的 DbHelper，由 Creator 创建；请求结束时释放。
        /// </summary>
        public static DbHelper GetContextDbHelper()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                throw new InvalidOperationException("没有当前的 HTTP 请求，不能取得请求的 DbHelper");
            // One instance per request, cached in HttpContext.Items; a disposed one is replaced by
            // a fresh one from Creator.
            DbHelper db = context.Items[ContextKey] as DbHelper;
            if (db == null || db.disposed)
            {
                if (Creator == null)
                    throw new InvalidOperationException("DbHelper.Creator 没有设置");
                db = Creator.CreateDbHelper();
                context.Items[ContextKey] = db;
                // Registered to be disposed when the request pipeline completes, which closes its
                // connection and rolls back any uncommitted transaction.
                context.DisposeOnPipelineCompleted(db);
            }
            return db;
        }

        #endregion

        private void CheckDisposed()
        {
            if (disposed)
                throw new ObjectDisposedException("DbHelper");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Marked disposed first, so a second call returns at once and Connection throws from
            // then on.
            if (disposed)
                return;
            disposed = true;
            if (disposing)
            {
                if (transaction != null)
                {
                    // An open transaction at dispose time was not committed: roll it back.
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (DbException)
                    {
                    }
                    // The transaction is disposed and the connection closed even when Rollback
                    // failed with a DbException; other exceptions from Rollback propagate.
                    transaction.Dispose();
                    transaction = null;
                }
                if (connection != null)
                {
                    // DbType keeps any value already cached after the connection is closed.
                    connection.Dispose();
                    connection = null;
                }
            }
        }

        /// <summary>
        /// 紧凑的查询结果：字段名数组 + 行（每行一个值数组）。
        /// </summary>
        [Serializable]
        public sealed class _ScriptDbItemList
        {
            /// <summary>
            /// Column names in table order.
            /// </summary>
            public readonly string[] fields;
            /// <summary>
            /// One object[] per row, aligned with fields, with NULLs as null.
            /// </summary>
            public readonly object[] rows;

            public _ScriptDbItemList(string[] fields, object[] rows)
            {
                this.fields = fields;
                this.rows = rows;
            }
        }
    }
}
