/*
 * Builds helpers for an account-set database from the one master connection string entry. The
 * provider factory comes from that entry's providerName, and dbName replaces the catalog in its
 * connection string. Each call reads the configuration again and creates a new factory lookup and
 * helper, so nothing is cached.
 */
using System;
using System.Configuration;
using System.Data.Common;
using D9Phone.DBManager.Helper;

namespace SoltaVel.DBManager
{
    /// <summary>
    /// 数据库连接管理：按账套数据库名取得 Dapper 帮助类和分页查询帮助类
    /// </summary>
    public class SQLDBManger
    {
        /// <summary>
        /// SQL Server 的提供程序名称（DbProviderFactories 中的不变名称），连接字符串未指明 providerName 时使用
        /// </summary>
        public const string SqlServerProviderName = "System.Data.SqlClient";

        /// <summary>
        /// Web.config 中主库连接字符串的名称，账套库在此基础上换库名
        /// </summary>
        public const string MasterConnectionName = "D9Master";

        /// <summary>
        /// Dapper 帮助类
        /// </summary>
        /// <param name="dbName">账套数据库名，为空时连接主库</param>
        public static DapperHelper getDbDapperHelper(string dbName)
        {
            return new DapperHelper(Factory, GetConnectionString(dbName));
        }

        /// <summary>
        /// 分页查询帮助类
        /// </summary>
        /// <param name="dbName">账套数据库名，为空时连接主库</param>
        public static DbHelper getDbHelper(string dbName)
        {
            return new DbHelper(Factory, GetConnectionString(dbName));
        }

        /// <summary>
        /// 按主库连接字符串的 providerName 取提供程序工厂
        /// </summary>
        public static DbProviderFactory Factory
        {
            get
            {
                string providerName = MasterSetting.ProviderName;
                // GetFactory throws ArgumentException when the provider name is not registered.
                return DbProviderFactories.GetFactory(string.IsNullOrEmpty(providerName) ? SqlServerProviderName : providerName);
            }
        }

        /// <summary>
        /// 主库连接字符串，库名（Initial Catalog）换成 dbName
        /// </summary>
        public static string GetConnectionString(string dbName)
        {
            ConnectionStringSettings setting = MasterSetting;
            if (string.IsNullOrWhiteSpace(dbName))
            {
                // A null, empty or whitespace name returns the master string unchanged, so the
                // helper connects to the master database.
                return setting.ConnectionString;
            }
            // A generic builder is used so the swap does not depend on the provider. Database is
            // removed first because it is another name for Initial Catalog, and keeping it would
            // leave two catalog settings. Example: "Data Source=.;Database=D9Master" with dbName "
            // zt01 " ends with Initial Catalog zt01 and no Database key.
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = setting.ConnectionString;
            if (builder.ContainsKey("Database"))
            {
                builder.Remove("Database");
            }
            builder["Initial Catalog"] = dbName.Trim();
            return builder.ConnectionString;
        }

        private static ConnectionStringSettings MasterSetting
        {
            get
            {
                // The entry is checked on every access; a missing entry or an empty string throws
                // ConfigurationErrorsException.
                ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings[MasterConnectionName];
                if (setting == null || string.IsNullOrEmpty(setting.ConnectionString))
                {
                    throw new ConfigurationErrorsException("connectionStrings 中缺少 " + MasterConnectionName);
                }
                return setting;
            }
        }
    }
}
