/*
 * Reads and changes account records. The live account list comes from a stored procedure, and the
 * archived list from SQL built out of the filters; both are copied into DataTables whose columns
 * are mostly text. The write methods change D9AccountList, its history table D9AccountList_His, or
 * tables inside an account's own database, which is named by the DbName bracketed into the SQL or
 * is the database of the connection passed in. DeleteAccount copies rows into D9AccountList_His
 * before removing them, and DeleteHistoryAccount removes them from there. Every write returns an
 * IResultData with ErrorCode 0 on success and -1 otherwise, and the later methods share this
 * through RunAccountUpdate.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Interface.Model;
using D9.Model;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;

namespace D9.DAL.Master
{
    /// <summary>
    /// The shown methods are static and keep no state between calls, so all data comes in through
    /// the connection, the Task or the model. The instance Clone is a shallow MemberwiseClone.
    /// </summary>
    public class AccountManageDAL : BaseDAL, ICloneable
    {
        public AccountManageDAL()
        { }

        /// <summary>
        /// Adds the filter values as parameters on db, runs OP_QueryAccountList and copies each
        /// returned row into a new table. The filtering, sorting and sales-user limits are left to
        /// the procedure; this method only cleans the expiry and date columns.
        /// </summary>
        public static DataTable GetAccountInfo(Task db, string serverKey, IHashObject Params, int userid)
        {
            List<D9AccountModel> list = new List<D9AccountModel>();
            // A null Params gives every filter empty text, and a missing key gives the same
            // default, so the procedure always receives every parameter.
            string FullName = Params == null ? "" : Params.GetValue<string>("FullName", "");
            string UserCode = Params == null ? "" : Params.GetValue<string>("UserCode", "");
            string RegisterName = Params == null ? "" : Params.GetValue<string>("RegisterName", "");
            string BExpiringDate = Params == null ? "" : Params.GetValue<string>("BExpiringDate", "");
            string EExpiringDate = Params == null ? "" : Params.GetValue<string>("EExpiringDate", "");
            string DogNumber = Params == null ? "" : Params.GetValue<string>("DogNumber", "");
            string Remark = Params == null ? "" : Params.GetValue<string>("Remark", "");
            string BCloudExpiringDate = Params == null ? "" : Params.GetValue<string>("BCloudExpiringDate", "");
            string ECloudExpiringDate = Params == null ? "" : Params.GetValue<string>("ECloudExpiringDate", "");
            string BCreateDate = Params == null ? "" : Params.GetValue<string>("BCreateDate", "");
            string ECreateDate = Params == null ? "" : Params.GetValue<string>("ECreateDate", "");
            string DealerPhoneNum = Params == null ? "" : Params.GetValue<string>("DealerPhoneNum", "");
            // With no sort field given, usercode ascending is sent.
            string sortfile = Params == null ? "usercode" : Params.GetValue<string>("sortfile", "usercode");
            string sortstyle = Params == null ? "asc" : Params.GetValue<string>("sortstyle", "asc");
            string SaleMan= Params == null ? "" : Params.GetValue<string>("SaleMan", "");

            string version = D9Version.InternalVersion;

            // The parameters pile up on db and are read by ExecuteProcedure below, so all of them
            // must be added before that call.
            db.AddParameter("@D9Version", D9Version.InternalVersion);
            db.AddParameter("@UserID", userid);
            db.AddParameter("@FullName", FullName);
            db.AddParameter("@UserCode", UserCode);
            db.AddParameter("@RegisterName", RegisterName);
            db.AddParameter("@BExpiringDate", BExpiringDate);
            db.AddParameter("@EExpiringDate", EExpiringDate);
            db.AddParameter("@DogNumber", DogNumber);
            db.AddParameter("@remark", Remark);
            db.AddParameter("@BCloudExpiringDate", BCloudExpiringDate);
            db.AddParameter("@ECloudExpiringDate", ECloudExpiringDate);
            // DateTime.Parse throws FormatException on text it cannot read, so a malformed
            // create-date bound stops the whole query before it runs. Readable text is sent back
            // out in the current culture's default format, not in the text the caller gave.
            db.AddParameter("@BCreateDate", string.IsNullOrEmpty(BCreateDate) ? "" : DateTime.Parse(BCreateDate).ToString());
            db.AddParameter("@ECreateDate", string.IsNullOrEmpty(ECreateDate) ? "" : DateTime.Parse(ECreateDate).ToString());
            db.AddParameter("@DealerPhoneNum", DealerPhoneNum);
            db.AddParameter("@sortfile", sortfile);
            db.AddParameter("@sortstyle", sortstyle);
            db.AddParameter("@saleman", SaleMan);

            // These 27 columns are all typed string, so any value copied into them, such as AId or
            // diffdate, is stored as text.
            List<string> cloumnlist = new List<string>() {                                 
                                  "AId",
                                  "UserCode",
                                  "FullName",  
                                  "DbName",
                                  "DogNumber",
                                  "RegistionCode",
                                  "ExpiringDate",
                                  "UserNumber",
                                  "State",
                                  "lastLoginTime",
                                  "lastLoginUser",
                                  "RegisterName", 
                                  "diffdate",    
                                  "DealerID",                                
                                  "DealerCode",
                                  "DealerName",
                                  "PhoneNum",
                                  "remark",
                                  "CloudExpiringDate",
                                  "CreateDate",
                                  "DealerQQ",
                                  "CounselorName",
                                  "DealerPhoneNum",
                                  "DealerServiceTime",
                                  "DealerWebsite",
                                  "SaleManName",
                                  "SaleManID"
                              };

            DataTable result_dt = new System.Data.DataTable();
            for (int i = 0; i < cloumnlist.Count; i++)
            { 
                DataColumn newcol = new DataColumn();
                newcol.ColumnName = cloumnlist[i];
                newcol.DataType = typeof(string);
                result_dt.Columns.Add(newcol); 
            }
            // showVerificationCode is the only typed column and is added after the string columns,
            // so it is the last column of the result.
            result_dt.Columns.Add(new DataColumn("showVerificationCode",typeof(int)));

            // The procedure's result must contain every column read below, EnFinDate included. A
            // missing name makes the DataRow indexer throw ArgumentException.
            DataTable dt = db.ExecuteProcedure("OP_QueryAccountList");

            for (int i = 0; i < dt.Rows.Count; i++)
            { 
                DataRow newrow = result_dt.NewRow();
                DataRow tempRow = dt.Rows[i];
                newrow["AId"] = tempRow["AId"];
                newrow["UserCode"] = tempRow["UserCode"];
                newrow["FullName"] = tempRow["FullName"];
                newrow["DbName"] = tempRow["DbName"];
                newrow["DogNumber"] = tempRow["DogNumber"];
                newrow["RegistionCode"] = tempRow["RegistionCode"];
                // ExpiringDate shows as empty text when any of these holds: the posOmDecrypt
                // result of EnFinDate with DogNumber equals the literal, DogNumber is empty, or
                // the raw ExpiringDate text equals either literal form. Otherwise the raw value is
                // copied. posOmDecrypt is called first, so it runs for every row, even one with an
                // empty DogNumber.
                newrow["ExpiringDate"] = GarveVio.AppUtils.posOmDecrypt(tempRow["EnFinDate"].ToString(), tempRow["DogNumber"].ToString()) == "2999-12-01" || string.IsNullOrEmpty(tempRow["DogNumber"].ToString())
                                         || (tempRow["ExpiringDate"].ToString() == "2999-12-01" || tempRow["ExpiringDate"].ToString() == "2999-12-01 00:00:00") ? "" : tempRow["ExpiringDate"];
                newrow["UserNumber"] = tempRow["UserNumber"];
                newrow["State"] = tempRow["State"];
                newrow["lastLoginTime"] = tempRow["lastLoginTime"];
                newrow["lastLoginUser"] = tempRow["lastLoginUser"];
                newrow["showVerificationCode"] = tempRow["showVerificationCode"];
                newrow["RegisterName"] = tempRow["RegisterName"];
                newrow["diffdate"] = tempRow["diffdate"];
                newrow["remark"] = tempRow["remark"];
                newrow["DealerCode"] = tempRow["DealerCode"];
                newrow["DealerName"] = tempRow["DealerName"];
                newrow["PhoneNum"] = tempRow["PhoneNum"];

                // The value is parsed and reformatted to year-month-day text, and the compared
                // base-date text becomes empty. A DBNull reads as empty text, and DateTime.Parse
                // throws on it, so a null from the procedure ends the method with an exception.
                // CreateDate below works the same way.
                newrow["CloudExpiringDate"] = DateTime.Parse(tempRow["CloudExpiringDate"].ToString()).ToString("yyyy-MM-dd") =="1900-01-01"?"": DateTime.Parse(tempRow["CloudExpiringDate"].ToString()).ToString("yyyy-MM-dd");
                newrow["CreateDate"] = DateTime.Parse(tempRow["CreateDate"].ToString()).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : DateTime.Parse(tempRow["CreateDate"].ToString()).ToString("yyyy-MM-dd");
                newrow["DealerQQ"] = tempRow["DealerQQ"];
                newrow["CounselorName"] = tempRow["CounselorName"];
                newrow["DealerPhoneNum"] = tempRow["DealerPhoneNum"];
                newrow["DealerServiceTime"] = tempRow["DealerServiceTime"];
                newrow["DealerWebsite"] = tempRow["DealerWebsite"];
                newrow["DealerID"] = tempRow["DealerID"];
                newrow["SaleManName"] = tempRow["SaleManName"];
                newrow["SaleManID"] = tempRow["SaleManID"];
                result_dt.Rows.Add(newrow);
            } 
            return result_dt;         
        }


        /// <summary>
        /// Queries the history table with SQL built here instead of a procedure. It applies only
        /// the filters that were given, and limits non-master users to their own rows.
        /// </summary>
        public static DataTable GetHisAccountInfo(Task db, IHashObject Params, string username, int userid)
        {
            List<D9AccountModel> list = new List<D9AccountModel>();
            string FullName = Params == null ? "" : Params.GetValue<string>("FullName", "");
            string UserCode = Params == null ? "" : Params.GetValue<string>("UserCode", "");
            string RegisterName = Params == null ? "" : Params.GetValue<string>("RegisterName", "");
            string BExpiringDate = Params == null ? "" : Params.GetValue<string>("BExpiringDate", "");
            string EExpiringDate = Params == null ? "" : Params.GetValue<string>("EExpiringDate", "");
            string DogNumber = Params == null ? "" : Params.GetValue<string>("DogNumber", "");
            string Remark = Params == null ? "" : Params.GetValue<string>("Remark", "");
            string BCloudExpiringDate = Params == null ? "" : Params.GetValue<string>("BCloudExpiringDate", "");
            string ECloudExpiringDate = Params == null ? "" : Params.GetValue<string>("ECloudExpiringDate", "");
            string BCreateDate = Params == null ? "" : Params.GetValue<string>("BCreateDate", "");
            string ECreateDate = Params == null ? "" : Params.GetValue<string>("ECreateDate", "");
            string DealerPhoneNum = Params == null ? "" : Params.GetValue<string>("DealerPhoneNum", "");
            string sortfile = Params == null ? "usercode" : Params.GetValue<string>("sortfile", "usercode");
            string sortstyle = Params == null ? "asc" : Params.GetValue<string>("sortstyle", "asc");
            // The table has 25 string columns. Unlike GetAccountInfo, it has no lastLoginUser,
            // SaleManID or showVerificationCode, so callers must not read those from this result.
            List<string> cloumnlist = new List<string>() {                                 
                                  "AId",
                                  "UserCode",
                                  "FullName",  
                                  "DbName",
                                  "DogNumber",
                                  "RegistionCode",
                                  "ExpiringDate",
                                  "UserNumber",
                                  "State",
                                  "lastLoginTime",
                                  "RegisterName", 
                                  "diffdate",    
                                  "DealerID",                                
                                  "DealerCode",
                                  "DealerName",
                                  "PhoneNum",
                                  "remark",
                                  "CloudExpiringDate",
                                  "CreateDate",
                                  "DealerQQ",
                                  "CounselorName",
                                  "DealerPhoneNum",
                                  "DealerServiceTime",
                                  "DealerWebsite",
                                  "SaleManName"
                              };
             
            DataTable newtable = new System.Data.DataTable();
            for (int i = 0; i < cloumnlist.Count; i++)
            {
                DataColumn newcol = new DataColumn();
                newcol.ColumnName = cloumnlist[i];
                newcol.DataType = typeof(string);
                newtable.Columns.Add(newcol); 
            }

            db.AddParameter("@D9Version", D9Version.InternalVersion);
            // The bound value is trimmed, but the emptiness checks below test the untrimmed text.
            // A FullName of only spaces still adds the LIKE clause and binds empty text, giving
            // '%'+''+'%', which matches any non-null FullName.
            db.AddParameter("@FullName", FullName.Trim());
            db.AddParameter("@UserCode", UserCode.Trim());
            db.AddParameter("@RegisterName", RegisterName.Trim());
            db.AddParameter("@BExpiringDate", BExpiringDate);
            db.AddParameter("@EExpiringDate", EExpiringDate);
            db.AddParameter("@DogNumber", DogNumber.Trim());
            db.AddParameter("@remark", Remark.Trim());
            db.AddParameter("@BCloudExpiringDate", BCloudExpiringDate);
            db.AddParameter("@ECloudExpiringDate", ECloudExpiringDate);
            db.AddParameter("@BCreateDate", string.IsNullOrEmpty(BCreateDate) ? "" : DateTime.Parse(BCreateDate).ToString());
            db.AddParameter("@ECreateDate", string.IsNullOrEmpty(ECreateDate) ? "" : DateTime.Parse(ECreateDate).ToString());
            db.AddParameter("@DealerPhoneNum", DealerPhoneNum.Trim());
            db.AddParameter("@sortfile", sortfile);
            db.AddParameter("@sortstyle", sortstyle);
            // @saleman carries userid here, and is used below only for the SaleManID limit.
            db.AddParameter("@saleman", userid);

            // DISTINCT drops duplicate joined rows. State turns Deleted 1 into the stopped label
            // and any other value into the normal label. diffdate counts the days from the last
            // login date to now. isnull turns a null DogNumber, CloudExpiringDate or CreateDate
            // into empty text before it reaches the parsing below.
            string sql = @"select DISTINCT AId, d9.UserCode,d9.FullName,d9.DbName,isnull(DogNumber,'') as DogNumber,RegistionCode, d9.DealerID,
                           convert(varchar(10),d9.ExpiringDate,120) ExpiringDate,UserNumber,
                           case Deleted when 1 then '停用' else '正常' end as State,convert(varchar(10),d9.lastLoginTime,120) lastLoginTime,
                           showVerificationCode,EnFinDate,RegisterName,datediff(d,convert(varchar(10),d9.lastLoginTime,120),getdate()) as diffdate,d9.remark ,
                           PhoneNum,D.DealerCode,D.DealerName, isnull(CloudExpiringDate,'') as CloudExpiringDate,DealerPhoneNum,isnull(d9.CreateDate,'') as CreateDate,
                           DealerQQ,d9.DealerName  as CounselorName,DealerServiceTime,DealerWebsite,M.USERNAME AS SaleManName
                           FROM D9Master.dbo.D9AccountList_His d9
                           LEFT JOIN DealerInfo D ON D.Dealerid=D9.DealerID
                           LEFT JOIN MASTERUSER M ON M.ID=D9.SALEMANID
                           WHERE d9.VersionNo = @D9Version";

            // username must not be null, because ToLower is called on it. The name master, in any
            // letter case, sees every row of the version, and any other user sees only rows with
            // SaleManID equal to userid.
            if (username.ToLower() != "master")
            {
                sql += " and d9.SaleManID=@saleman ";
            }

            // Each text filter is a contains match, built as '%'+parameter+'%'. The value stays a
            // bound parameter and is never pasted into the SQL text.
            if (FullName != "")
            {
                sql += " and d9.FullName like '%'+@FullName+'%'  ";
            }
            if (UserCode != "")
            {
                sql += " and d9.UserCode like  '%'+@UserCode+'%' ";
            }
            if (RegisterName != "")
            {
                sql += " and d9.RegisterName like  '%'+@RegisterName+'%' ";
            }
            if (DogNumber != "")
            {
                sql += " and d9.DogNumber like  '%'+@DogNumber+'%' ";
            }

            if (Remark != "")
            {
                sql += " and d9.remark like  '%'+@remark+'%' ";
            }

            if (DealerPhoneNum != "")
            {
                sql += " and d9.DealerPhoneNum like  '%'+@DealerPhoneNum+'%' ";
            }

            // A date range is applied only when both bounds are given, so a single bound is
            // ignored. BETWEEN includes both ends.
            if (BExpiringDate != "" && EExpiringDate != "")
            {
                sql += " and D9.ExpiringDate between @BExpiringDate and @EExpiringDate";
            }
            if (BCloudExpiringDate != "" && ECloudExpiringDate != "")
            {
                sql += " and D9.CloudExpiringDate between @BCloudExpiringDate and @ECloudExpiringDate";
            }
            if (BCreateDate != "" && ECreateDate != "")
            {
                sql += " and D9.CreateDate between @BCreateDate and @ECreateDate";
            }
            // ExecuteSQL uses the parameters added above, including any that the built text never
            // references.
            DataTable dt = db.ExecuteSQL(sql);
            for (int i = 0; i < dt.Rows.Count; i++)
            { 
                DataRow newrow = newtable.NewRow();
                DataRow temprow = dt.Rows[i];
                newrow["AId"] = temprow["AId"];
                newrow["UserCode"] = temprow["UserCode"];
                newrow["FullName"] = temprow["FullName"];
                newrow["DbName"] = temprow["DbName"];
                newrow["DogNumber"] = temprow["DogNumber"];
                newrow["RegistionCode"] = temprow["RegistionCode"];
                // Uses the same rule as the live list. Here ExpiringDate comes from SQL as
                // varchar(10), so only the shorter literal can match it.
                newrow["ExpiringDate"] = GarveVio.AppUtils.posOmDecrypt(temprow["EnFinDate"].ToString(), temprow["DogNumber"].ToString()) == "2999-12-01" || 
                                         string.IsNullOrEmpty(temprow["DogNumber"].ToString()) || 
                                         (temprow["ExpiringDate"].ToString() == "2999-12-01" || temprow["ExpiringDate"].ToString() == "2999-12-01 00:00:00") ? "" : temprow["ExpiringDate"];
                newrow["UserNumber"] = temprow["UserNumber"];
                newrow["State"] = temprow["State"];
                newrow["lastLoginTime"] = temprow["lastLoginTime"];
                newrow["RegisterName"] = temprow["RegisterName"];
                newrow["diffdate"] = temprow["diffdate"];
                newrow["remark"] = temprow["remark"];
                newrow["DealerCode"] = temprow["DealerCode"];
                newrow["DealerName"] = temprow["DealerName"];
                newrow["PhoneNum"] = temprow["PhoneNum"];

                // Parses and reformats CloudExpiringDate, and the compared base-date text shows as
                // empty. CreateDate below follows the same rule.
                newrow["CloudExpiringDate"] = DateTime.Parse(temprow["CloudExpiringDate"].ToString()).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : DateTime.Parse(temprow["CloudExpiringDate"].ToString()).ToString("yyyy-MM-dd");
                newrow["CreateDate"] = DateTime.Parse(temprow["CreateDate"].ToString()).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : DateTime.Parse(temprow["CreateDate"].ToString()).ToString("yyyy-MM-dd");
                newrow["DealerQQ"] = temprow["DealerQQ"];
                newrow["CounselorName"] = temprow["CounselorName"];
                newrow["DealerPhoneNum"] = temprow["DealerPhoneNum"];
                newrow["DealerServiceTime"] = temprow["DealerServiceTime"];
                newrow["DealerWebsite"] = temprow["DealerWebsite"];
                newrow["DealerID"] = temprow["DealerID"];
                newrow["SaleManName"] = temprow["SaleManName"]; 
                newtable.Rows.Add(newrow);
            } 
            return newtable;
        }

        /// <summary>
        /// Stops an account. One batch sets isStop on every row of D9ZTInfo in the account's
        /// database, then marks the matching D9AccountList rows Deleted=1. A row is matched by
        /// UserCode and FullName only.
        /// </summary>
        public static IResultData StopAccount(IDbConnection db, D9AccountModel model)
        {
            IResultData doresult = new ResultData();
            try
            {
                string sql = @" update [{0}].dbo.D9ZTInfo set isStop=1 update D9AccountList set Deleted=1 where usercode=@usercode and fullname=@fullname ";

                // The database name goes into the SQL inside brackets, with each ] doubled, so a
                // DbName of a]b becomes [a]]b]. A null DbName is treated as empty text.
                int result = db.Execute(string.Format(sql, (model.DbName ?? "").Replace("]", "]]")), new
                {
                    usercode = model.UserCode,
                    fullname = model.FullName
                });

                // result is the row count Dapper reports for the two-statement batch. Any count
                // above zero is reported as success.
                if (result > 0)
                {
                    doresult.ErrorCode = 0; doresult.Msg = "账套" + model.FullName + "停用成功";
                }
                else
                {
                    doresult.ErrorCode = -1; doresult.Msg = "账套" + model.FullName + "停用失败！";
                }
            }
            catch (Exception err)
            {
                // Any exception, including a missing database, becomes ErrorCode -1, with the
                // error text added to the message.
                doresult.ErrorCode = -1; doresult.Msg = "账套" + model.FullName + "停用失败！（" + err.Message + ")";
            }

            return doresult;
        }

        /// <summary>
        /// Mirrors StopAccount with the flags set back to 0: isStop in D9ZTInfo, and Deleted in the
        /// D9AccountList rows matched by UserCode and FullName.
        /// </summary>
        public static IResultData StartAccount(IDbConnection db, D9AccountModel model)
        {
            IResultData doresult = new ResultData();
            try
            {
                string sql = @" update [{0}].dbo.D9ZTInfo set isStop=0 update D9AccountList set Deleted=0 where usercode=@usercode and fullname=@fullname ";

                int result = db.Execute(string.Format(sql, (model.DbName ?? "").Replace("]", "]]")), new
                {
                    usercode = model.UserCode,
                    fullname = model.FullName
                });

                if (result > 0)
                {
                    doresult.ErrorCode = 0; doresult.Msg = "账套" + model.FullName + "启用成功";
                }
                else
                {
                    doresult.ErrorCode = -1; doresult.Msg = "账套" + model.FullName + "启用失败！";
                }
            }
            catch (Exception err)
            {
                doresult.ErrorCode = -1; doresult.Msg = "账套" + model.FullName + "启用失败！（" + err.Message + ")";
            }
            return doresult;
        }

        /// <summary>
        /// Archives and removes an account. The matching D9AccountList rows are copied into
        /// D9AccountList_His, then deleted in the same batch. A row is matched by UserCode,
        /// FullName and DbName.
        /// </summary>
        public static IResultData DeleteAccount(IDbConnection db, D9AccountModel model)
        {
            IResultData doresult = new ResultData();
            try
            {
                // INSERT ... SELECT pairs the columns by position. When a column is added or
                // removed, both lists must change together and in the same order.
                string sql = @" INSERT INTO dbo.D9AccountList_His
        ( UserCode ,
          FullName ,
          DbName ,
          DogNumber ,
          RegistionCode ,
          RegDate ,
          ExpiringDate ,
          EnExpiringDate ,
          RyDays ,
          EnRyDays ,
          RyDate ,
          EnRyDate ,
          OffLineFlag ,
          EnOffLineFlag ,
          Deleted ,
          UserNumber ,
          EnUserNumber ,
          VersionNo ,
          IsSysEdit ,
          RegisterName ,
          LimitDays ,
          regFlag ,
          ztVersion ,
          DogServerDate ,
          AccountNumber ,
          EnFinDate ,
          islimitlogin ,
          lastLoginTime ,
          lastLoginUser ,
          dogLog ,
          showVerificationCode ,
          d9phonecode ,
          remark ,
          DealerID ,
          PhoneNum ,
          CloudExpiringDate ,
          CreateDate ,
          DealerPhoneNum ,
          DealerQQ ,
          DealerName ,
          DealerServiceTime ,
          DealerWebsite ,
          SaleManID
        )
 SELECT UserCode ,
          FullName ,
          DbName ,
          DogNumber ,
          RegistionCode ,
          RegDate ,
          ExpiringDate ,
          EnExpiringDate ,
          RyDays ,
          EnRyDays ,
          RyDate ,
          EnRyDate ,
          OffLineFlag ,
          EnOffLineFlag ,
          Deleted ,
          UserNumber ,
          EnUserNumber ,
          VersionNo ,
          IsSysEdit ,
          RegisterName ,
          LimitDays ,
          regFlag ,
          ztVersion ,
          DogServerDate ,
          AccountNumber ,
          EnFinDate ,
          islimitlogin ,
          lastLoginTime ,
          lastLoginUser ,
          dogLog ,
          showVerificationCode ,
          d9phonecode ,
          remark ,
          DealerID ,
          PhoneNum ,
          CloudExpiringDate ,
          CreateDate ,
          DealerPhoneNum ,
          DealerQQ ,
          DealerName ,
          DealerServiceTime ,
          DealerWebsite ,
          SaleManID FROM dbo.D9AccountList WHERE  usercode=@usercode and fullname=@fullname and dbname=@dbname 
          delete from D9AccountList where usercode=@usercode and fullname=@fullname and dbname=@dbname";

                // Unlike stop and start, DbName is part of the match and goes in as a parameter.
                // When no row matches, both statements affect zero rows and the result is failure.
                int result = db.Execute(sql, new
                {
                    usercode = model.UserCode,
                    fullname = model.FullName,
                    dbname = model.DbName
                });

                if (result > 0)
                {
                    doresult.ErrorCode = 0; doresult.Msg = "账套" + model.FullName + "删除成功";
                }
                else
                {
                    doresult.ErrorCode = -1; doresult.Msg = "账套" + model.FullName + "删除失败！";
                }
            }
            catch (Exception )
            {
                // The exception is discarded, so this message is the same as in the no-row case.
                doresult.ErrorCode = -1; doresult.Msg = "账套" + model.FullName + "删除失败！";
            }
            return doresult;
        }

        /// <summary>
        /// Permanently removes the history rows matching UserCode, FullName and DbName. Zero rows
        /// removed is reported as failure.
        /// </summary>
        public static IResultData DeleteHistoryAccount(IDbConnection db, D9AccountModel model)
        {
            IResultData doresult = new ResultData();
            try
            {
                string sql = @"  
          delete from D9AccountList_His where usercode=@usercode and fullname=@fullname and dbname=@dbname";

                int result = db.Execute(sql, new
                {
                    usercode = model.UserCode,
                    fullname = model.FullName,
                    dbname = model.DbName
                });

                if (result > 0)
                {
                    doresult.ErrorCode = 0; doresult.Msg = "账套" + model.FullName + "删除成功";
                }
                else
                {
                    doresult.ErrorCode = -1; doresult.Msg = "账套" + model.FullName + "删除失败！";
                }
            }
            catch (Exception)
            {
                doresult.ErrorCode = -1; doresult.Msg = "账套" + model.FullName + "删除失败！";
            }
            return doresult;
        }


        /// <summary>
        /// Sets showVerificationCode on every D9AccountList row with the given FullName. UserCode
        /// is not checked, so all accounts sharing that name change together.
        /// </summary>
        public static IResultData setVerificationCode(IDbConnection db, D9AccountModel model)
        {
            IResultData doresult = new ResultData();
            try
            {
                string sql = @" update D9AccountList set showVerificationCode=@showVerificationCode where FullName=@FullName";

                int result = db.Execute(sql, new
                {
                    showVerificationCode = model.showVerificationCode,
                    FullName = model.FullName
                });

                if (result > 0)
                {
                    doresult.ErrorCode = 0; doresult.Msg = "设置成功";
                }
                else
                {
                    doresult.ErrorCode = -1; doresult.Msg = "设置失败！";
                }
            }
            catch (Exception)
            {
                doresult.ErrorCode = -1; doresult.Msg = "设置失败！";
            }
            return doresult;

        }

        /// <summary>
        /// Makes a deep copy by writing the object to a memory stream with DataContractSerializer
        /// and reading it back. A null argument returns null. The serializer is built from the
        /// runtime type, so that type must be serializable by DataContractSerializer, or the write
        /// throws.
        /// </summary>
        public static List<T> Clone<T>(object List)
        {
            if (List == null)
            {
                return null;
            }
            using (Stream objStream = new MemoryStream())
            {
                DataContractSerializer objSerializer = new DataContractSerializer(List.GetType());
                objSerializer.WriteObject(objStream, List);
                objStream.Seek(0, SeekOrigin.Begin);
                // If the object read back is not a List<T>, as returns null instead of throwing.
                return objSerializer.ReadObject(objStream) as List<T>;

            }

        }


        /// <summary>
        /// Copies the object's fields one level deep, and any objects they refer to are shared with
        /// the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Sets CloudExpiringDate on the single D9Accountlist row whose aid equals model.AId. The
        /// messages name model.FullName, which this update does not read.
        /// </summary>
        public static IResultData doModifyCloudExDate(IDbConnection db,D9AccountModel model)
        {
            IResultData doresult = new ResultData();
            try
            {
                string sql = @" update D9Accountlist set CloudExpiringDate = @CloudExpiringDate where aid=@aid";

                int result = db.Execute(string.Format(sql, model.DbName),new
                {
                    CloudExpiringDate = model.CloudExpiringDate,
                    aid = model.AId
                }); 
                if (result > 0)
                {
                    doresult.ErrorCode = 0; doresult.Msg = "账套" + model.FullName + "云到期日修改成功";
                }
                else
                {
                    doresult.ErrorCode = -1; doresult.Msg = "账套" + model.FullName + "云到期日修改失败！";
                }
            }
            catch (Exception err)
            {
                doresult.ErrorCode = -1; doresult.Msg = "账套" + model.FullName + "云到期日修改失败！（" + err.Message + ")";
            }

            return doresult;
        }

        /// <summary>
        /// Writes the dealer contact fields onto D9Accountlist rows. How many rows change depends
        /// on isasaveall and model.DealerID.
        /// </summary>
        public static IResultData doModifyDealerInfo(IDbConnection db, D9AccountModel model, int isasaveall)
        {
            IResultData doresult = new ResultData();
            try
            {
                // model.CounselorName is stored in the DealerName column. The list queries read
                // that column back as CounselorName, while the dealer's own name comes from
                // DealerInfo.
                string sql2 = @"update D9Accountlist 
                                set
                                DealerPhoneNum = @DealerPhoneNum,
                                DealerQQ = @DealerQQ,
                                DealerName = @CounselorName,
                                DealerServiceTime = @DealerServiceTime,
                                DealerWebsite = @DealerWebsite";

                // When isasaveall is 0, only the row with model.AId changes. Otherwise a DealerID
                // of 0 changes every row in the table, and any other DealerID changes all rows of
                // that dealer. For example, isasaveall 1 with DealerID 5 updates each account
                // whose DealerID is 5.
                if (isasaveall == 0)
                {
                    sql2 += " where aid = @aid";
                }
                else if (model.DealerID == 0)
                {
                    sql2 += " where 1=1";
                }
                else
                {
                    sql2 += " where DealerID = @DealerID";
                }


                int result2 = db.Execute(string.Format(sql2, model.DbName), new
                {
                    DealerPhoneNum = model.DealerPhoneNum,
                    DealerQQ = model.DealerQQ,
                    CounselorName = model.CounselorName,
                    DealerServiceTime = model.DealerServiceTime,
                    DealerWebsite = model.DealerWebsite,
                    DealerID = model.DealerID,
                    aid = model.AId
                });
                if (result2 > 0)
                {
                    doresult.ErrorCode = 0; doresult.Msg = "代理商联系信息修改成功";
                }
                else
                {
                    doresult.ErrorCode = -1; doresult.Msg = "代理商联系信息修改失败！";
                }

            }
            catch (Exception err)
            {
                doresult.ErrorCode = -1; doresult.Msg = "代理商联系信息修改失败！（" + err.Message + ")";
            }
            return doresult;
        }

        /// <summary>
        /// 切换账套的一个开关列（D9AccountList 的 AllowConcurrent、OnlineUserCheck）：开改为关、关改为开；按 AId
        /// </summary>
        /// <param name="column">开关列名，只取上面两个</param>
        /// <param name="caption">提示中的开关名称</param>
        public static IResultData ToggleAccountFlag(IDbConnection db, D9AccountModel model, string column, string caption)
        {
            // Only these two column names can reach the SQL text below, because the name is
            // concatenated rather than bound. Any other value returns -1 without touching the
            // database.
            if (column != "AllowConcurrent" && column != "OnlineUserCheck")
            {
                return new ResultData { ErrorCode = -1, Msg = "不支持的设置" + column };
            }
            // A null or 0 value becomes 1, and any other value becomes 0. So null gives 1, 1 gives
            // 0, and 2 also gives 0.
            string sql = "update D9AccountList set " + column + " = case when isnull(" + column + ",0)=0 then 1 else 0 end where aid=@aid";
            return RunAccountUpdate(model, caption + "设置", "失败！", () => db.Execute(sql, new { aid = model.AId }));
        }

        /// <summary>
        /// 修改账套的到期提醒天数（D9AccountList 的 ExWarnDate、CloudExWarnDate），按账套编号和名称
        /// </summary>
        public static IResultData doModifyExWarnDate(IDbConnection db, D9AccountModel model)
        {
            // Both reminder values are written together, so a null in either model field writes
            // null to its column.
            string sql = "update D9AccountList set ExWarnDate=@ExWarnDate,CloudExWarnDate=@CloudExWarnDate where usercode=@usercode and fullname=@fullname";
            return RunAccountUpdate(model, "到期提醒修改", "失败！", () => db.Execute(sql, new
            {
                ExWarnDate = model.ExWarnDate,
                CloudExWarnDate = model.CloudExWarnDate,
                usercode = model.UserCode,
                fullname = model.FullName
            }));
        }

        /// <summary>
        /// 清除账套系统管理员（SS_Operator 的 ElyID 1）的密码：连接为账套库所在服务器，密码存为空文本
        /// </summary>
        public static IResultData doClareAdminPWD(IDbConnection db, D9AccountModel model)
        {
            // The database name is bracketed with each ] doubled, as in StopAccount. Only the
            // operator row with ElyID 1 is changed.
            string sql = string.Format("update [{0}].dbo.SS_Operator set [Password]='' where ElyID=1", (model.DbName ?? "").Replace("]", "]]"));
            return RunAccountUpdate(model, "管理员密码清除", "失败（没有系统管理员）！", () => db.Execute(sql));
        }

        /// <summary>
        /// 执行一个账套的修改：改到行为成功（ErrorCode 0），没有改到行或出错为失败（-1，出错时带错误信息）
        /// </summary>
        private static IResultData RunAccountUpdate(D9AccountModel model, string action, string noRowText, Func<int> execute)
        {
            IResultData doresult = new ResultData();
            try
            {
                // execute runs inside the try, so an exception from the lambda is reported as a
                // failure and is not thrown. With FullName A and an action text, success reads as
                // the account label, then A, then the action text, then the success word. For
                // example, a FullName of A with the reminder action reads as 账套A到期提醒修改成功.
                bool done = execute() > 0;
                doresult.ErrorCode = done ? 0 : -1;
                doresult.Msg = "账套" + model.FullName + action + (done ? "成功" : noRowText);
            }
            catch (Exception err)
            {
                doresult.ErrorCode = -1; doresult.Msg = "账套" + model.FullName + action + "失败！（" + err.Message + ")";
            }
            return doresult;
        }

        /// <summary>
        /// 账套库（连接所指）的网页菜单（SS_WebMenu），按菜单ID和顺序
        /// </summary>
        public static DataTable GetWebMenuData(IDbConnection db)
        {
            DataTable table = new DataTable();
            // The reader is disposed as soon as Load has read every row into the table.
            using (IDataReader reader = db.ExecuteReader("SELECT MenuID, MenuName, Caption, ParID, Lvl, OrderID, IsRoot, HotKey, Stt, WebURL, IsGroup FROM dbo.SS_WebMenu ORDER BY MenuID, OrderID"))
            {
                table.Load(reader);
            }
            return table;
        }

        /// <summary>
        /// 保存账套库（连接所指）显示的网页菜单：选中的菜单启用（Stt 1），其余停用（Stt 0）
        /// </summary>
        /// <param name="menuIds">选中的菜单ID</param>
        public static IResultData ModifyWebMenuData(IDbConnection db, D9AccountModel model, IList<int> menuIds)
        {
            // Dapper expands IN @ids into one parameter per id. Every row of SS_WebMenu is
            // rewritten, so the count is the table's row count, and an empty id list switches
            // every menu to 0.
            return RunAccountUpdate(model, "菜单修改", "失败！", () => db.Execute("UPDATE dbo.SS_WebMenu SET Stt = CASE WHEN MenuID IN @ids THEN 1 ELSE 0 END", new { ids = menuIds }));
        }

        /// <summary>
        /// 修改账套库（连接所指）一个网页菜单的显示名称
        /// </summary>
        public static IResultData ModifyMenuCaption(IDbConnection db, D9AccountModel model, int menuId, string caption)
        {
            // Zero rows changed means no menu has that MenuID, which is reported with the
            // menu-not-found text.
            return RunAccountUpdate(model, "菜单名称修改", "失败（菜单不存在）！", () => db.Execute("UPDATE dbo.SS_WebMenu SET Caption=@Caption WHERE MenuID=@MenuID", new { Caption = caption, MenuID = menuId }));
        }

        /// <summary>
        /// 账套库（连接所指）的产品信息（标志、标题、软件商信息；存储过程 UP_SS_QueryAcProductInfo）；没有时为null
        /// </summary>
        public static D9.Model.D9Master.AcProductInfoModel GetAcProductInfo(IDbConnection db, D9AccountModel model)
        {
            // Only the first row of the procedure's result is used, and any further rows are
            // ignored.
            return db.Query<D9.Model.D9Master.AcProductInfoModel>("UP_SS_QueryAcProductInfo", new { AId = model.AId, UserCode = model.UserCode },
                commandType: CommandType.StoredProcedure).FirstOrDefault();
        }

        /// <summary>
        /// 保存账套库（连接所指）的产品信息（存储过程 UP_SS_SaveAcProductInfo，返回值0为成功）
        /// </summary>
        public static IResultData doSaveProductInfo(IDbConnection db, D9.Model.D9Master.AcProductInfoModel data)
        {
            // DynamicParameters takes its parameter names and values from data's public members,
            // so the procedure's parameters must match those member names.
            DynamicParameters param = new DynamicParameters(data);
            // This model only carries the ids for the message. FullName stays null, which
            // concatenates as empty text, so the message reads 账套产品信息保存成功 or the failure text.
            D9AccountModel account = new D9AccountModel { AId = data.AId, UserCode = data.UserCode };
            return RunAccountUpdate(account, "产品信息保存", "失败！", () =>
            {
                // A return value of 0 becomes 1 so that RunAccountUpdate's greater-than-zero check
                // reports success. Any other return value becomes 0 and is reported as failure.
                return CreateAccountDAL.ExecuteReturnValue(db, "UP_SS_SaveAcProductInfo", param) == 0 ? 1 : 0;
            });
        }
    }
}
