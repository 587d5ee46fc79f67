/*
 * Reads and registers server records. GetServersRegist finds servers by URL through the
 * access-address table, by domain name or by server key, outside any transaction.
 * InsertServersRegist adds a server only when its domain name is new, inside the caller's
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dapper;
using D9.Model.D9Master;
using D9.Model;

namespace D9.SQLMapper
{
    public class ServersRegistMapper:BaseMapper
    {
        public ServersRegistMapper(IDbConnection conn) : base(conn) { }
        public IEnumerable<ServersRegist> GetServersRegist(string url,string skey)
        {
            // A row matches if any one of the three conditions holds, so one call can return
            // several servers, e.g. one found by link path and another by key.
            var sql = @" 
                            SELECT AppID,ServerKey,Lasttime,Token,[Version],domainName FROM  serversregist  s 
                             WHERE s.ServerKey IN(
                            SELECT ServerKey 
                            FROM  accessaddress 
                            where linkPath=@url) OR DomainName=@url or ServerKey=@serverKey  ";
            return DBHelper.Query<ServersRegist>(sql, new { url = url ,serverKey=skey},null, true);
        }
        public int InsertServersRegist(ServersRegist serverData, IDbTransaction tran)
        {
            // Domain name decides uniqueness: a duplicate leaves the table unchanged and returns
            // -2 instead of 1.
            var sql = @"
            IF NOT EXISTS(SELECT 1 FROM serversRegist where domainname=@domainname)
            BEGIN
                INSERT INTO serversRegist(serverid,domainname,Appid,ServerKey,Lasttime,[version],Token )
                VALUES(@serverid,@domainname,@Appid,@ServerKey,@Lasttime,@ver,@Token);
                SELECT 1 as execResult
            END
            ELSE 
                SELECT -2 as execResult
";
            return DBHelper.ExecuteScalar<int>(sql,
                new
                {
                    serverid = serverData.ServerID,
                    domainname = serverData.DoMainName,
                    appid = serverData.AppID,
                    ServerKey = serverData.ServerKey,
                    Lasttime = DateTime.Now,
                    ver = D9Version.InternalVersion,
                    Token=string.Empty
                },
            tran);
        }
    }
}
