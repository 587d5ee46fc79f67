/*
 * Runs SQL text through a provider factory, opening a new connection per call and filling a
 * DataSet with a data adapter. QueryTable reads its paging settings from a dictionary and returns
 * one table. Query returns every result set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace D9Phone.DBManager.Helper
{
    /// <summary>
    /// 查询帮助类：参数以 DbParameter（SqlParameter）数组传入，可按行分页
    /// </summary>
    public class DbHelper
    {
        private readonly DbProviderFactory factory;
        private readonly string connectionString;

        public DbHelper(DbProviderFactory factory, string connectionString)
        {
            this.factory = factory;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// 查询一张表。paging 中 isNeedPaging 为 true 时，只取从 startIndex（从 0 起）开始的 pageLength 行；
        /// 否则取全部行。
        /// </summary>
        public DataTable QueryTable(string sql, IDictionary<string, object> paging, params DbParameter[] parameters)
        {
            // Example: startIndex 40 with pageLength 20 gives rows 41 to 60. A missing startIndex
            // or pageLength key throws KeyNotFoundException once paging is on.
            DataSet ds = IsNeedPaging(paging)
                ? Fill(sql, parameters, true, Convert.ToInt32(paging["startIndex"]), Convert.ToInt32(paging["pageLength"]))
                : Fill(sql, parameters, false, 0, 0);
            // A batch with no result set, such as a lone UPDATE, yields an empty table named Table
            // instead of null.
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable("Table");
        }

        /// <summary>
        /// 查询，每个结果集一张表
        /// </summary>
        public DataSet Query(string sql)
        {
            return Fill(sql, null, false, 0, 0);
        }

        // 不分页时取全部结果集；分页时只取第一个结果集中从 startRecord 起的 maxRecords 行
        private DataSet Fill(string sql, DbParameter[] parameters, bool paged, int startRecord, int maxRecords)
        {
            using (DbConnection conn = factory.CreateConnection())
            using (DbCommand cmd = conn.CreateCommand())
            {
                conn.ConnectionString = connectionString;
                cmd.CommandText = sql;
                cmd.CommandType = CommandType.Text;
                if (parameters != null)
                {
                    foreach (DbParameter source in parameters)
                    {
                        // 调用方的参数属于另一提供程序，按名称和值复制到本连接的命令上
                        DbParameter p = cmd.CreateParameter();
                        p.ParameterName = source.ParameterName;
                        // A null value becomes DBNull, so it is sent as SQL NULL. Only name, value
                        // and direction are copied, so type and size are left to the provider.
                        p.Value = source.Value ?? DBNull.Value;
                        p.Direction = source.Direction;
                        cmd.Parameters.Add(p);
                    }
                }
                DbDataAdapter adapter = factory.CreateDataAdapter();
                adapter.SelectCommand = cmd;
                DataSet ds = new DataSet();
                conn.Open();
                if (paged)
                {
                    // The adapter still reads and discards the skipped rows on the client, so
                    // later pages cost more, and only the first result set is filled.
                    adapter.Fill(ds, startRecord, maxRecords, "Table");
                }
                else
                {
                    adapter.Fill(ds);
                }
                return ds;
            }
        }

        private static bool IsNeedPaging(IDictionary<string, object> paging)
        {
            object value;
            // True, "True" or 1 turn paging on, and a missing key or null turns it off. A string
            // such as "yes" makes Convert.ToBoolean throw FormatException.
            return paging != null && paging.TryGetValue("isNeedPaging", out value) && value != null && Convert.ToBoolean(value);
        }
    }
}
