using System;
using System.Configuration;
using System.Data.SqlClient;

namespace D9.Common
{
    /// <summary>
    /// 数据库连接
    /// The site's Web.config names the database server once, in the connection string "D9"
    /// (server, login and the account database of a single install as Initial Catalog). The
    /// connection of any other database (D9Master, one account database per ledger) is that
    /// string with its Initial Catalog set to the database name, unless Web.config gives the
    /// database its own connection string under that name.
    /// </summary>
    public static class LoadDataAccess
    {
        /// <summary>
        /// Name of the connection string that holds the server and the local account database.
        /// </summary>
        public const string ServerConnectionName = "D9";

        /// <summary>
        /// 主库名
        /// </summary>
        public const string D9MasterName = "D9Master";

        /// <summary>
        /// Name of the connection string of the log database; the log goes to D9Master when it is
        /// not given.
        /// </summary>
        public const string LogConnectionName = "D9Log";

        /// <summary>
        /// 软件类型
        /// </summary>
        public enum SoftTypes
        {
            /// <summary>
            /// 单机版：one account database, named by the "D9" connection string
            /// </summary>
            All = 0,
            /// <summary>
            /// 云版：many account databases listed in D9Master, picked at login
            /// </summary>
            Cloud = 1
        }

        /// <summary>
        /// The appSettings value "SoftType" (a name or a number of SoftTypes); All when it is
        /// missing or unknown.
        /// </summary>
        public static SoftTypes SoftType
        {
            get
            {
                string value = ConfigurationManager.AppSettings["SoftType"];
                SoftTypes softType;
                if (!string.IsNullOrWhiteSpace(value)
                    && Enum.TryParse(value.Trim(), true, out softType)
                    && Enum.IsDefined(typeof(SoftTypes), softType))
                {
                    return softType;
                }
                return SoftTypes.All;
            }
        }

        /// <summary>
        /// 主库连接字符串
        /// </summary>
        public static string D9MasterConnectionString
        {
            get { return GetConnection(D9MasterName); }
        }

        /// <summary>
        /// 日志库连接字符串
        /// </summary>
        public static string LogConnectionString
        {
            get
            {
                ConnectionStringSettings log = ConfigurationManager.ConnectionStrings[LogConnectionName];
                if (log != null && !string.IsNullOrWhiteSpace(log.ConnectionString))
                {
                    return log.ConnectionString;
                }
                return D9MasterConnectionString;
            }
        }

        /// <summary>
        /// 主库连接字符串
        /// </summary>
        public static string GetMasterConnection()
        {
            return D9MasterConnectionString;
        }

        /// <summary>
        /// 本地账套库连接字符串
        /// </summary>
        public static string GetConnection()
        {
            return GetConnection(string.Empty);
        }

        /// <summary>
        /// Connection string of a database: empty gives the local account database; a value that
        /// already is a connection string is returned as it is; a name with its own connection
        /// string in Web.config (compared without case) gives that one; any other name is the
        /// server's connection string with Initial Catalog set to it.
        /// </summary>
        /// <param name="dbName">数据库名</param>
        public static string GetConnection(string dbName)
        {
            if (string.IsNullOrWhiteSpace(dbName))
            {
                return GetServerConnection();
            }
            dbName = dbName.Trim();
            if (dbName.IndexOf('=') >= 0)
            {
                return dbName;
            }
            foreach (ConnectionStringSettings item in ConfigurationManager.ConnectionStrings)
            {
                if (string.Equals(item.Name, dbName, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(item.Name, ServerConnectionName, StringComparison.OrdinalIgnoreCase))
                {
                    return item.ConnectionString;
                }
            }
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(GetServerConnection());
            builder.InitialCatalog = dbName;
            return builder.ConnectionString;
        }

        /// <summary>
        /// 本地账套库名（"D9" 连接字符串的 Initial Catalog）
        /// </summary>
        public static string GetConfigDBName()
        {
            return new SqlConnectionStringBuilder(GetServerConnection()).InitialCatalog;
        }

        private static string GetServerConnection()
        {
            ConnectionStringSettings server = ConfigurationManager.ConnectionStrings[ServerConnectionName];
            if (server == null || string.IsNullOrWhiteSpace(server.ConnectionString))
            {
                throw new ConfigurationErrorsException("Web.config 缺少数据库连接字符串 \"" + ServerConnectionName + "\"");
            }
            return server.ConnectionString;
        }
    }
}
