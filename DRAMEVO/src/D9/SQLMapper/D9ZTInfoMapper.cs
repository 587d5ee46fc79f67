/*
 * Reads account and ledger rows through the connection set by the base class, using Dapper queries
 * that map columns onto model properties. The login lookup fills in blank phone codes before it
 * reads, and it expects at most one match.
 */
using D9.ApiUtils.Utils;
using Dapper;
using D9.Model;
using D9.Model.CustomException;
using System;
using System.Data;
using System.Linq;

namespace D9.SQLMapper
{
    /// <summary>
    /// 数据库转移信息表操作映射处理
    /// </summary>
    public class D9ZTInfoMapper : BaseMapper
    {
        public D9ZTInfoMapper(IDbConnection dbConn) : base(dbConn)
        {

        }

        public D9AccountModel GetAccountInfo(LoginUser loginUser, int softType)
        {
            // The batch writes before it reads. Every account-list row whose d9phonecode is null
            // or empty gets a new GUID with its dashes removed. The SELECT has no database prefix,
            // so it runs against the connection's current database.
            string sql = @" if exists(select top 1 1 from d9master.dbo.d9accountlist where isnull(d9phonecode,'')='')
                                    begin
                                        update d9master.dbo.d9accountlist set d9phonecode=REPLACE(NEWID(),'-','') where isnull(d9phonecode,'')=''
                                    end;
                                SELECT * FROM D9AccountList where";
            DynamicParameters param = new DynamicParameters();
            // With softType 0, both FullName and UserCode must match. Any other value matches
            // either column against ZTName alone, and ZTCode is not used.
            if (softType == 0)
            {
                sql += @"  FullName=@FullName and UserCode=@UserCode ";
                param.Add("FullName", loginUser.ZTName);
                param.Add("UserCode", loginUser.ZTCode);
            }
            else
            {
                sql += @"  FullName=@ztname or UserCode=@ztname ";
                
                param.Add("ztname", loginUser.ZTName);
            }
			try
			{
                var infoList = DBHelper.Query<D9AccountModel>(sql, param);
				// Two or more matching rows throw. No match returns null.
				if (infoList.Count() > 1)
				{
					throw new TipInfoException("账套信息重复，请联系【系统管理员】处理！");
				}
				return infoList.FirstOrDefault();
			}
			catch (Exception e)
			{
				ApiLogs.Debug(e.Message);
				// Only the message is logged. The bare throw keeps the original stack.
				throw;
			}         
        }




        public D9ZTInfoModel GetAccountInfo()
        {
            // Only the first row is read; an empty table gives null. VersionCategory is read
            // as well: the frame and the report pages parse it as a number.
            string sql = "SELECT TOP 1 ztcode,ztname,frozen,[version],versioncategory,isopen,readonly,ztnumber,ztsecret,authorkey,exprtime,usercount,createtime,istryout,isstop,exprtime FROM D9ZTInfo";
            return DBHelper.Query<D9ZTInfoModel>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Only showVerificationCode is selected, so the other model properties keep their
        /// defaults. The method returns null when nothing matches.
        /// </summary>
        public D9AccountModel showVerificationCode(string ztname)
        {
            string sql = "select showVerificationCode from [D9Master].[DBO].D9AccountList where fullname=@ztname or usercode=@ztname";
            var param = new DynamicParameters();
            param.Add("ztname", ztname);
            return DBHelper.Query<D9AccountModel>(sql, param).FirstOrDefault();
        }



    }
}
