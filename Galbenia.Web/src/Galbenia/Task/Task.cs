/*
 * A DbHelper bound to one connection string, either passed in or taken from the global TaskConfig.
 * It adds two thin calls over DbHelper's first-row and procedure methods.
 */
using System;
using System.Data;
using Galbenia.Web.Script;

namespace Galbenia.Task
{
    /// <summary>
    /// 一次数据库操作单元：在 <see cref="DbHelper"/> 之上，加上按默认连接创建以及业务层常用的几种执行方式。
    /// 用完后 Dispose 关闭连接。
    /// </summary>
    public class Task : DbHelper
    {
        /// <summary>
        /// 使用 <see cref="TaskConfig.ConnectString"/> 的连接；它没有设置时抛出异常。
        /// </summary>
        public Task()
            : this(DefaultConnectString())
        {
        }

        public Task(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// This runs as the argument to the chained constructor, before DbHelper's constructor. An
        /// unset or empty global string therefore fails here, before any connection is created.
        /// </summary>
        private static string DefaultConnectString()
        {
            string connectString = TaskConfig.ConnectString;
            if (string.IsNullOrEmpty(connectString))
                throw new InvalidOperationException("TaskConfig.ConnectString 没有设置，不能创建默认连接的 Task");
            return connectString;
        }

        /// <summary>
        /// 执行 SQL，返回第一行各列的值；没有行时返回 null。
        /// </summary>
        public object[] ExecuteSingleRowSQL(string sql)
        {
            DataRow row = ExecuteFirstRowSQL(sql);
            // ItemArray returns the values in column order, with database nulls kept as DBNull. A
            // null array means there was no row at all.
            return row == null ? null : row.ItemArray;
        }

        /// <summary>
        /// 执行存储过程，不要它返回的结果集。
        /// </summary>
        public void ExecuteNonQueryProcedure(string procedureName)
        {
            ExecuteProcedureEx(procedureName);
        }
    }
}
