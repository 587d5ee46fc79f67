/*
 * Wraps attachment data access so that each call runs inside a database helper scope. Every public
 * method passes a callback to CreateDbHelper, binds the shared dal field to the Task it receives,
 * calls the matching AttachmentDAL method and returns what the callback captured. Because one dal
 * instance serves the whole object and its Db is reassigned on every call, calls on the same
 * instance share that field. Only SaveAttachment turns exceptions into a failed result; the query
 * and delete methods let them propagate.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.BaseInfo.Attachment;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using System;
using System.Data;

namespace D9.BLL.BaseInfo.Attachment
{
    public class AttachmentBLL : BLLParent<AttachmentDAL, AttachmentModel>
    {

        /// <summary>
        /// This DAL instance is used by every method here, and its Db is set inside each callback
        /// before any query runs.
        /// </summary>
        AttachmentDAL dal = new AttachmentDAL();
        public AttachmentBLL()
        {

        }
     
      
        public IResultData SaveAttachment(HashObject hashObjece)
        {
            // A successful save replaces this with the DAL's result. If an exception occurs before
            // that assignment, this empty result is the one marked failed below.
            IResultData result = new ResultData();
            try
            {
                CreateDbHelper(delegate(Task db) {
                    dal.Db = db;
                    result = dal.SaveAttachment(hashObjece);
                });
            }
            catch(Exception ex)
            {
                // The exception text goes back to the caller in CustomData instead of being
                // rethrown.
                result.CustomData = ex.Message;
                result.IsSuccess = false;
            }

            return result;
        }
        

        /// <summary>
        /// 获取附件数据表
        /// </summary>
        /// <returns></returns>
        public IHashObject GetAttachment(string attrId)
        {
            HashObject resultObj = new HashObject();
            DataTable resultDt = new DataTable();
            CreateDbHelper(delegate(Task db) {
                dal.Db = db;
                resultDt = dal.GetAttachment(attrId);
            });

            // The rows become a list of objects under the single key "details", so an empty table
            // yields an empty list.
            resultObj["details"] = DbHelper.DataTableToObjectList(resultDt);
            return resultObj;
        }

        /// <summary>
        /// 获取附件数据表
        /// </summary>
        /// <returns></returns>
        public string GetAttachmentBase(int attrId)
        {
            string result="";
            CreateDbHelper(delegate(Task db) {
                dal.Db = db;
                result = dal.GetAttachmentBase(attrId);
            });
            return result;

        }

        /// <summary>
        /// 根据 BillNo
        /// </summary>
        /// <returns></returns>
        public IHashObject GetBillAttachment(string billNo)
        {
            HashObject resultObj = new HashObject();
            DataTable resultDt = new DataTable();
            CreateDbHelper(delegate(Task db) {
                dal.Db = db;
                resultDt = dal.GetBillAttachment(billNo);
            });

            resultObj["details"] = DbHelper.DataTableToObjectList(resultDt);
            return resultObj;
        }

        /// <summary>
        /// 根据 BillNo和BillType
        /// </summary>
        /// <returns></returns>
        public string GetAttachmentIds(string billNo,string billType)
        {
            string ids = "";
            CreateDbHelper(delegate(Task db) {
                dal.Db = db;
                ids = dal.GetAttachmentIds(billNo, billType);
            });
         
            return ids;
        }

        /// <summary>
        /// 批量删除数据
        /// </summary>
        /// <param name="attrId"></param>
        public void DeleteAttachmentByIDs(string attrId)
        {

            CreateDbHelper(delegate(Task db) {
                dal.Db = db;
                dal.DeleteAttachmentByIDs(attrId);
            });
        }
    }
}
