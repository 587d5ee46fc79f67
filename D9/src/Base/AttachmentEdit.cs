/*
 * Handles uploading and looking up attachments for business bills. Initialize puts the configured
 * size limit into Context for the page. SaveData reads the limit again, rejects files that are too
 * large, reads the posted file into a byte array and passes a parameter hash to AttachmentBLL. The
 * remaining web methods pass their arguments straight to the attachment or config BLL.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using D9.Interface.Model;
using D9.BLL;
using D9.BLL.BaseInfo.Attachment;
using System.Data;
using System.Web;
using System.IO;
using D9.BLL.SysSet;

namespace D9.Base
{
    /// <summary>
    /// 业务附件编辑
    /// </summary>
    [NeedLogin]
    public class AttachmentEdit : Page
    {
        AttachmentBLL bll = new AttachmentBLL();
        AboutSoftBLL abll = new AboutSoftBLL();
      
        public override void Initialize()
        {

            base.Initialize();
            Context["details"] = "";
            // The matching config row keeps its value in the second column. If no
            // 'IsAttachmentSize' row exists, indexing RowCfg[0] throws.
            DataRow[] RowCfg = abll.getOtherCfg(SessionManager.ConnectionString).Select("CfgName='IsAttachmentSize'");
            Context["size"] = Convert.ToInt32(RowCfg[0].ItemArray[1]);
        }


        [WebMethod]
        public object SaveData(FileInfo fileInfo)
        {
            IResultData rd = new ResultData();

            HashObject param = new HashObject();
            // The limit is read from config again on each call rather than taken from Context. The
            // check below compares kilobytes with size * 1024, so the value counts megabytes.
            int size = Convert.ToInt32(abll.getOtherCfg(SessionManager.ConnectionString).Select("CfgName='IsAttachmentSize'")[0].ItemArray[1]);
            HttpPostedFile file=fileInfo.file1;
            // Integer division truncates. With size 2 the limit is 2048 KB: 3,000,000 bytes gives
            // 2929 and is rejected, while 2,098,175 bytes gives exactly 2048 and passes.
            if (fileInfo.file1.ContentLength / 1024 > size * 1024)
            {
                rd.Msg = "超过允许最大上传大小";
                rd.IsSuccess = false;

                return rd;
            }

            byte[] attachData = null;
            Stream s = null;
            try
            {
                byte[] b = new byte[file.ContentLength];
                s = file.InputStream;
            }
            catch (Exception ex)
            {
                throw ex;
            }

           
            // The whole request stream is read into memory, using its full Length as the byte
            // count.
            attachData = new BinaryReader(s).ReadBytes((int)s.Length);
           

            param.Add("AttachmentName", file.FileName);
            // The stored size is in whole kilobytes, truncated, so files under 1024 bytes record
            // 0.
            param.Add("AttachmentSize", file.ContentLength / 1024);
            param.Add("AttachmentUser", SessionManager.UserID);
            param.Add("AttachmentTime", DateTime.Now);
            param.Add("AttachmentRemark", fileInfo.Remark);
            param.Add("AttachmentEffect", 0);
            param.Add("AttachmentDel", 0);
            // BillNo is stored as 0 whatever fileInfo.BillNo holds.
            param.Add("BillNo", 0);
            param.Add("BillType", fileInfo.BillType);
            param.Add("AttachmentData", attachData);
            param.Add("AttachmentType", file.ContentType);          
            // Success returns only rd.Data, while the oversize path returns the whole result
            // object with Msg and IsSuccess.
            rd = bll.SaveAttachment(param);
            return rd.Data;
        }

        [WebMethod]
        public int IsWhetherUpload()
        {
            // Returns the 'IsAttachmentCount' config value from the second column and throws if
            // that row is missing.
            return Convert.ToInt32(abll.getOtherCfg(SessionManager.ConnectionString).Select("CfgName='IsAttachmentCount'")[0].ItemArray[1]);
        }

        [WebMethod]
        public IHashObject GetAttachment(string attrId)
        {
            return bll.GetAttachment(attrId);
        }

        [WebMethod]
        public string GetAttachmentBase(int attrId)
        {
            return bll.GetAttachmentBase(attrId);
        }

        [WebMethod]
        public IHashObject GetBillAttachment(string billNo)
        {
            return bll.GetBillAttachment(billNo);
        }

        [WebMethod]
        public string GetAttachmentIds(string billNo, string billType)
        {
            return bll.GetAttachmentIds(billNo,billType);
        }

        [WebMethod]
        public void doDeleteAttachmentByIDs(string attrId)
        {
            bll.DeleteAttachmentByIDs(attrId);
        }

        #region #批量导入流程

        /// <summary>
        /// SaveData reads only Remark, file1 and BillType from this class.
        /// </summary>
        public class FileInfo
        {
            public int Id;
            public string Remark;
            public HttpPostedFile file1;
            public int BillNo;
            public int BillType;
        }

        #endregion

    }
}
