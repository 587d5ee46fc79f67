/*
 * Stores and reads file attachments in the PD_Attachment table, keyed by attachment ID and by the
 * bill number and bill type they belong to. An upload is inserted together with its bytes and
 * returns the new ID. IDs pass between methods as comma-separated strings: GetAttachmentIds
 * produces them, and GetAttachment and DeleteAttachmentByIDs split them through dbo.UF_OT_Split.
 * Each method adds its parameters to the inherited Db and runs one statement on it, except
 * AttachmentDel, which runs two statements on a Task passed by the caller.
 */
using System;
using System.Linq;
using System.Data;
using Galbenia.Task;
using D9.Model;
using Galbenia;
using System.Data.SqlClient;
using D9.Interface.Model;
using Galbenia.Web.Script;
namespace D9.DAL.BaseInfo.Attachment
{
    /// <summary>
    /// 附件上传DAL
    /// </summary>
    public class AttachmentDAL : DALParent
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public AttachmentDAL()
        { }
        #endregion

        #region 保存
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="hashObjece"></param>
        /// <returns></returns>
        public IResultData SaveAttachment(HashObject hashObjece)
        {
            IResultData result = new ResultData();
            // The trailing SELECT @@IDENTITY returns the identity value last generated in the
            // session, which ExecuteIntSQL reads back as the new AttachmentID.
            var InsertSql = @"INSERT INTO PD_Attachment(AttachmentName,AttachmentSize,AttachmentUser
                ,AttachmentTime,AttachmentRemark,BillNo,BillType,AttachmentData,AttachmentType)
                VALUES(@AttachmentName,@AttachmentSize,@AttachmentUser,@AttachmentTime
                ,@AttachmentRemark,@BillNo,@BillType,@AttachmentData,@AttachmentType);SELECT @@IDENTITY;";
            try
            {
                // Each value is read from the hash under the same name as its column;
                // AttachmentData holds the file bytes that GetAttachmentBase later casts to
                // byte[].
                Db.AddParameter("@AttachmentName", hashObjece["AttachmentName"]);
                Db.AddParameter("@AttachmentSize", hashObjece["AttachmentSize"]);
                Db.AddParameter("@AttachmentUser", hashObjece["AttachmentUser"]);
                Db.AddParameter("@AttachmentTime", hashObjece["AttachmentTime"]);
                Db.AddParameter("@AttachmentRemark", hashObjece["AttachmentRemark"]);
                Db.AddParameter("@BillNo", hashObjece["BillNo"]);
                Db.AddParameter("@BillType", hashObjece["BillType"]);
                Db.AddParameter("@AttachmentData", hashObjece["AttachmentData"]);
                Db.AddParameter("@AttachmentType", hashObjece["AttachmentType"]);
               int AttachmentID= Db.ExecuteIntSQL(InsertSql);
                
                result.CustomData = "上传成功！";
                result.Data = AttachmentID;
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                // Any exception, whether from building a parameter or from the insert, becomes a
                // failed result whose CustomData carries the exception message; Data stays unset,
                // so callers must check IsSuccess before reading it.
                result.IsSuccess = false;
                result.CustomData = string.Format("上传失败,异常如下:{0}！", ex.Message);
            }
            return result;
        }        
        #endregion

        #region 查询附件详细(根据ID查询)
        /// <summary>
        /// 查询附件详细(根据ID查询)
        /// </summary>
        /// <param name="attrId"></param>
        /// <returns></returns>
        public DataTable GetAttachment(string attrId)
        {
            // attrId is a comma-separated ID list such as "3,7", split by dbo.UF_OT_Split into
            // column a, so this returns attachments 3 and 7. AttachmentUserName is the name of the
            // employee whose ElyID equals AttachmentUser and who has an SS_Operator row, otherwise
            // NULL. AttachmentData is not selected here.
            var SelectSql = @"	SELECT AttachmentID,AttachmentName,AttachmentSize,AttachmentUser,AttachmentTime,AttachmentRemark,BillNo,BillType,AttachmentType,(SELECT E.ElyName FROM dbo.BD_Employee E
            INNER JOIN dbo.SS_Operator O ON O.ElyID = E.ElyID
            WHERE E.ElyID=AttachmentUser) AS AttachmentUserName FROM PD_Attachment 
            WHERE AttachmentID IN (SELECT a FROM dbo.UF_OT_Split(@AttrId,','))";
                Db.AddParameter("@AttrId", attrId);
            return Db.ExecuteSQL(SelectSql);
        }
        #endregion

        #region 查询详细(根据ID查询的图片返回base64位编码)
        /// <summary>
        /// 查询附件详细(根据ID查询的图片返回base64位编码)
        /// </summary>
        /// <param name="attrId"></param>
        /// <returns></returns>
        public string GetAttachmentBase(int attrId)
        {
            string base64String = "";
            var SelectSql = @"	SELECT AttachmentType,AttachmentData FROM PD_Attachment WHERE AttachmentID = @AttrId";
            Db.AddParameter("@AttrId", attrId);
            // When no row matches, the method returns the empty string.
            DataRow dr = Db.ExecuteFirstRowSQL(SelectSql);
            if (dr != null)
            {
                byte[] img = (byte[])dr["AttachmentData"];
                // Builds a data URI from the stored MIME type; for example, type image/png gives
                // "data:image/png;charset=utf-8;base64," followed by the Base64 text of the stored
                // bytes.
                base64String = "data:" + dr["AttachmentType"].ToString() + ";charset=utf-8;base64," + Convert.ToBase64String(img);
            }

            return base64String;
        }
        #endregion

        #region 根据单据查询附件
        /// <summary>
        /// 根据单据查询附件
        /// </summary>
        /// <param name="billNo"></param>
        /// <returns></returns>
        public DataTable GetBillAttachment(string billNo)
        {
            // Returns every column, including the stored bytes, for all attachments on this bill
            // number, whatever their bill type.
            var SelectSql = @"	SELECT * FROM PD_Attachment WHERE BillNo=@BillNo";
            Db.AddParameter("@BillNo", billNo);
            return Db.ExecuteSQL(SelectSql);
        }

        /// <summary>
        /// 根据单据查询附件ids
        /// </summary>
        /// <param name="billNo"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public string GetAttachmentIds(string billNo,string billType)
        {
            // FOR XML PATH('') joins ',' + ID for each matching row, and STUFF then removes the
            // first character: IDs 3 and 7 give ",3,7" and then "3,7", the format that
            // GetAttachment and DeleteAttachmentByIDs accept.
            var SelectSql = @"	DECLARE @attrIds nvarchar(max)
            select @attrIds = stuff((select ',' + CAST(AttachmentID AS varchar(50))  from PD_Attachment WHERE BillNo=@BillNo AND BillType=@BillType
            for XML path('')) , 1 , 1 , '')
            select @attrIds";
            Db.AddParameter("@BillNo", billNo);
            Db.AddParameter("@BillType", billType);
            return Db.ExecuteScalerSQL(SelectSql).ToString();
        }
        #endregion

        #region 查询其他配置信息
        /// <summary>
        /// 附件预览
        /// </summary>
        /// <param name="billNo"></param>
        /// <returns></returns>
        public DataTable GetOtherCfg(string billNo)
        {
            // Runs the same query as GetBillAttachment.
            var SelectSql = @"	SELECT * FROM PD_Attachment WHERE BillNo=@BillNo";
            Db.AddParameter("@BillNo", billNo);
            return Db.ExecuteSQL(SelectSql);
        }
        #endregion

        #region 删除附件文件
        /// <summary>
        /// The parameter Db hides the inherited Db, so both statements run on the caller's Task
        /// rather than on this object's own.
        /// </summary>
        public void AttachmentDel(Task Db, int billNo, int BillType)
        {
            //查询出需要删除的文件
            var SelAttachment = @"SELECT * FROM PD_Attachment WHERE BillNo=@BillNo AND BillType=@BillType";
            Db.AddParameter("@BillNo", billNo);
            Db.AddParameter("@BillType", BillType);
            Db.ExecuteSQL(SelAttachment);

            //再删除相应记录
            var DelAttachment = @"  DELETE FROM PD_Attachment WHERE BillNo=@BillNo AND BillType=@BillType";
            Db.AddParameter("@BillNo", billNo);
            Db.AddParameter("@BillType", BillType);
            Db.ExecuteNonQuerySQL(DelAttachment);
        }
        #endregion

        #region 删除暂存的附件
        /// <summary>
        /// 删除暂存的附件
        /// </summary>
        /// <param name="attrId"></param>
        public void DeleteAttachmentByIDs(string attrId)
        { 
            // Only rows that still carry BillNo 0 are removed, so any listed ID that already
            // belongs to a bill stays in place.
            var DelAttachmentSql=@" DELETE FROM  PD_Attachment 
            WHERE AttachmentID IN (SELECT a FROM dbo.UF_OT_Split(@AttrId,',')) and BillNo=0";
            Db.AddParameter("@AttrId", attrId);
            Db.ExecuteNonQuerySQL(DelAttachmentSql);
        }
        #endregion
 
        
    }





}
