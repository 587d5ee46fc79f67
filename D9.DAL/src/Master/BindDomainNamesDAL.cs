/*
 * Stores up to four extra addresses per server in AccessAddress and reads them back into a
 * DomainNameModel. Binding rejects any non-empty address already held by another server, then
 * replaces the server's whole set with four new rows written in slot order. Reading takes those
 * rows by ascending ID, and the main domain from ServersRegist. ErrorCode 0 means success, -2 a
 * taken address and -1 that no row was inserted.
 */
using D9.Common;
using D9.Interface.Model;
using D9.Model.D9Master;
using Dapper;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace D9.DAL.Master
{
    public class BindDomainNamesDAL : BaseDAL
    {
        public BindDomainNamesDAL()
        { }
        public IResultData DoBind(IDbConnection db, DomainNameModel dnmodel) 
        {
            IResultData resultData = new ResultData();
            // Counts rows for the address under other server keys only, so a server rebinding its
            // own addresses is not blocked.
            string sql1 = "select count(*) from AccessAddress where LinkPath=@LinkPath and serverkey<>@serverkey";
            // Returns at the first taken address, naming it in the message; an empty slot is still
            // queried but never counts as taken.
            if (db.ExecuteScalar<int>(sql1, new { LinkPath = dnmodel.domainname1, serverkey = dnmodel.serverkey }) > 0&&!string.IsNullOrEmpty(dnmodel.domainname1))
            {
                resultData.ErrorCode = -2;
                resultData.Msg = "多域名绑定失败！域名" + dnmodel.domainname1 + "已存在.";
                return resultData;
            }
            if (db.ExecuteScalar<int>(sql1, new { LinkPath = dnmodel.domainname2, serverkey = dnmodel.serverkey }) > 0 && !string.IsNullOrEmpty(dnmodel.domainname2))
            {
                resultData.ErrorCode = -2;
                resultData.Msg = "多域名绑定失败！域名" + dnmodel.domainname2 + "已存在.";
                return resultData;
            }
            if (db.ExecuteScalar<int>(sql1, new { LinkPath = dnmodel.domainname3, serverkey = dnmodel.serverkey }) > 0 && !string.IsNullOrEmpty(dnmodel.domainname3))
            {
                resultData.ErrorCode = -2;
                resultData.Msg = "多域名绑定失败！域名" + dnmodel.domainname3 + "已存在.";
                return resultData;
            }
            if (db.ExecuteScalar<int>(sql1, new { LinkPath = dnmodel.domainname4, serverkey = dnmodel.serverkey }) > 0 && !string.IsNullOrEmpty(dnmodel.domainname4))
            {
                resultData.ErrorCode = -2;
                resultData.Msg = "多域名绑定失败！域名" + dnmodel.domainname4 + "已存在.";
                return resultData;
            }

            string sql = "select count(*) from AccessAddress where serverkey=@serverkey";
            // The server's current addresses are deleted only after the checks pass; the checks
            // above do not count the server's own earlier bindings as taken.
            if (db.ExecuteScalar<int>(sql, new { serverkey = dnmodel.serverkey })>0)
            {
                string sqldelete = "delete from AccessAddress where serverkey=@serverkey";
                db.Execute(sqldelete, new { serverkey = dnmodel.serverkey });

            }

            // All four slots are inserted even when empty, so each bind writes four rows for the
            // server.
            string sql2 = @"insert into AccessAddress (LinkPath,ServerKey) values(@domainname1,@serverkey);
                                 insert into AccessAddress (LinkPath,ServerKey) values(@domainname2,@serverkey);
                                 insert into AccessAddress (LinkPath,ServerKey) values(@domainname3,@serverkey);
                                 insert into AccessAddress (LinkPath,ServerKey) values(@domainname4,@serverkey);";
            // Execute sums the rows affected by the four inserts, so any inserted row counts as
            // success.
            if (db.Execute(sql2, new { domainname1 = dnmodel.domainname1, domainname2 = dnmodel.domainname2, domainname3 = dnmodel.domainname3, domainname4 = dnmodel.domainname4, serverkey = dnmodel.serverkey }) > 0)
            {
                resultData.ErrorCode = 0;
                resultData.Msg = "多域名绑定成功！";
            }
            else
            {
                resultData.ErrorCode = -1;
                resultData.Msg = "多域名绑定失败！";
            }
            return resultData;
        }

        public DomainNameModel GetDomainNames(IDbConnection db, string serverkey) 
        {
            DomainNameModel model = new DomainNameModel();
            // Ascending ID puts the rows into domainname1 to domainname4 in the order they were
            // inserted.
            string sql = $"select top 4  LinkPath,id  from AccessAddress where ServerKey=@skey ORDER BY ID";
            string sql1 = $"select top 1 DoMainName from ServersRegist where ServerKey=@skey";
            var linkPaths = db.Query<string>(sql, new { skey = serverkey });
            List<string> linkList = new List<string>();
            linkList = linkPaths.ToList();
            // The main domain is null when the server key has no ServersRegist row.
            string domainname = db.Query<string>(sql1, new { skey = serverkey }).SingleOrDefault();
            model.domainname = domainname;
            // A server with no bound addresses gets four empty strings rather than nulls.
            if (linkList.Count == 0) 
            {
                model.domainname1 = "";
                model.domainname2 = "";
                model.domainname3 = "";
                model.domainname4 = "";
                return model;
            }
            model.domainname1 = linkList[0];
            model.domainname2 = linkList[1];
            model.domainname3 = linkList[2];
            model.domainname4 = linkList[3];
            return model;
        }

    }
}
