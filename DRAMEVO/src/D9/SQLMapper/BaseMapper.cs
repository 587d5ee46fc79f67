using System.Data;

namespace D9.SQLMapper
{
    /// <summary>
    /// 基础映射
    /// </summary>
    public abstract class BaseMapper
    {
        /// <summary>
        /// 初始化数据库连接帮助 Provider
        /// </summary>
        /// <param name="dbConn">数据库连接帮助分类</param>
        public BaseMapper(IDbConnection dbConn)
        {
            // The connection is kept as given; this class never opens or disposes it, so
            // subclasses share one connection.
            DBHelper = dbConn;
        }
        /// <summary>
        /// 数据库助手
        /// </summary>
        public IDbConnection DBHelper { get; protected set; }




    }
}
