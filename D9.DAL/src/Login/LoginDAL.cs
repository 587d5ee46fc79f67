/*
 * Serves the login layer's database reads and writes: the account-set lookups, operator lookups
 * and counts, the server row of an account set, and the WeChat bindings. Methods backed by a
 * mapper build a new D9ZTInfoMapper or LoginMapper on each call over Db.Connection, so they run on
 * the connection of the task given to the constructor. Methods that query through Db add their
 * parameters just before the Select or procedure call that runs them. Apart from that task, the
 * class keeps no state between calls.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Model;
using D9.Model.D9Master;
using D9.SQLMapper;

namespace D9.DAL.Login
{
    /// <summary>
    /// 登录数据访问：账套、服务器、操作员的登录查询。
    /// Runs on the task the BLL opened: the account database for the operator and account-set
    /// queries, D9Master for the account list, the servers and the WeChat bindings. The operator
    /// limits of the logged-in user are in LoginDAL.Limit.cs.
    /// </summary>
    public partial class LoginDAL : DALParent
    {
        /// <summary>
        /// The task goes to DALParent, and every method reaches the database through it as Db.
        /// </summary>
        public LoginDAL(Task db)
            : base(db)
        {
        }

        #region 账套
        /// <summary>
        /// 账户列表（D9AccountList）中登录账套的记录；null 时账套不存在
        /// </summary>
        /// <param name="user">登录用户（ZTName、ZTCode）</param>
        /// <param name="softType">0 单机版：按名称和代码；1 云版：按名称或代码</param>
        public D9AccountModel GetAccountInfo(LoginUser user, int softType)
        {
            // A new mapper is built on each call over the connection of Db; softType is passed
            // through unchanged.
            return new D9ZTInfoMapper(Db.Connection).GetAccountInfo(user, softType);
        }

        /// <summary>
        /// 当前账套库的账套信息（D9ZTInfo）；null 时没有记录
        /// </summary>
        public D9ZTInfoModel GetD9ZtInfo()
        {
            // This overload takes no arguments and returns a D9ZTInfoModel read from the database
            // the connection points to, not a D9AccountModel from the account list.
            return new D9ZTInfoMapper(Db.Connection).GetAccountInfo();
        }

        /// <summary>
        /// 账套是否显示验证码（D9AccountList.showVerificationCode）；null 时账套不存在
        /// </summary>
        public D9AccountModel GetVerificationCode(string ztName)
        {
            return new D9ZTInfoMapper(Db.Connection).showVerificationCode(ztName);
        }

        /// <summary>
        /// 账套名称和代码写入登录用户；没有记录时保持原值
        /// </summary>
        public void GetZtInfo(string dbName, ref LoginUser user)
        {
            // The connection is given both to the mapper and to the call; the result comes back by
            // changing user through ref, not as a return value.
            new LoginMapper(Db.Connection).GetZtInfo(Db.Connection, dbName, ref user);
        }

        /// <summary>
        /// 账套的授权用户数；账套不存在时为 0
        /// </summary>
        public int GetDogUserNumber(string dbName)
        {
            // The count comes from the mapper as an int, so a caller cannot tell a missing account
            // set from one with no users.
            return new LoginMapper(Db.Connection).GetDogUserNumber(Db.Connection, dbName);
        }
        #endregion

        #region 操作员
        /// <summary>
        /// 按用户代码取启用的操作员；不存在时 UserId 为 0
        /// </summary>
        public LoginUser GetLoginUser(LoginUser user)
        {
            // The same LoginUser is handed in with its user code, and the looked-up operator comes
            // back as a LoginUser.
            return new LoginMapper(Db.Connection).GetUserLogin(user);
        }

        /// <summary>
        /// 操作员数（不含超级管理员）
        /// </summary>
        public int GetOperatorCount()
        {
            return new LoginMapper(Db.Connection).GetOperatorCount(Db.Connection);
        }

        /// <summary>
        /// 登录次数+1
        /// </summary>
        public void UpdateLoginCount(int userId, string dbName)
        {
            // Nothing is returned, so a caller cannot tell whether a row was updated.
            new LoginMapper(Db.Connection).UpdateLoginCount(Db.Connection, userId, dbName);
        }
        #endregion

        #region 服务器
        /// <summary>
        /// 账套关联的服务器（ServerInfo）；null 时服务器不存在
        /// </summary>
        public ServerInfoModel GetServerInfo(int serverId)
        {
            // TOP 1 with a match on ID yields at most one row; the row carries the database login
            // and the cloud access columns, which the model passes on to the caller.
            string sql = @"SELECT TOP 1 ID,ServerName,ServerPath,SqlServerName,SqlUserName,SqlPassword,ServerD9Path,Remark,IsMasterServer,UUID,SoftwareVersion,DatabaseType,ProjectID,InstanceID,AccessKeyId,SecretAccessKey,RDSAreaID FROM dbo.ServerInfo WHERE ID=@ID";
            Db.AddParameter("@ID", serverId);
            IHashObject row = Db.SelectFirstRow(sql);
            // A null row and a row with no columns both count as a missing server, so callers only
            // need to check for null.
            if (row == null || row.Count == 0)
            {
                return null;
            }
            // Each GetValue call is given a default: "" for text columns and 0 for number columns.
            return new ServerInfoModel
            {
                ID = row.GetValue<int>("ID", 0),
                ServerName = row.GetValue<string>("ServerName", ""),
                ServerPath = row.GetValue<string>("ServerPath", ""),
                SqlServerName = row.GetValue<string>("SqlServerName", ""),
                SqlUserName = row.GetValue<string>("SqlUserName", ""),
                SqlPassword = row.GetValue<string>("SqlPassword", ""),
                ServerD9Path = row.GetValue<string>("ServerD9Path", ""),
                Remark = row.GetValue<string>("Remark", ""),
                IsMasterServer = row.GetValue<int>("IsMasterServer", 0),
                UUID = row.GetValue<string>("UUID", ""),
                SoftwareVersion = row.GetValue<string>("SoftwareVersion", ""),
                DatabaseType = row.GetValue<int>("DatabaseType", 0),
                ProjectID = row.GetValue<string>("ProjectID", ""),
                InstanceID = row.GetValue<string>("InstanceID", ""),
                AccessKeyId = row.GetValue<string>("AccessKeyId", ""),
                SecretAccessKey = row.GetValue<string>("SecretAccessKey", ""),
                RDSAreaID = row.GetValue<int>("RDSAreaID", 0)
            };
        }
        #endregion

        #region 微信登录
        /// <summary>
        /// 微信号绑定的操作员（ErpUserID、ErpUserCode、ErpZTName、ErpZTCode、DbName）；null 时未绑定
        /// </summary>
        public IHashObject GetWeChatUser(string openid)
        {
            Db.AddParameter("@openid", openid);
            IHashObjectList rows = Db.ProcedureSelect("UP_SS_QueryWeChatUser");
            // Only the first row is returned, and any further rows are ignored.
            return rows == null || rows.Count == 0 ? null : rows[0];
        }

        /// <summary>
        /// 绑定微信号和已登录的操作员
        /// </summary>
        public void BindWeChatUser(WXBindUser user)
        {
            // Each procedure parameter takes one field of the bind model; ErpUserID comes from
            // UserId and DbName from DBName.
            Db.AddParameter("@openid", user.openid);
            Db.AddParameter("@nickname", user.nickname);
            Db.AddParameter("@ErpUserID", user.UserId);
            Db.AddParameter("@ErpUserCode", user.UserCode);
            Db.AddParameter("@ErpZTName", user.ZTName);
            Db.AddParameter("@ErpZTCode", user.ZTCode);
            Db.AddParameter("@DbName", user.DBName);
            // No row count or result is read back.
            Db.ExecuteNonQueryProcedure("UP_SS_SaveWeChatUser");
        }
        #endregion
    }
}
