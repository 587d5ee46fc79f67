/*
 * Records licensing data for a registered server. It writes a token, license key and app id onto
 * the serversregist row that matches a server key, using Dapper, and reports the outcome as a
 * result object holding an error code and a message.
 */
using System;
using Dapper;
using System.Data;
using D9.Model;
using D9.Interface.Model;
using D9.Model.D9Master;

namespace D9.DAL.Master
{
    public class AccountLicensingDAL : BaseDAL,ICloneable
    {
        public AccountLicensingDAL() { }

       
        public static IResultData AccountLic(IDbConnection db, ServersRegist smodel) {
            IResultData _nds = new ResultData();

            string updateSql = "update [D9Master].dbo.serversregist set Token=@Token, linsencekey=@lkey,appid=@appid where serverkey=@serverkey";

            var idsempp = db.Execute(updateSql,new {
                Token=smodel.Token,
                lkey=smodel.Linsencekey,
                serverkey=smodel.ServerKey,
                appid=smodel.AppID
            });
            // Execute returns the number of affected rows, so zero means no row has that server
            // key; that case gives error code -1 and a failure message.
            if (idsempp <= 0) {
                _nds.ErrorCode = -1;
                _nds.Msg = "软件授权失败！";
                return _nds;
            }
            _nds.ErrorCode =0;
            _nds.Msg = "软件授权成功";
            return _nds;
        }
        public object Clone()
        {
            throw new NotImplementedException();
        }
    }
}
