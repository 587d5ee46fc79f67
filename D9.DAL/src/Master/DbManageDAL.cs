/*
 * Stores and edits database connection records in the D9DBInfo table with Dapper, and tests a
 * record's credentials against its SQL Server before adding or saving it. SaveDbInfo and AddDbInfo
 * both call OpenConnection first and stop with ErrorCode -1 if the test fails; GetDbInfo and
 * DeleteDbInfo run no test. User name and password are kept encrypted and are decrypted with the
 * record's AppID as key to build a connection string. SaveDbInfo also rewrites the encrypted
 * DBConStr of the matching customer row so it follows the edited record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using D9.Interface.Model;
using Dapper;
using System.Data.SqlClient;
using Galbenia.Web;
using Galbenia.Web.Script;
using D9.Model;
using FX.Encrypt;
using D9.Common;
using Galbenia.Task;
namespace D9.DAL.Master
{
    /// <summary>
    /// 数据库管理
    /// </summary>
    public class DbManageDAL : D9.Interface.Base.BaseDAL
    {
        /// <summary>
        /// 获取主站点所有环境变量,主要用于零售系统初始化变量用
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<D9.Model.Api.D9DBInfo_Model> GetDbInfo(IDbConnection db, string serverKey)
        {
            IEnumerable<D9.Model.Api.D9DBInfo_Model> modellist = new List<D9.Model.Api.D9DBInfo_Model>();
            string ssql = "select ID, ConfigName,ServerNode,AccessKey,DbPath,DbType,LinkPath,Point,UserName,PassWord,AccessKeySecret,BakPath FROM D9DBInfo WHERE serverKey=@ServerKey";
            // Returns every row for the given server key, or an empty list when none match; the
            // columns are read as stored, so UserName and PassWord come back still encrypted.
            return db.Query<D9.Model.Api.D9DBInfo_Model>(ssql, new { ServerKey = serverKey }).ToList(); ;
        }
        /// <summary>
        /// 保存数据修改
        /// </summary>
        /// <param name="db"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static D9.Interface.Model.IResultData SaveDbInfo(IDbConnection db, D9.Model.Api.D9DBInfo_Model model)
        {
            D9.Interface.Model.IResultData rd = new D9.Interface.Model.ResultData();
            // The connection test runs before any write, so a record whose credentials cannot
            // reach a server is never updated.
            if (!OpenConnection(db, model)) //数据库打开失败
            {
                rd.ErrorCode = -1;
                rd.Msg = "数据库测试连接失败,请填写正确的数据库链接信息！";
                return rd;
            }
            //连接成功
            int ret = 0;
            // An empty password means the stored password is kept: this branch leaves PassWord and
            // ServerNode untouched, and OpenConnection reloads the saved password to test with.
            if (model.PassWord == "")
            {
                // Only the exact empty string takes this branch; a null or whitespace password
                // goes to the full update below, which also writes ServerNode.
                string ssql = "update D9DbInfo set ConfigName=@configname, AccessKey=@accesskey,DbPath=@dbpath,LinkPath=@linkpath,Point=@point,UserName=@username,AccessKeySecret=@accesskeysecret,BakPath=@bakpath where id=@id";
                ret = db.Execute(ssql, new { configname = model.ConfigName, accesskey = model.AccessKey, dbpath = model.DBPath, linkpath = model.LinkPath, point = model.Point, username = model.UserName, accesskeysecret = model.AccessKeySecret == null ? "" : model.AccessKeySecret, bakpath = model.BakPath, id = model.ID });
            }
            else
            {
                string ssql = "update D9DbInfo set ConfigName=@configname,ServerNode=@servernode,AccessKey=@accesskey,DbPath=@dbpath,LinkPath=@linkpath,Point=@point,UserName=@username,PassWord=@password,AccessKeySecret=@accesskeysecret,BakPath=@bakpath where id=@id";
                ret = db.Execute(ssql, new { configname = model.ConfigName, servernode = model.ServerNode, accesskey = model.AccessKey, dbpath = model.DBPath, linkpath = model.LinkPath, point = model.Point, username = model.UserName, password = model.PassWord, accesskeysecret = model.AccessKeySecret, bakpath = model.BakPath, id = model.ID });
            }

            // The customer connection string is built from the incoming model; when the
            // password was left empty the stored password is used instead.
            string dbpassword = model.PassWord == "" ? db.Query<string>("select PassWord from D9DbInfo where id=@id", new { id = model.ID }).SingleOrDefault() : model.PassWord;
            // Uses the same layout as the test string in OpenConnection, so the stored customer
            // string matches the one that just passed the test.
            string dbconstr = "User ID=" + Helper.RijndaelDecrypt(model.UserName, model.AppID) + ";Password=" + Helper.RijndaelDecrypt(dbpassword, model.AppID) + ";Persist Security Info=True;Data Source=" + model.LinkPath;
            if (!string.IsNullOrWhiteSpace(model.Point))
            {
                dbconstr = dbconstr + "," + model.Point;
            }
            // The whole connection string is encrypted with AppID as key, so readers of
            // customer.DBConStr must decrypt it with the same AppID.
            dbconstr = Helper.RijndaelEncrypt(dbconstr, model.AppID);
            string ssqlupdate = "update customer set DBConStr=@dbconstr where appid=@appid and DbInfoID=@id";
            // The customer row is updated only when the D9DbInfo update touched a row; an unknown
            // ID gives ret 0 and the failure message.
            if (ret > 0)
            {
                ret = db.Execute(ssqlupdate, new { dbconstr = dbconstr, appid = model.AppID, id = model.ID });
                // Zero is accepted here, so a save still reports success when no customer row has
                // this AppID and DbInfoID.
                if (ret >= 0)
                {
                    rd.ErrorCode = 0;
                    rd.Msg = "数据库信息修改成功！";
                }
                else
                {
                    rd.ErrorCode = -1;
                    rd.Msg = "数据库信息修改失败！";
                }
            }
            else
            {
                rd.ErrorCode = -1;
                rd.Msg = "数据库信息修改失败！";
            }
            return rd;
        }
        /// <summary>
        /// 删除数据库信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static D9.Interface.Model.IResultData DeleteDbInfo(IDbConnection db, D9.Model.Api.D9DBInfo_Model model)
        {
            D9.Interface.Model.IResultData rd = new D9.Interface.Model.ResultData();
            string ssql = "delete from  D9DbInfo  where id=@id";
            // Deletes by ID alone and needs at least one deleted row to succeed, so an unknown ID
            // reports failure; customer rows that refer to this ID are not changed here.
            if (db.Execute(ssql, new { id = model.ID }) > 0)
            {
                rd.ErrorCode = 0;
                rd.Msg = "数据库信息删除成功！";
            }
            else
            {
                rd.ErrorCode = -1;
                rd.Msg = "数据库信息删除失败！";
            }
            return rd;
        }
        /// <summary>
        /// 添加数据库信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static D9.Interface.Model.IResultData AddDbInfo(IDbConnection db, D9.Model.Api.D9DBInfo_Model model)
        {
            D9.Interface.Model.IResultData rd = new D9.Interface.Model.ResultData();
            // For a new record with a blank password, OpenConnection looks up a saved password by
            // model.ID and fails when no row has that ID.
            if (!OpenConnection(db, model)) //数据库打开失败
            {
                rd.ErrorCode = -1;
                rd.Msg = "数据库测试连接失败,请填写正确的数据库链接信息！";
                return rd;
            }
            // UserName and PassWord are inserted as given; since OpenConnection just decrypted
            // them with AppID, they are stored in that encrypted form. ServerNode is not part of
            // the insert, and no customer row is touched.
            string ssql = "insert into D9DbInfo (appid,ConfigName,AccessKey,DBType,DBPath,LinkPath,Point,UserName,Password,AccessKeySecret,ServerKey,BakPath) values (@appid,@configname,@accesskey,@dbtype,@dbpath,@linkpath,@point,@username,@password,@accesskeysecret,@ServerKey,@bakpath)";
            int ret = db.Execute(ssql, new
            {
                appid = model.AppID,
                configname = model.ConfigName,
                accesskey = model.AccessKey,
                dbtype = model.DBType,
                dbpath = model.DBPath,
                linkpath = model.LinkPath,
                point = model.Point,
                username = model.UserName,
                password = model.PassWord,
                accesskeysecret = model.AccessKeySecret == null ? "" : model.AccessKeySecret,
                ServerKey = model.ServerKey,
                bakpath = model.BakPath
            });
            if (ret > 0)
            {
                rd.ErrorCode = 0;
                rd.Msg = "数据库信息新增成功！";
            }
            else
            {
                rd.ErrorCode = -1;
                rd.Msg = "数据库信息新增失败！";
            }
            return rd;
        }

        /// <summary>
        /// 数据库是否连接成功
        /// </summary>
        /// <param name="db"></param>
        /// <param name="dbmodel"></param>
        /// <returns></returns>
        public static bool OpenConnection(IDbConnection db, D9.Model.Api.D9DBInfo_Model dbmodel)
        {
            string strDbConn = "";
            // A blank password makes the test use the saved password for this ID; if no row exists,
            // the test fails.
            string dbpassword = dbmodel.PassWord;
            if (string.IsNullOrWhiteSpace(dbmodel.PassWord))
            {
                string sql = "select PassWord from d9dbinfo where id=@id";
                dbpassword = db.Query<string>(sql, new { id = dbmodel.ID }).SingleOrDefault();
                if (dbpassword == null)
                {
                    return false;
                }
            }
            strDbConn = "User ID=" + Helper.RijndaelDecrypt(dbmodel.UserName, dbmodel.AppID) + ";Password=" + Helper.RijndaelDecrypt(dbpassword, dbmodel.AppID) + ";Persist Security Info=True;Data Source=" + dbmodel.LinkPath;
            if (!string.IsNullOrWhiteSpace(dbmodel.Point))
            {
                strDbConn = strDbConn + "," + dbmodel.Point;
            }
            // Only SqlException is turned into false; an ArgumentException from a malformed
            // connection string, or a decryption error raised before this block, reaches the
            // caller.
            try
            {
                object val = null;
                System.Data.SqlClient.SqlConnection cnn = new System.Data.SqlClient.SqlConnection();
                cnn.ConnectionString = strDbConn;
                cnn.Open();
                // Success means the login can open the database and read a non-empty sysobjects
                // catalog; a connection that opens but counts zero objects still returns false.
                val = new System.Data.SqlClient.SqlCommand { Connection = cnn, CommandType = System.Data.CommandType.Text, CommandText = "select count(0) from sysobjects" }.ExecuteScalar();
                cnn.Close();
                if ((val != null) && (System.Convert.ToInt16(val) > 0))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return false;
            }
        }
    }
}
