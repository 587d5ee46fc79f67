using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Galbenia.Web.Script;
using D9.Common;

namespace D9.BLL
{
    /// <summary>
    /// BLL 基类
    /// </summary>
    public abstract class BaseBLLParent
    {
        /// <summary>
        /// 获取Global的D9Master数据库连接实例
        /// </summary>
        public virtual IDbConnection CreateDB()
        {
            string connString = LoadDataAccess.D9MasterConnectionString;
            return CreateDB(connString);
        }

        /// <summary>
        /// 获取主库的ConnectionString
        /// </summary>
        protected IDbConnection CreateD9MasterDB()
        {
            string connString = LoadDataAccess.D9MasterConnectionString;
            return CreateDB(connString);
        }
        /// <summary>
        /// 获取数据库连接实例
        /// </summary>
        /// <param name="connString">连接字串符</param>
        public virtual IDbConnection CreateDB(string connString)
        {
            if (string.IsNullOrWhiteSpace(connString))
            {
                throw new CustomAbortException("连接字串符不能为空,[CreateDB]");
            }
            // SQL Server's provider (or the one its connection string is configured with), as DbHelper opens it.
            DbConnection conn = DbHelper.GetProviderFactory(connString).CreateConnection();
            conn.ConnectionString = connString;
            return conn;
        }

        /// <summary>
        /// 获取Global的D9本地数据库连接实例（供给D9主动执行）
        /// </summary>
        public virtual IDbConnection CreateLocalDB()
        {
            string connString = LoadDataAccess.GetConnection(string.Empty);
            return CreateDB(connString);
        }
    }
}
