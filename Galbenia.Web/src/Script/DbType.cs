namespace Galbenia.Web.Script
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DbType
    {
        /// <summary>SQL Server 2005 及以上</summary>
        SqlServer,
        /// <summary>SQL Server 2000（服务器版本 8.x）</summary>
        Sql2000,
        /// <summary>同 Sql2000（日志模块使用的名称）</summary>
        SqlServer2000 = Sql2000,
        /// <summary>MySql</summary>
        MySql
    }

    /// <summary>
    /// 当前执行的命令种类
    /// </summary>
    public enum DbHelperCommandKind
    {
        None,
        Sql,
        StoredProcedure
    }
}
