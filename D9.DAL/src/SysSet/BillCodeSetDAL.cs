/*
 * Saves bill numbering settings by sending one batch of UPDATE statements to SS_BillCodeSet, one
 * per model keyed by BillTypeID, through the task passed to the constructor.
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
    public class BillCodeSetDAL : DALParent
    {
        public BillCodeSetDAL(Task task)
            : base(task)
        {
        }
       
        /// <summary>
        /// 保存单据编号设置
        /// </summary>
        /// <param name="BillCodeModelList"></param>
        /// <returns></returns>
        public IResultData SaveData(List<BillCodeSetModel> BillCodeModelList)
        {
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();
            string strSql = "";
          
            // The placeholders are out of order: {2} is BillTypeID in the WHERE clause and {3} is
            // GenerateRule. Values are inlined as text.
            for (int i = 0; i < BillCodeModelList.Count; i++)
            {
                strSql = strSql + string.Format(" UPDATE SS_BillCodeSet SET BillCodeRule={0} ,IsAllowModify={1},GenerateRule={3} WHERE BillTypeID={2} ", BillCodeModelList[i].BillCodeRule, BillCodeModelList[i].IsAllowModify, BillCodeModelList[i].BillTypeID, BillCodeModelList[i].GenerateRule);
            }

         
            // An empty list leaves strSql empty and it is still executed. Any exception becomes
            // IsSuccess false with a message, not a rethrow.
            try
            {
                Db.ExecuteNonQuerySQL(strSql);
                resultData.IsSuccess = true;
            }
            catch (Exception)
            {
                resultData.CustomData = "单据编号设置失败！";
                resultData.IsSuccess = false;
            }
            return resultData;
        }

      
    }
}
