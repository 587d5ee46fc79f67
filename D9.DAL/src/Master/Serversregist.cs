/*
 * Looks up one site registration by URL, matching either an access address linked to the site or
 * the site's domain name, and returns a fresh empty ServersRegist when the match is not unique.
 */
using Dapper;
using D9.Common;
using D9.Interface.Base;
using D9.Interface.Model;
using D9.Model.D9Master;
using System;
using System.Linq;

namespace D9.DAL.Master
{
    /// <summary>
    /// 用于访问站点注册信息
    /// </summary>
    public class Serversregist
    {
        public ServersRegist GetServersRegist(System.Data.IDbConnection conn, string url)
        {
            ServersRegist model = new ServersRegist();
            const string sql = @" 
                            SELECT AppID,ServerKey,Lasttime,Token,[Version],domainName FROM serversregist  s 
                             where s.ServerKey IN(
                            SELECT ServerKey 
                            FROM accessaddress 
                            where linkPath=@url) OR DomainName=@url  ";
            var results = conn.Query<ServersRegist>(sql, new { url = url });
            // Zero matches and several matches are treated alike: the caller gets the empty model
            // rather than one of the rows.
            if (results.Count() != 1)
            {
                return model;
            }
            else
            {
                return results.FirstOrDefault();
            }
        }
    }




}
