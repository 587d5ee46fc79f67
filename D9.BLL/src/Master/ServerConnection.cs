/*
 * Builds a SQL Server connection string for one database on one of the servers that hold account
 * databases. When the server id is 0 or below, or the setup is single-server, it returns the local
 * connection instead. Otherwise it loads the server's ServerInfo row over the master connection,
 * decrypts the server name, login and password with LoginKey, and writes them onto a copy of the
 * master connection string.
 */
using System.Data.SqlClient;
using Galbenia.Task;
using D9.Common;
using D9.DAL.Login;
using D9.Model.D9Master;

namespace D9.BLL.Master
{
    /// <summary>
    /// 多服务器时账套库所在服务器（ServerInfo）的数据库连接
    /// </summary>
    internal static class ServerConnection
    {
        /// <summary>
        /// ServerInfo 中数据库登录的密钥，与服务器列表（Master/ServerList）解密时所用的相同
        /// </summary>
        const string LoginKey = "YOUR_KEY";

        /// <summary>
        /// 服务器上一个数据库的连接字符串：serverId 为0（本服务器）或不是多服务器时为本服务器的连接
        /// （dbName 为空时为主库）；否则为 ServerInfo 登记的数据库服务器和登录（dbName 为空时为 master 库）
        /// </summary>
        /// <param name="serverId">服务器ID（ServerInfo.ID）</param>
        /// <param name="isMultiServer">配置 IsMultiServer，0为单服务器</param>
        /// <param name="dbName">数据库名</param>
        internal static string Get(int serverId, int isMultiServer, string dbName)
        {
            if (serverId <= 0 || isMultiServer == 0)
            {
                return string.IsNullOrEmpty(dbName) ? LoadDataAccess.D9MasterConnectionString : LoadDataAccess.GetConnection(dbName);
            }
            ServerInfoModel server;
            // The ServerInfo lookup always goes through the master connection, and the task is
            // disposed before the new string is built.
            using (Task task = new Task(LoadDataAccess.D9MasterConnectionString))
            {
                server = new LoginDAL(task).GetServerInfo(serverId);
            }
            if (server == null)
            {
                throw new CustomAbortException("服务器" + serverId + "不存在");
            }
            // Starting from the master string keeps its other settings; only the server, login,
            // security mode and catalog are replaced below.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(LoadDataAccess.D9MasterConnectionString);
            builder.DataSource = StringSecurity.DecryptDES(server.SqlServerName, LoginKey);
            builder.UserID = StringSecurity.DecryptDES(server.SqlUserName, LoginKey);
            builder.Password = StringSecurity.DecryptDES(server.SqlPassword, LoginKey);
            // Integrated security is switched off so that the decrypted SQL login and password are
            // the credentials used.
            builder.IntegratedSecurity = false;
            // An empty dbName gives the "master" system database here, while the local branch
            // above gives the main database instead.
            builder.InitialCatalog = string.IsNullOrEmpty(dbName) ? "master" : dbName;
            return builder.ConnectionString;
        }
    }
}
