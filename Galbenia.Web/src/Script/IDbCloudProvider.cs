/*
 * Internal contract that opens a connection from a DbHelperState and reports success as a bool.
 */
namespace Galbenia.Web.Script {
    /// <summary>
    /// 数据库云服务提供者
    /// </summary>
    internal interface IDbCloudProvider {
        bool OpenConnection(DbHelperState state);
    }
}
