/*
 * Reads login and account-set data with Dapper queries. It looks up an active operator by employee
 * code, counts operators, reads a licensed user number and an account-set name and code from
 * D9Master's account list, and runs a stored procedure to update a login count. Each method works
 * on its own, and none needs another to run first.
 */
using D9.Model;
using Dapper;
using System;
using System.Data;
using System.Linq;

namespace D9.SQLMapper
{
    public class LoginMapper:BaseMapper
    {
        /// <summary>
        /// Only operators with Stt=1 match. TOP 1 has no ORDER BY, so if an employee code is
        /// duplicated, which row comes back is not fixed.
        /// </summary>
        private string loginsql = @"SELECT TOP 1 e.ElyName,e.ElyID,o.Password,e.ElyCode,o.LoginCount,o.SysRow
                                    FROM SS_Operator o 
                                    INNER JOIN BD_Employee e ON o.ElyID=e.ElyID  
                                    WHERE e.ElyCode=@UserCode AND o.Stt=1  ";

        public LoginMapper(IDbConnection dbhelper)
            : base(dbhelper)
        { }

        public LoginUser GetUserLogin(LoginUser user)
        {
            // This object is returned even when no row matches, so callers get a LoginUser that
            // has not been filled in rather than null.
            LoginUser userlogin = new LoginUser() { };
            var rows = DBHelper.Query(loginsql, new { @UserCode = user.UserCode }).FirstOrDefault();
            if (rows != null)
            {
                userlogin.UserId = Convert.ToInt32(rows.ElyID);
                userlogin.UserName = Convert.ToString(rows.ElyName);
                userlogin.UserCode = Convert.ToString(rows.ElyCode);
                userlogin.Password = Convert.ToString(rows.Password);
                userlogin.LoginCount = Convert.ToInt32(rows.LoginCount);
                // This value is copied from the input object and is not read from the database.
                userlogin.ModifyFirstPwd = user.ModifyFirstPwd;
                userlogin.SysRow = Convert.ToBoolean(rows.SysRow);
            }
            return userlogin;
        }

        /// <summary>
        /// 用户登录次数+1
        /// </summary>
        /// <param name="userID"></param>
        public void UpdateLoginCount(IDbConnection db, int userID, string dbName)
        {
            // The procedure gets the user ID and database name as named parameters.
            string sql = @" exec UP_BD_LoginUpdate @UserID,@dbName";
            db.Execute(sql, new { @UserID = userID, @dbName = dbName });
        }

        /// <summary>
        /// 获得操作员单位数
        /// </summary>
        /// <returns></returns>
        public int GetOperatorCount(IDbConnection db)
        {
            // Operators whose ElyId is '1' are left out. The column alias lets the dynamic row be
            // read as data.count.
            var data = DBHelper.Query("select count(*) count from SS_Operator where ElyId <> '1'").FirstOrDefault();
            if (data == null)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(data.count);
            }
        }

        /// <summary>
        /// 获取狗许可的帐套数
        /// </summary>
        /// <returns></returns>
        public int GetDogUserNumber(IDbConnection db,string ztname)
        {
            // isnull turns a NULL usernumber into 1. An unknown dbname returns no row, so the
            // method gives 0.
            var sql = " select  top 1 isnull(usernumber,1) usernumber from D9Master.dbo.D9AccountList where dbname=@dbname";
            var data = DBHelper.Query(sql, new { @dbname = ztname }).FirstOrDefault();
            if (data==null)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(data.usernumber);
            }
        }

        /// <summary>
        /// 获取账套信息
        /// </summary>
        /// <param name="userdata"></param>
        public void GetZtInfo(IDbConnection db,string dbname, ref LoginUser userdata)
        {
            var sql = " select top 1 UserCode,FullName from  D9Master.dbo.D9AccountList where DbName=@DbName";
            var data = DBHelper.Query(sql, new { @DbName = dbname }).FirstOrDefault();
            // If no account-set row matches, userdata keeps its current ZTName and ZTCode.
            if (data!=null)
            {
                userdata.ZTName = Convert.ToString(data.FullName);
                userdata.ZTCode = Convert.ToString(data.UserCode);
            }
        }
    }
}
