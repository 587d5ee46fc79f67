/*
 * Business layer for employee records (EtypeModel) through EtypeDAL. Add, Update, Delete and
 * IsOperability check or forward a model and write the outcome into the caller's IResultData. The
 * lookup and status methods each wrap a single DAL call in a CreateDbHelper delegate and return
 * the local that delegate assigned. Add and Update share one rule, checked before any write: the
 * employee code must pass DAL.CodeFree, otherwise IsSuccess is false with a duplicate-code message
 * and nothing is saved. PageDataSource hands QueryData to the paging source as its fetch callback,
 * so paged grids read through the same filter path as direct queries.
 */
using System;
using D9.Model.BaseInfo;
using StructureMap;
using D9.DAL.BaseInfo.Etype;
using D9.Interface.Model;
using D9.Common;
using Galbenia.Web.Script;
using System.Data;
using Galbenia.Task;
using Galbenia.Web;

namespace D9.BLL.BaseInfo.Etype
{
    [Pluggable("EtypeBLL")]
    [AutoCreateDAL]
    public class EtypeBLL : BaseInfoParent<EtypeDAL, EtypeModel>
    {
        /// <summary>
        /// 新增职员信息
        /// </summary>
        /// <param name="model"></param>
        public override void Add(EtypeModel model, ref IResultData result)
        {
            // CodeFree returns true when the code is free; 0 is passed as the id since a new
            // record has none.
            if (!DAL.CodeFree(model.ElyCode, 0))
            {
                // Returning here skips SaveData, so a code that fails CodeFree never reaches the
                // database.
                result.IsSuccess = false;
                result.CustomData = "该职员编号已经存在";
                return;
            }

            // IsSuccess mirrors SaveData's return. The failure message is added only when it is
            // false, so on success CustomData stays as the caller left it.
            result.IsSuccess = DAL.SaveData(model);

            if (!result.IsSuccess)
            {
                result.CustomData = "操作失败，请重试";
            }
        }

        /// <summary>
        /// 更新职员信息
        /// </summary>
        /// <param name="model"></param>
        public override void Update(EtypeModel model, ref IResultData result)
        {
            // Unlike Add, the record's own ElyID is passed to CodeFree rather than 0.
            if (!DAL.CodeFree(model.ElyCode, model.ElyID))
            {
                result.IsSuccess = false;
                result.CustomData = "该职员编号已经存在";
                return;
            }
            
            // Every edit that reaches the DAL is stored with IsUpload set to 0, whatever value the
            // caller sent.
            model.IsUpload = 0;
            result.IsSuccess = DAL.UpdateData(model);

            if (!result.IsSuccess)
            {
                result.CustomData = "操作失败，请重试";
            }
        }

        public override void Print(IHashObject model, ref IResultData result)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 查询所有的职员资料
        /// </summary>
        /// <returns>数据集</returns>
        public override void QueryData<T>(T queryFilter,ref IResultData result)
        {
            // A filter that is not a HashObject becomes null here and is passed to GetData as
            // null. IsSuccess is then set to true without looking at the table.
            var filer = queryFilter as HashObject;
            DataTable dt = DAL.GetData(filer);

            result.IsSuccess = true;
            result.Data = dt;
        }

        /// <summary>
        /// 删除职员信息
        /// </summary>
        /// <param name="model"></param>
        public override void Delete(EtypeModel model, ref IResultData result)
        {
            // When CheckBefore returns the empty string, the delete goes ahead. Any other text is
            // placed inside the brackets of the refusal message, and DeleteData is not called at
            // all.
            string retStr = DAL.CheckBefore(model);
            if (retStr == "")
            {
                // A false return from DeleteData gives a failure message. On success the early
                // return leaves CustomData as it was.
                if (DAL.DeleteData(model))
                {
                    result.IsSuccess = true;
                    return;
                }
                else
                {
                    result.CustomData = "职员信息删除失败";
                    result.IsSuccess = false;
                }
            }
            else
            {
                result.CustomData = string.Format("职员信息在【{0}】中被使用，不能删除", retStr);
                result.IsSuccess = false;
            }
        }



        /// <summary>
        /// 更改下载状态
        /// </summary>
        /// <param name="isEnable">1启用 或0未启</param>
        /// <param name="OperaData">状态的ID</param>
        /// <param name="result"></param>
        public override void IsOperability<T>(int isEnable, T OperaData, ref IResultData result)
        {
            // Convert.ToInt32 accepts a boxed int or a numeric string; for example "15" becomes
            // 15. A null OperaData becomes 0, and a non-numeric string throws FormatException.
            int elyID = Convert.ToInt32(OperaData);

            // IsSuccess mirrors ChangeState's return; isEnable is forwarded exactly as given.
            result.IsSuccess = DAL.ChangeState(isEnable, elyID);

            if (!result.IsSuccess)
            {
                result.CustomData = "操作失败，请重试";
            }
        }

        /// <summary>
        /// 创建自定义数据类
        /// </summary>
        /// <typeparam name="T">自定义类型</typeparam>
        /// <param name="_params">自定义查询条件</param>
        /// <returns>自定义数据类</returns>
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            // The paging source gets the caller's conditions as the query filter.
            return new TypeSpPagerSource(_params as IHashObject, QueryData<IHashObject>);
        }

        /// <summary>
        /// 判断部门下是否有职员信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool HasDeptData(int id)
        {
            bool retValue = false;
            // retValue stays false unless the delegate assigns it, so the caller gets false if the
            // delegate never runs.
            CreateDbHelper(delegate(Task db)
            {
                retValue = DAL.HasDeptData(id);
            });
            return retValue;
        }

        /// <summary>
        /// 获取部门枚举
        /// </summary>
        /// <returns></returns>
        public string GetPath(int id)
        {
            // Starts as an empty string, which is what comes back if the delegate assigns nothing.
            string NPath = "";

            CreateDbHelper(delegate(Task db)
            {
                NPath = DAL.GetPath(id);
            });

            return NPath;
        }

        /// <summary>
        /// 处理状态
        /// </summary>
        public void DealStatus()
        {
            // The parameterless form and the ElyID form call separate DAL overloads; neither
            // reports any result to the caller.
            CreateDbHelper(delegate(Task db)
            {
                DAL.DealStatus();
            });
        }

        /// <summary>
        /// 处理状态
        /// </summary>
        public void DealStatus(int ElyID)
        {
            CreateDbHelper(delegate(Task db)
            {
                DAL.DealStatus(ElyID);
            });
        }

        /// <summary>
        /// 获取出仓更新的数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetUpdateData()
        {
            // A new empty table is the fallback if the delegate does not assign one.
            DataTable dt = new DataTable();
            CreateDbHelper(delegate(Task db) { dt = DAL.GetUpdateData(); });
            return dt;
        }
        /// <summary>
        /// 获取经营人员的详细信息
        /// </summary>
        /// <param name="ElyID">经营人员ID</param>
        /// <returns></returns>
        public IHashObject GetDetailData(int ElyID)
        {
            // An empty HashObject is returned if the delegate does not assign one.
            IHashObject obj = new HashObject();
            CreateDbHelper(delegate(Task db) { obj = DAL.GetDetailData(ElyID); });
            return obj;
        }
    }
}
