/*
 * Saves whether each bill type uses multiple warehouses, by batching one UPDATE of
 * SS_BillMultiWhsSet per model, keyed by BillTypeID, on the task given to the constructor.
 */
using System;
using System.Collections.Generic;
using Galbenia.Task;
using Galbenia.Web.Script;
using StructureMap;
using D9.Interface.Model;
using D9.Model.SysSet;
namespace D9.DAL.SysSet
{
    public class BillMultiWhsSetDAL : DALParent
    {
        public BillMultiWhsSetDAL(Task task)
            : base(task)
        {
        }
       
        /// <summary>
       /// 保存单据多仓库设置
       /// </summary>
       /// <param name="BillCodeModelList"></param>
       /// <returns></returns>
        public IResultData SaveData(List<BillMultiWhsSetModel> BillCodeModelList)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            string strSql = "";
            // An empty list returns success at once without touching the database.
            if (BillCodeModelList.Count == 0)
            {
                resultData.IsSuccess = true;
                return resultData;
            }
            // All updates are concatenated into one string, with values inlined as text, and sent
            // in the single call below.
            for (int i = 0; i < BillCodeModelList.Count; i++)
            {
                strSql = strSql + string.Format(" UPDATE SS_BillMultiWhsSet SET IsUseMultiWhs={0} WHERE BillTypeID={1} ", BillCodeModelList[i].IsUseMultiWhs, BillCodeModelList[i].BillTypeID);
            }

            // An exception becomes IsSuccess false with a message in CustomData; it is not
            // rethrown.
            try
            {
                
                Db.ExecuteNonQuerySQL(strSql);
                resultData.IsSuccess = true;
            }
            catch (Exception)
            {
                resultData.CustomData = "单据多仓库设置失败！";
                resultData.IsSuccess = false;
            }
            return resultData;
        }
    }
}
