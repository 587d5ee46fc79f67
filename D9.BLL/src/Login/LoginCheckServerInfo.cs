/*
 * Runs the server-side checks before login. It confirms that the request's domain is registered in
 * the master database, then finds the database name for the entered company code, then rejects the
 * login if that company's account set is stopped. A failing check returns error code -2 with a
 * message, and the first failure ends the checks. user.DBName is filled in along the way, and a
 * full pass returns error code 0 with IsSuccess set.
 */
using Galbenia.Logging;
using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.Model;
using D9.Model.Api;
using MyGJP.SDK;
using StructureMap;
using System;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;

using D9.Common;
using System.Web;

namespace D9.BLL.Login
{
    public class LoginCheckServerInfo
    {
        /// <summary>
        /// 请求服务器信息
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public IResultData CheckServerInfo(LoginUser user)
        {
            // The result starts as failed, so each early return reports failure without setting
            // IsSuccess again.
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            resultData.IsSuccess = false;
            string masterConnection = LoadDataAccess.D9MasterConnectionString;
            MyHttpUtils.GetComputerIdentity();

            // This domain of the current request is the parameter for both master-database
            // queries.
            string 用户URL = MyHttpUtils.GetDomonUrl(HttpContext.Current);
            CustomerRegisterModel customerRigster = new CustomerRegisterModel();
            try
            {
                using (DbHelper dbhelper = new DbHelper(masterConnection))
                {
                    // Counts the registrations whose access path or server domain equals the
                    // request domain. A count of zero or less means the software is not licensed
                    // for that domain.
                    string sql =
                        @" select count(1) as cnt from " +
                           @" ServersRegist s LEFT JOIN " +
                           @" AccessAddress a ON s.ServerKey=a.ServerKey where a.LinkPath=@domain or s.DoMainName=@domain";

                    dbhelper.AddParameter("@domain", 用户URL);
                    int result = dbhelper.ExecuteIntSQL(sql);
                    if (result <= 0)
                    {
                        resultData.ErrorCode = -2;
                        resultData.Msg = "当前软件未授权";
                        resultData.CustomData = resultData.Msg;
                        return resultData;
                    }

                    // Only a company whose server is reached through the request's domain, by
                    // access path or by the server's own domain name, returns a dbname.
                    sql =
                        @"select TOP 1 c.dbname from " +
                           @" Customer c LEFT join ServersRegist s on c.ServerKey=s.ServerKey LEFT join " +
                           @" AccessAddress a on c.ServerKey=a.ServerKey and a.LinkPath=@domain where c.ZTName=@ztname" +
                           @" and (a.LinkPath=@domain or s.DoMainName=@domain)";
                    dbhelper.AddParameter("@domain", 用户URL);
                    dbhelper.AddParameter("@ztname", user.ZTName);
                    DataRow row = dbhelper.ExecuteFirstRowSQL(sql);
                    if (row == null)
                    {
                        resultData.ErrorCode = -2;
                        resultData.Msg = "当前输入公司编号不存在";
                        resultData.CustomData = resultData.Msg;
                        return resultData;
                    }
                    // The database name is written onto the caller's user object and stays set
                    // even if the stopped check below fails.
                    user.DBName = row["dbname"].ToString();
                    // A matching row whose dbname is empty or whitespace is still a failure.
                    if (string.IsNullOrWhiteSpace(user.DBName))
                    {
                        resultData.ErrorCode = -2;
                        resultData.Msg = "当前客户对应的账套信息不存在";
                        resultData.CustomData = resultData.Msg;
                        return resultData;
                    }
                    //检查账套使用权限
                    sql = "select isstop from  D9ZTInfo where ZTName=@ZTName";

                    // This second connection uses the user's own connection string and is opened
                    // only after DBName has been filled in from the master database.
                    using (DbHelper session = new DbHelper(user.ConnectionString))
                    {
                        session.AddParameter("@ZTName", user.ZTName);
                        string isStop = session.ExecuteFirstRowSQL(sql)["isstop"].ToString();
                        // The isstop value's text is compared case-insensitively with "true", so a
                        // bit column read as True counts as stopped. Any other value lets the
                        // login proceed.
                        if (isStop.ToLower().Equals("true"))//当前账套已停用
                        {
                            resultData.ErrorCode = -2;
                            resultData.Msg = "当前账套已停用";
                            resultData.CustomData = resultData.Msg;
                            return resultData;
                        }
                    }
                }
               
            }
            catch (Exception ex)
            {
                // Any exception from the queries is logged and returned as error code -2 with its
                // message. Unlike the other failures, CustomData is left unset here.
                Log.Error(ex);
                resultData.ErrorCode = -2;
                resultData.Msg =ex.Message;
                return resultData;
            }
            resultData.ErrorCode = 0;
            resultData.IsSuccess = true;
            return resultData;
        }
    }
}
