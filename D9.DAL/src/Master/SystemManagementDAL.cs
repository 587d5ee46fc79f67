/*
 * SQL Server data access for a tree of salesman users in MasterUser and the customer accounts in
 * D9AccountList that they own. The tree is encoded in UserPath: each user's path is its parent's
 * path plus a six-digit sibling number, so "everything under user X" is a LIKE prefix match on X's
 * path. The count and statistics queries scope their results by that prefix, and the save method
 * assigns paths and rewrites them when a user moves. Every method binds its parameters on the
 * passed Task before running its statement, and reports the outcome through ErrorCode/Msg or a
 * return value.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Galbenia.Web.Script;
using Galbenia.Task;
using D9.Model;
using D9.Common;
using D9.Interface.Model;
using Dapper;
namespace D9.DAL.Master
{
    [Serializable]
    public class SystemManagementDAL : DALParent
    {

        /// <summary>
        /// 按当前管理员权限获取公司数量
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="mastername"></param>
        /// <returns></returns>
        public DataTable getUserCount(Task db, int UserID, string mastername)
        {

            // The "master" login, in any letter case, is widened to the whole tree. Unless a
            // MasterUser row has ID -1, the path lookup finds nothing, @UserPath becomes empty,
            // and LIKE '%' then matches every salesman.
            if (mastername.ToLower() == "master")
            {
                UserID = -1;
            }
            // Returns seven rows of (usercount, countname), each limited to accounts of the
            // current internal version whose salesman lies in the caller's subtree. formal and try
            // split accounts on whether DogNumber is filled. The expire counts take accounts whose
            // ExpiringDate is today or up to 7 (or 15) days past: a date 3 days ago gives DATEDIFF
            // 3 and is counted in both, while a future date gives a negative value and is
            // excluded. notlogin counts accounts idle at least 7 days or never logged in, and stop
            // counts Deleted=1.
            string strSql = @"
DECLARE @UserPath VARCHAR(100)
SELECT @UserPath=UserPath FROM dbo.MasterUser WHERE ID=@UserID
if(@UserPath is null)
  set @UserPath=''
SELECT COUNT(1) usercount,'formalusercount' countname FROM dbo.D9AccountList a INNER JOIN (SELECT id FROM dbo.MasterUser WHERE UserPath LIKE @UserPath+'%')m ON a.SaleManID=m.ID  WHERE  VersionNo=@D9Version and ISNULL(DogNumber,'') <>'' 
UNION ALL
SELECT COUNT(1) usercount,'currentusercount' countname FROM dbo.D9AccountList a INNER JOIN (SELECT id FROM dbo.MasterUser WHERE UserPath LIKE @UserPath+'%')m ON a.SaleManID=m.ID  WHERE  VersionNo=@D9Version
UNION ALL
SELECT COUNT(1) usercount,'tryusercount' countname FROM dbo.D9AccountList a INNER JOIN (SELECT id FROM dbo.MasterUser WHERE UserPath LIKE @UserPath+'%')m ON a.SaleManID=m.ID  WHERE (DogNumber IS NULL or DogNumber='')  AND VersionNo=@D9Version 
UNION ALL
SELECT COUNT(1) usercount,'expireusercount7' countname FROM dbo.D9AccountList a INNER JOIN (SELECT id FROM dbo.MasterUser WHERE UserPath LIKE @UserPath+'%')m ON a.SaleManID=m.ID  WHERE DATEDIFF(DAY,ExpiringDate,GETDATE())<=7 AND DATEDIFF(DAY,ExpiringDate,GETDATE())>=0 AND   VersionNo=@D9Version 
UNION ALL
SELECT COUNT(1) usercount,'expireusercount15' countname FROM dbo.D9AccountList a INNER JOIN (SELECT id FROM dbo.MasterUser WHERE UserPath LIKE @UserPath+'%')m ON a.SaleManID=m.ID  WHERE DATEDIFF(DAY,ExpiringDate,GETDATE())<=15 AND DATEDIFF(DAY,ExpiringDate,GETDATE())>=0 AND   VersionNo=@D9Version 
UNION ALL
SELECT COUNT(1) usercount,'notloginusercount7' countname FROM dbo.D9AccountList a INNER JOIN (SELECT id FROM dbo.MasterUser WHERE UserPath LIKE @UserPath+'%')m ON a.SaleManID=m.ID  WHERE (DATEDIFF(DAY,lastLoginTime,GETDATE())>=7 OR lastLoginTime IS NULL) AND VersionNo=@D9Version 
UNION ALL
SELECT COUNT(1) usercount,'stopusercount' countname FROM dbo.D9AccountList a INNER JOIN (SELECT id FROM dbo.MasterUser WHERE UserPath LIKE @UserPath+'%')m ON a.SaleManID=m.ID  WHERE Deleted=1  AND VersionNo=@D9Version ";

            db.AddParameter("@UserID", UserID);
            db.AddParameter("@D9Version", D9Version.InternalVersion);
            return db.ExecuteSQL(strSql);
        }
        /// <summary>
        /// 公司资料统计
        /// </summary>
        /// <param name="begindate"></param>
        /// <param name="enddate"></param>
        /// <param name="UserID"></param>
        /// <param name="mastername"></param>
        /// <param name="isquerybyusers">0：按日期统计；1：按人员统计</param>
        /// <returns></returns>
        public IHashObject getDataAnalysisInfo(Task db, string begindate, string enddate, int UserID, string mastername, int isquerybyusers)
        {
            string isQueryUsers = "  ";
            // Same whole-tree widening for the master login as in getUserCount.
            if (mastername.ToLower() == "master")
            {
                UserID = -1;
            }
            IHashObject retObj = new HashObject();
            // The chosen expression is both the label column and the GROUP BY key. Style 120 cut
            // to 10 characters keeps the yyyy-mm-dd part of CreateDate, so counts are per creation
            // day; with isquerybyusers 1 they are per salesman name.
            string xdata = isquerybyusers == 1 ? " m.UserName " : " convert(varchar(10),a.CreateDate,120)";
            // BETWEEN includes both bounds, and the bounds arrive as strings that SQL Server
            // converts when comparing with CreateDate.
            string strSql = @"
DECLARE @UserPath VARCHAR(100)
SELECT @UserPath=UserPath FROM dbo.MasterUser WHERE ID=@UserID
if(@UserPath is null)
  set @UserPath=''
SELECT COUNT(1) AS usercount, " + xdata + @"  as Data FROM dbo.D9AccountList a  
INNER JOIN (SELECT id,UserName FROM dbo.MasterUser WHERE UserPath LIKE @UserPath+'%')m ON a.SaleManID=m.ID 
WHERE a.CreateDate BETWEEN @begindate AND @enddate AND VersionNo=@D9Version " + (isQueryUsers ?? "") + @" group by 
" + xdata ?? "";
            db.AddParameter("@begindate", begindate);
            db.AddParameter("@enddate", enddate);
            db.AddParameter("@UserID", UserID);
            db.AddParameter("@D9Version", D9Version.InternalVersion);
            DataTable dt = new DataTable();
            string usercount = "";
            string xdate = "";
            dt = db.ExecuteSQL(strSql);
            // The rows become two parallel comma lists matched by position. For example, rows (3,
            // A) and (5, B) give usercount "3,5" and xdata "A,B". The query has no ORDER BY, so
            // list order follows whatever order the rows come back in.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                usercount += row["usercount"] + ",";
                xdate += row["Data"] + ",";
            }
            // The trailing comma is dropped; with no rows both values are empty strings.
            retObj["usercount"] = usercount.Length > 0 ? usercount.Remove(usercount.Length - 1, 1) : "";
            retObj["xdata"] = xdate.Length > 0 ? xdate.Remove(xdate.Length - 1, 1) : "";
            return retObj;
        }

        /// <summary>
        /// 保存业务员信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public IResultData doSaveSalesman(Task db, IHashObject data)
        {
            IResultData resulData = new ResultData();
            try
            {
                // A new user gets the next path under ParID. With parent path 000001 and highest
                // sibling path 000001000003, the last six digits 000003 become 3+1, re-padded to
                // 000004, giving 000001000004. The first child of a parent gets the parent path
                // plus 000001. ServerKey is stored empty.
                string strSql = @"
                            DECLARE @userpath varchar(100)
                            SELECT @userpath = MAX(userpath) FROM MasterUser where parid=@parid 
                            if(@userpath IS NULL)
                            SELECT @userpath = userpath+'000001'  FROM MasterUser where id=@parid
                            ELSE 
                            SELECT @userpath=userpath+RIGHT('000000'+CONVERT(VARCHAR(10),CONVERT(INT,RIGHT(@userpath,6))+1),6)  FROM MasterUser where id=@parid
                            INSERT INTO dbo.MasterUser
                          ( UserName ,
                            PASSWORD , 
                            CompanyName , 
                            UserCode ,
                            Position ,
                            Email ,
                            Tel ,
                            ParID ,
                            DealerID,
                            ServerKey,UserPath,Remark
                          )
                          VALUES (@UserName,@PASSWORD,@CompanyName,@UserCode,@Position,@Email,@Tel,@ParID,@DealerID,'',@userpath,@Remark)";
                // An ID of 0 or more means an edit; a missing ID defaults to -1 and keeps the
                // insert statement. As an example of the descendant rewrite, moving a user from
                // 000001000002 to 000003000001 turns a descendant 000001000002000001 into
                // 000003000001000001, because everything after the old prefix is kept.
                if (data.GetValue<int>("ID", -1) >= 0)
                {
                    // The path is kept when the parent is unchanged; moving to a new parent
                    // assigns the next sibling path under it. Descendants' paths are rewritten to
                    // the new prefix so subtree counts that rely on the path prefix follow the move.
                    strSql = @"
                           
                            DECLARE @userpath varchar(100)
                            DECLARE @oldpath varchar(100)
                            SELECT @oldpath = UserPath FROM dbo.MasterUser WHERE ID=@ID
                            IF(SELECT ParID FROM dbo.MasterUser WHERE ID=@ID)=@ParID
                                SELECT @userpath = UserPath FROM dbo.MasterUser WHERE ID=@ID
                            else
                            begin
                            SELECT @userpath = MAX(userpath) FROM MasterUser where parid=@ParID 
                            if(@userpath IS NULL)
                            SELECT @userpath = userpath+'000001'  FROM MasterUser where id=@parid
                            ELSE 
                            SELECT @userpath=userpath+RIGHT('000000'+CONVERT(VARCHAR(10),CONVERT(INT,RIGHT(@userpath,6))+1),6)  FROM MasterUser where id=@parid
                            end
                            UPDATE dbo.MasterUser SET 
                            UserName=@UserName,
                            UserCode=@UserCode,
                            Position=@Position,
                            Email=@Email,
                            Tel=@Tel,
                            ParID=@ParID,
                            UserPath=@UserPath,
                            Remark=@Remark
                            WHERE ID=@ID
                            IF(@oldpath IS NOT NULL AND @oldpath<>'' AND @userpath<>@oldpath)
                            UPDATE dbo.MasterUser SET 
                            UserPath=@userpath+SUBSTRING(UserPath,LEN(@oldpath)+1,100)
                            WHERE UserPath LIKE @oldpath+'%' AND ID<>@ID";
                    // @ID is bound only here because only the UPDATE batch refers to it.
                    db.AddParameter("@ID", data["ID"]);
                }
                // These parameters are bound for both statements. Password defaults to empty and
                // DealerID to 0 when absent. The UPDATE does not reference @PASSWORD, @CompanyName
                // or @DealerID, so an edit leaves those columns as they were.
                db.AddParameter("@UserName", data["UserName"]);
                db.AddParameter("@PASSWORD", data.GetValue<string>("Password", ""));
                db.AddParameter("@CompanyName", data["CompanyName"]);

                db.AddParameter("@UserCode", data["UserCode"]);
                db.AddParameter("@Position", data["Position"]);
                db.AddParameter("@Email", data["EMail"]);
                db.AddParameter("@Tel", data["Tel"]);
                db.AddParameter("@ParID", data["ParID"]);
                db.AddParameter("@DealerID", data.GetValue<int>("DealerID", 0));
                db.AddParameter("@Remark", data["Remark"]);


                // Success means the batch reported at least one affected row. -1 means nothing was
                // written, for example an edit whose ID matches no row.
                if (db.ExecuteNonQuerySQL(strSql) > 0)
                {
                    resulData.ErrorCode = 0;
                    resulData.Msg = "成功";
                }
                else
                {
                    resulData.ErrorCode = -1;
                    resulData.Msg = "失败！";
                }
            }
            catch (Exception ex)
            {
                // The result is filled in, but the exception is rethrown, so callers receive the
                // exception rather than this result.
                resulData.ErrorCode = -1;
                resulData.Msg = "失败！（" + ex.Message + ")";
                throw;
            }
            return resulData;
        }

        /// <summary>
        /// 删除业务员信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IResultData doDeleteSaleman(Task db, int id)
        {
            IResultData resulData = new ResultData();

            // A row whose UserName is exactly 'master' is refused with -3 before any delete runs.
            string strSql = "SELECT COUNT(1) FROM dbo.MasterUser WHERE id=@ID AND UserName='master'";
            db.AddParameter("@ID", id);
            if (db.ExecuteIntSQL(strSql) > 0)
            {
                resulData.ErrorCode = -3;
                resulData.Msg = "超级管理员不允许删除！";
                return resulData;
            }
            // Only this one row is removed; users below it keep their ParID and their paths, which
            // still start with the deleted user's prefix.
            strSql = " DELETE FROM dbo.MasterUser WHERE id =@ID";
            db.AddParameter("@ID", id);
            if (db.ExecuteNonQuerySQL(strSql) > 0)
            {
                resulData.ErrorCode = 0;
                resulData.Msg = "业务员信息删除成功！";
            }
            else
            {
                resulData.ErrorCode = -1;
                resulData.Msg = "业务员信息删除失败！";
            }
            return resulData;
        }
        /// <summary>
        /// 停用业务员
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public IResultData doStopSaleman(Task db, int id)
        {
            IResultData resulData = new ResultData();

            // UserState 0 disables the salesman; -1 is returned when no row has this ID.
            string strSql = "UPDATE dbo.MasterUser SET UserState=0 WHERE ID=@ID";
            db.AddParameter("@ID", id);
            if (db.ExecuteNonQuerySQL(strSql) > 0)
            {
                resulData.ErrorCode = 0;
                resulData.Msg = "成功";
            }
            else
            {
                resulData.ErrorCode = -1;
                resulData.Msg = "失败！";
            }
            return resulData;
        }
        /// <summary>
        /// 启用业务员
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public IResultData doStartSaleman(Task db, int id)
        {
            IResultData resulData = new ResultData();

            // UserState 1 re-enables the salesman; -1 is returned when no row has this ID.
            string strSql = "UPDATE dbo.MasterUser SET UserState=1 WHERE ID=@ID";
            db.AddParameter("@ID", id);
            if (db.ExecuteNonQuerySQL(strSql) > 0)
            {
                resulData.ErrorCode = 0;
                resulData.Msg = "成功";
            }
            else
            {
                resulData.ErrorCode = -1;
                resulData.Msg = "失败！";
            }
            return resulData;
        }

        /// <summary>
        /// 判断业务员是否重复
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public Boolean doCheckUserIsExist(Task db, IHashObject data)
        {
            // Returns true when some user already has the same UserCode or the same UserName; a
            // match on either one alone is enough.
            string strSql = "SELECT COUNT (1) FROM dbo.MasterUser WHERE (UserCode=@UserCode OR UserName=@UserName)";
            db.AddParameter("@UserName", data["UserName"]);
            db.AddParameter("@UserCode", data["UserCode"]);
            // When editing, the user's own row is excluded, so saving an unchanged name and code
            // does not count as a duplicate.
            if (data.GetValue<int>("ID", -1) >= 0)
            {
                strSql += " and id<> @id";
                db.AddParameter("@id", data["ID"]);
            }
            return db.ExecuteIntSQL(strSql) > 0;
        }
    }
}
