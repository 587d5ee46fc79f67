/*
 * Department business layer over DeptDAL: add and update after a code-uniqueness check, delete
 * after a usage check, filtered and paged queries, and enable-state changes. Add and Delete wrap
 * their DAL write in a transaction on DAL.Db; Update and IsOperability do not. Failures set
 * IsSuccess to false and put a message in CustomData. The public CheckBefore repeats Delete's
 * usage check inside its own CreateDbHelper call.
 */
using System;
using System.Data;
using StructureMap;
using D9.Interface;
using D9.DAL.BaseInfo;
using D9.DAL.BaseInfo.Dept;
using D9.DAL;
using D9.Interface.Model;
using Galbenia.Web.Script;
using D9.Model.BaseInfo;


namespace D9.BLL.BaseInfo.Dept
{
    /// <summary>
    /// 部门管理BLL
    /// </summary>
    [PluggableAttribute("DeptBLL")]
    [AutoCreateDAL]
    public class DeptBLL : BaseInfoParent<DeptDAL, DeptModel>
    {
        public DeptBLL()
        { }


        #region 业务操作

        /// <summary>
        /// 增加
        /// </summary>
        public override void Add(DeptModel model, ref IResultData result)
        {
            // Add passes 0 where Update passes the record's own DeptID. If the code is taken, the
            // method returns before any transaction starts.
            if (!DAL.CodeFree(model.DeptCode, 0))
            {
                result.IsSuccess = false;
                result.CustomData = "该部门编号已经存在";
                return;
            }
            #region 启动事务
            // DAL.Db is used without CreateDbHelper, so it must already be set when Add runs.
            DAL.Db.BeginTransaction();
            #region 执行保存操作
            result.IsSuccess = DAL.SaveData(model);
            #endregion
            if (result.IsSuccess)
            {
                DAL.Db.CommitTransaction();
            }
            else
            {
                DAL.Db.RollbackTransaction();
                result.CustomData = "操作失败，请重试";
            }
            #endregion
        }
       
        /// <summary>
        /// 修改
        /// </summary>
        public override void Update(DeptModel model, ref IResultData result)
        {
            if (!DAL.CodeFree(model.DeptCode, model.DeptID))
            {
                result.IsSuccess = false;
                result.CustomData = "该部门编号已经存在";
                return;
            }
            result.IsSuccess = DAL.UpdateData(model);
            if (!result.IsSuccess)
            {
                result.CustomData = "操作失败，请重试";
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        public override void QueryData<T>(T queryFilter, ref IResultData result)
        {
            DataTable data = null;
            // The double cast throws for a non-null filter that is not an IHashObject. IsSuccess
            // is set to true whenever GetData returns without throwing.
            data = DAL.GetData((IHashObject)(object)queryFilter);
            result.IsSuccess = true;
            result.Data = data;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        public override void Delete(DeptModel model, ref IResultData result)
        {
            // An empty string means the department is not in use; any other text names where it is
            // used. For example, "Staff" produces 部门信息在【Staff】中被使用，不能删除.
            string strMessage = DAL.CheckBefore(model.DeptID);
            if (strMessage == "")
            {
                // The transaction covers only the delete; the usage check above runs outside it.
                DAL.Db.BeginTransaction();
                if (DAL.DeleteData(model))
                {
                    DAL.Db.CommitTransaction();
                    result.IsSuccess = true;
                }
                else
                {
                    DAL.Db.RollbackTransaction();
                    result.CustomData = "部门信息删除失败";
                    result.IsSuccess = false;
                }
            }
            else
            {
                result.CustomData = string.Format("部门信息在【{0}】中被使用，不能删除", strMessage);
                result.IsSuccess = false;
            }
        }
        /// <summary>
        /// 分页
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_params"></param>
        /// <returns></returns>
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            return new TypeSpPagerSource((IHashObject)(object)_params, QueryData<IHashObject>);
        }
        public override void IsOperability<T>(int isEnable, T OperaData, ref IResultData result)
        {
            // A null OperaData converts to 0 and a numeric string such as "8" to 8; other values
            // throw.
            int dataid = Convert.ToInt32(OperaData);
            result.IsSuccess = DAL.ChangeState(isEnable, dataid);
            if (!result.IsSuccess)
            {
                result.CustomData = "操作失败，请重试";
            }
        }
        #endregion

        public IResultData CheckBefore(int DeptID)
        {
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            // If the callback does not assign strMessage, it stays empty and the check passes.
            string strMessage = "";
            CreateDbHelper(db =>
            {
                strMessage = DAL.CheckBefore(DeptID);
            });
            if (strMessage == "")
            {
                result.IsSuccess = true;
            }
            else
            {
                // Same check as Delete, but the message ends in 不能进行分类 instead of 不能删除, and a
                // fresh result is returned instead of filling a caller's object.
                result.CustomData = string.Format("部门信息在【{0}】中被使用，不能进行分类", strMessage);
                result.IsSuccess = false;
            }
            return result;
        }
    }
}
