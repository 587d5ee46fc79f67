/*
 * Runs SQL text against one SQL Server database with a SQL Server login. Each call opens the
 * shared connection, runs the statement and closes the connection in finally, so calls must not
 * overlap on one instance.
 */
using System.Data.SqlClient;
using System.Data;

namespace ElreRia.UpgradePackage {
    /// <summary>
    /// SqlHelper
    /// </summary>
    public class SQLHelper {
        private SqlConnection conn;
        private SqlCommand cmd;
        private SqlDataAdapter adp;
        private DataSet ds;
        public SQLHelper(string DataSource, string User, string PassWord, string DBName) {
            string connstr = string.Format("Data Source={0};User ID={1};Password={2};Initial Catalog={3};Persist Security Info=True", DataSource, User, PassWord, DBName);
            conn = new SqlConnection(connstr);

        }
        /// <summary>
        /// 执行SQL...
        /// </summary>
        /// <param name="sql"></param>
        public void ExcuteNonSql(string sql) {
            conn.Open();
            try {
                cmd = new SqlCommand(sql, conn);
                cmd.ExecuteNonQuery();
            } finally {
                conn.Close();
            }
        }
        /// <summary>
        /// Fills a new DataSet with every result set the SQL returns; adp and ds are kept in fields
        /// and overwritten on each call.
        /// </summary>
        public DataSet ExcuteDSSql(string sql) {
            conn.Open();
            try {
                adp = new SqlDataAdapter(sql, conn);
                ds = new DataSet();
                adp.Fill(ds);
            } finally {
                conn.Close();
            }
            return ds;
        }


    }
}
