/*
 * Holds two data-access helpers for the master database: one writes a row to SendMessageLog
 * through Dapper, the other lists the account sets a user may see, through the Task helper's
 * add-parameter-then-execute calls. Neither method lets a database error escape; the log insert
 * reports it in its result and the account query returns an empty table. SignModel only carries
 * five string values.
 */
using System;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;
using StructureMap;
using Dapper;
using D9.Model.D9Master;
using D9.Common;
using FX.Encrypt;
using D9.Cache;
using Galbenia.Task;

namespace D9.DAL.Master
{
    public class SignModel
    {
        public string ETime { get; set; }

        public string UNumber { get; set; }

        public string RTime { get; set; }

        public string ZTSecret { get; set; }

        public string SignData { get; set; }
    }


    public class SendMessageDAL : D9.Interface.Base.BaseDAL
    {
        /// <summary>
        /// 短信发送记录表,下版本站点数据新增表,用于短信账户跨主站之间迁移
        /// </summary>
        /// <param name="db"></param>
        /// <param name="smodel"></param>
        /// <returns></returns>
        public static D9.Interface.Model.IResultData InsertSendMessageLog(IDbConnection db,SendMessageModel smodel)
        {
            D9.Interface.Model.IResultData rd = new D9.Interface.Model.ResultData();
            string sql = @"insert into SendMessageLog (SenderID,MessageInfo,ZTInfo,SendDate) values (@SenderID,@MessageInfo,@ZTInfo,@SendDate)";
            try
            {
                // The row count from Execute is not used; an exception sets ErrorCode to -1 and
                // copies its message into Msg.
                db.Execute(sql, new
                {
                   SenderID=smodel.SenderID,
                   MessageInfo=smodel.MessageInfo,
                   ZTInfo=smodel.ZTInfo,
                   SendDate=smodel.SendDate
                });
                rd.ErrorCode = rd.ErrorCode >= 0 ? 0 : -1;
            }
            catch (Exception ex)
            {
                rd.ErrorCode = -1;
                rd.Msg = ex.Message;
            }
            return rd;
        }

        /// <summary>
        /// 返回账套信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="UserID"></param>
        /// <param name="MasterName"></param>
        /// <returns></returns>
        public static DataTable GetZTInfoByUserID(Task db, int UserID, string MasterName)
        {
            // The comparison ignores case, so "Master" or "MASTER" also select UserID -1; a null
            // MasterName throws here, outside the try block.
            if (MasterName.ToLower() == "master")
            {
                UserID = -1;
            }
            DataTable dt = new DataTable();
            D9.Interface.Model.IResultData rd = new D9.Interface.Model.ResultData();

            try
            {
                // When no MasterUser row has this ID, @UserPath becomes '' and the pattern '%'
                // matches every user with a non-null path; otherwise a path such as '001' matches
                // '001' and '001002', so the result covers the whole subtree under the user.
                string sql = @"DECLARE @UserPath VARCHAR(100)
SELECT @UserPath=UserPath FROM dbo.MasterUser WHERE ID=@UserID
if(@UserPath is null)
  set @UserPath=''
SELECT a.UserCode,a.FullName FROM dbo.D9AccountList a 
INNER JOIN 
(SELECT id FROM dbo.MasterUser WHERE UserPath LIKE @UserPath+'%')m ON a.SaleManID=m.ID  
WHERE  VersionNo=@D9Version ";
                // Both parameters must be added to db before ExecuteSQL, which runs the batch with
                // them.
                db.AddParameter("@UserID", UserID);
                db.AddParameter("@D9Version", D9Version.InternalVersion);//卡片制作内部版本只能查询内部版本账套
                dt = db.ExecuteSQL(sql);
            }
            catch (Exception ex)
            {
                // The exception is swallowed and the empty table created above is returned, so
                // callers cannot tell an error from a user with no matching accounts.
                rd.ErrorCode = -1;
                rd.Msg = ex.Message;
            }
            return dt;
        }
    }
}
