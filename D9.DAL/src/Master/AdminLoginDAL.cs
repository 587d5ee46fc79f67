/*
 * Reads and updates administrator accounts in MasterUser and looks up registered servers, each
 * method running its SQL through Dapper on the connection the caller passes in. Credentials and
 * account state are checked by separate calls, and the password and login-count updates report
 * success only when exactly one row changed.
 */
using D9.Common;
using D9.Interface.Model;
using D9.Model.D9Master;
using System;
using System.Data;
using System.Linq;
using Dapper;
namespace D9.DAL.Master
{
    public class AdminLoginDAL : BaseDAL
    {
        public AdminLoginDAL()
        {
        }

        /// <summary>
        /// 后台管理员登录
        /// </summary>
        public AdminLoginModel AdminLogin(IDbConnection db, string username, string pwd)
        {
            // Each login call first fills every blank d9phonecode in the d9master account list
            // with a new GUID stripped of hyphens. It then finds the user by name or code with the
            // given password. A DealerID of 0 yields DealerID 0 and 'master' as dealer code and
            // name; other users take the joined dealer's values.
            string sql = @" if exists(select top 1 1 from d9master.dbo.d9accountlist where isnull(d9phonecode,'')='')
                                    begin
                                        update d9master.dbo.d9accountlist set d9phonecode=REPLACE(NEWID(),'-','') where isnull(d9phonecode,'')=''
                                    end;
                         SELECT TOP 1 ID, UserName,loginCount,companyname,CASE WHEN m.DealerID=0 THEN 0 ELSE d.DealerID END DealerID,CASE WHEN m.DealerID=0 THEN 'master' ELSE DealerCode END AS DealerCode ,CASE WHEN m.DealerID=0 THEN 'master' ELSE DealerName END DealerName,UserCode FROM dbo.MasterUser m
                         LEFT JOIN dbo.DealerInfo d ON m.DealerID=d.DealerID  where (username=@uname or usercode=@uname) AND [password]=@password";
            // TOP 1 limits the result to one row, so SingleOrDefault gives null when nothing
            // matches.
            return db.Query<AdminLoginModel>(sql, new { uname =username, password=pwd}).SingleOrDefault();
        }

        /// <summary>
        /// 修改密码成功，更新密码
        /// </summary>
        public bool UpdateMasterUser(IDbConnection db, string username, string pwd, string serverKey)
        {
            string sql = "Update masteruser SET  [password]=@password WHERE  username=@uname";
            // True only when exactly one row changes; no match, or several users sharing the name,
            // gives false.
            return db.Execute(sql, new { uname=username,password=pwd ,serverKey=serverKey}) == 1;
        }

        /// <summary>
        /// 登录成功，更新登录次数
        /// </summary>
        public bool UpdateMasterLoginCount(IDbConnection db, string username, string serverKey)
        {
            string sql = "Update masteruser SET  loginCount=loginCount+1 WHERE  username=@uname";
            return db.Execute(sql, new { uname = username, serverKey = serverKey }) == 1;
        }

        public ServersRegist GetServerInfoByURL(IDbConnection db, string url) {
            ServersRegist model = new ServersRegist();
            string sql = @"SELECT s.DoMainName,s.AppID,s.ServerKey,s.Lasttime,s.EncryKey,s.linsencekey,s.[Version] ,s.Token
                            FROM serversregist s WHERE s.ServerKey IN(SELECT a.ServerKey FROM dbo.AccessAddress a WHERE a.linkpath=@url)  OR s.domainName=@url ";
            var servers = db.Query<ServersRegist>(sql, new { url = url });
            // Zero or several matches return an empty ServersRegist instead of null, e.g. a URL
            // bound to one server that is also another server's domain name gives two rows.
            if (servers.Count() != 1)
            {
                return model;
            }
            return servers.SingleOrDefault();
        }

        public AdminLoginModel GetAdmin(IDbConnection db) {
            // Returns the fixed 'master' account with its password only if that password is
            // non-blank, else null.
            string sql = "SELECT TOP 1 ID, UserName,loginCount,[password] FROM masteruser where username='master' and isnull([password],'')<>'' ";
            return db.Query<AdminLoginModel>(sql,null).SingleOrDefault();
        }

        /// <summary>
        /// 检查账户是否可以
        /// </summary>
        public bool CheckUserState(IDbConnection db,string username) {
            string sql = "SELECT COUNT(1) count FROM dbo.MasterUser WHERE (UserName=@uname OR UserCode=@uname) AND UserState=0 ";
            // A name equal to another user's code can match two rows, giving a count of 2 and
            // false.
            return (int)(db.QueryFirst(sql, new { uname=username})).count == 1;
        }

    }
}
