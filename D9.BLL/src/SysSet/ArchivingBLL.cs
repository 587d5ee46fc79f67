/*
 * Wraps archiving-setting access the same way for both operations: a CreateDbHelper callback binds
 * the shared dal field to its Task and calls the DAL. Saving reports an exception as a failed
 * result with its message, while reading a page lets exceptions propagate.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.DAL.SysSet;
using D9.Interface.Model;
using D9.Model.SysSet;
using StructureMap;
using System;
using System.Data;

namespace D9.BLL.SysSet
{
    public class ArchivingBLL : BLLParent<ArchivingDAL,Interface.Model.IModel>
    {
        ArchivingDAL dal = new ArchivingDAL();
        public ArchivingBLL()
        {

        }

        public IResultData SaveArchiving(IHashObject param)
        {
            IResultData result = new ResultData();
            try
            {
                CreateDbHelper(delegate(Task db) {
                    dal.Db = db;
                    result = dal.SaveArchiving(param);
                });
            }
            catch(Exception ex)
            {
                result.CustomData = ex.Message;
                result.IsSuccess = false;
            }

            return result;
        }

        /// <summary>
        /// 获取归档设置数据
        /// </summary>
        /// <returns></returns>
        public IHashObject GetArchiving(int pageNo,int pageSize)
        {
            HashObject resultObj = new HashObject();
            DataTable resultDt = new DataTable();
            CreateDbHelper(delegate(Task db) {
                dal.Db = db;
                // The page number and size go to the DAL unchanged, and the rows it returns are
                // listed under "details".
                resultDt = dal.GetArchiving(pageNo, pageSize);
            });

            resultObj["details"] = DbHelper.DataTableToObjectList(resultDt);
            return resultObj;
        }

    }
}
