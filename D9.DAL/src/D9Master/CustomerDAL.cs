/*
 * Looks up one customer row through Dapper by app id, server key and a name that may match either
 * the ZTName or the CompanyName column, and returns it as a CustomerModel only when that match is
 * unique.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using D9.Model.D9Master;
using D9.ApiUtils.Utils;
using D9.Model.CustomException;

namespace D9.DAL.D9Master
{
    public class CustomerDAL
    {

        public CustomerModel GetModel(IDbConnection db, String appid, String serverKey, String ztName)
        {
            String Sql = @"
                            SELECT  Appid
		                            ,Customerid 
		                            ,CompanyName
		                            ,ZTName
		                            ,UserNum
		                            ,ExpiringDate 
		                            ,CreatDate
		                            ,DbConStr
                                    ,DbName
                                    ,Customerkey
                                    ,ServerKey 
                            FROM   customer
                            WHERE (AppID=@Appid or appid=-1) AND ServerKey=@serverKey AND (ZTName=@ztName or CompanyName=@ztName)";
            IEnumerable<CustomerModel> n = db.Query<CustomerModel>(Sql, new { Appid = appid, serverKey = serverKey, ztName = ztName });

            // Zero matches and more than one match are both rejected. Rows stored with AppID -1
            // match any appid, so such a row plus a specific row for the same key and name count
            // as ambiguous and cause the exception.
            if (n.Count() != 1)
            {
                ApiLogs.Debug(appid + "_" + serverKey + "_" + ztName + "执行SQL：" + Sql + "公司信息不存在");
                throw new TipInfoException("公司信息不存在");
            }

            return n.FirstOrDefault();
        }
    }
}
