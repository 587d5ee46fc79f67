/*
 * Wraps Dapper calls so each one runs on the connection of a given transaction, or on a connection
 * opened for that call and disposed afterwards. Query results are copied into DataTable objects,
 * one per result set, so no reader outlives the connection.
 */
using System.Data;
using System.Data.Common;
using Dapper;

namespace SoltaVel.DBManager
{
    /// <summary>
    /// 基于 Dapper 的数据库帮助类，参数以匿名对象传入
    /// </summary>
    public class DapperHelper
    {
        private readonly DbProviderFactory factory;
        private readonly string connectionString;

        public DapperHelper(DbProviderFactory factory, string connectionString)
        {
            this.factory = factory;
            this.connectionString = connectionString;
        }

        public string ConnectionString
        {
            get { return connectionString; }
        }

        /// <summary>
        /// 查询，返回第一个结果集
        /// </summary>
        public DataTable QueryToDataTable(string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
        {
            DataSet ds = QueryToDataSet(sql, param, transaction, commandTimeout, commandType);
            // An empty table is returned when the statement produced no result set. Any later
            // result sets are read and then dropped.
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }

        /// <summary>
        /// 查询，每个结果集一张表
        /// </summary>
        public DataSet QueryToDataSet(string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
        {
            return Run(transaction, conn =>
            {
                DataSet ds = new DataSet();
                using (IDataReader reader = conn.ExecuteReader(sql, param, transaction, commandTimeout, commandType))
                {
                    // DataTable.Load 读完一个结果集后移到下一个，读完最后一个时关闭读取器
                    while (!reader.IsClosed)
                    {
                        // Tables are named Table, Table1, Table2 and so on, the same names
                        // DataAdapter.Fill uses.
                        DataTable table = new DataTable("Table" + (ds.Tables.Count == 0 ? "" : ds.Tables.Count.ToString()));
                        table.Load(reader);
                        ds.Tables.Add(table);
                    }
                }
                return ds;
            });
        }

        /// <summary>
        /// 执行语句，返回受影响的行数
        /// </summary>
        public int ExecuteNonQuery(string sql, object param = null, IDbTransaction transaction = null, int? commandTimeout = null, CommandType? commandType = null)
        {
            // When param is a sequence of parameter objects, Dapper runs the statement once per
            // item and returns the summed count.
            return Run(transaction, conn => conn.Execute(sql, param, transaction, commandTimeout, commandType));
        }

        // 有事务时用事务的连接，否则新开一个连接，用完关闭
        private T Run<T>(IDbTransaction transaction, System.Func<IDbConnection, T> work)
        {
            if (transaction != null)
            {
                // The transaction's connection is used as is and is not disposed here, so the
                // transaction's owner keeps control of it.
                return work(transaction.Connection);
            }
            using (DbConnection conn = factory.CreateConnection())
            {
                conn.ConnectionString = connectionString;
                conn.Open();
                // The work finishes before the using block disposes the connection, which is why
                // queries load their readers into tables first.
                return work(conn);
            }
        }
    }
}
