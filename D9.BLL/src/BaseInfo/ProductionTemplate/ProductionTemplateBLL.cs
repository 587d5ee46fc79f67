/*
 * Business layer for production templates (ProductionTemplateModel) through ProductionTemplateDAL.
 * Add and Update share one sequence: reject a name that CheckData reports as taken, stamp the
 * session user as Creator, then run the DAL write inside a transaction on DAL.Db. That transaction
 * is committed when the DAL's result says success and rolled back otherwise. QueryData copies the
 * filter and can skip the database when the filter marks a first load, and PageDataSource feeds
 * paged fetches through it. The remaining methods, two of them internal, each wrap one DAL read in
 * CreateDbHelper.
 */
using System;
using System.Collections.Generic;
using D9.DAL.BaseInfo.ProductionTemplate;
using StructureMap;
using D9.Model.BaseInfo;
using D9.Model;
using D9.DAL;
using D9.Common;
using D9.Interface.Model;
using Galbenia.Web.Script;
using System.Data;
using Galbenia.Task;
using Galbenia.Web;
namespace D9.BLL.BaseInfo.ProductionTemplate
{
    [Pluggable("ProduceModelBill")]
    [AutoCreateDAL]
    public class ProductionTemplateBLL : BaseInfoParent<ProductionTemplateDAL,ProductionTemplateModel>
    {
        /// <summary>
        /// 重写新增方法
        /// </summary>
        /// <param name="model"></param>
        public override void Add(ProductionTemplateModel model, ref IResultData result)
        {
            // CheckData returning true means the name is taken. The check runs before the
            // transaction begins, so a refusal never opens one.
            if (DAL.CheckData(model))
            {
                result.IsSuccess = false;
                result.CustomData = "该模板名称已经存在，请重新设置";
                return;
            }

            // Creator is set to the session user on every save, overwriting what the caller sent.
            model.Creator = SessionManager.UserID;

            // BeginTransaction must come before DAL.Add so the write can be undone; each of the
            // two branches below ends it with either a commit or a rollback.
            DAL.Db.BeginTransaction();

            // result now refers to the object DAL.Add returned, so the caller receives that
            // object, and its IsSuccess decides commit or rollback.
            result=DAL.Add(model);
            if (result.IsSuccess)
            {
                DAL.Db.CommitTransaction();
            }
            else
            {
                // The failure message is written before the rollback and replaces any message the
                // DAL put in CustomData.
                result.CustomData = "保存失败，请稍后再试";
                DAL.Db.RollbackTransaction();
            }
        }

        /// <summary>
        /// 更新加工模板信息
        /// </summary>
        /// <param name="model"></param>
        public  override void Update(ProductionTemplateModel model, ref IResultData result)
        {
            // Update runs the same name check on the full model, before any transaction is opened.
            if (DAL.CheckData(model))
            {
                result.IsSuccess = false;
                result.CustomData = "该模板名称已经存在，请重新设置";
                return;
            }

            // As in Add, Creator is reset to the session user.
            model.Creator = SessionManager.UserID;

            DAL.Db.BeginTransaction();

            // The DAL's returned result replaces the caller's object and decides commit or
            // rollback, as in Add.
            result=DAL.Update(model);
            if (result.IsSuccess)
            {
                DAL.Db.CommitTransaction();
            }
            else
            {
                result.CustomData = "保存失败，请稍后再试";
                DAL.Db.RollbackTransaction();
            }
        }

        public override void Print(IHashObject model, ref IResultData result)
        {
            throw new NotImplementedException();
        }

        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            // This is a direct cast, so a _params that is not an IHashObject throws
            // InvalidCastException here, while null passes through as null.
            return new TypeSpPagerSource((IHashObject)_params, QueryData<IHashObject>);
        }

        public override void QueryData<T>(T queryFilter, ref IResultData result)
        {
            // This empty table is what the caller gets back when the query is skipped.
            DataTable dataResult = new DataTable();
            // The filter is copied into a fresh HashObject, and only the copy goes to the DAL.
            // queryFilter must be an IHashObject, because a failed as-cast gives null and CopyTo
            // would then be called on null.
            IHashObject hashObj = new HashObject();
            (queryFilter as IHashObject).CopyTo(hashObj);


            // When the copy's first value is true, GetData is not called. For example, first=true
            // returns zero rows with IsSuccess still true and no query run.
            if (!hashObj.GetValue<bool>("first"))
            {
                dataResult=DAL.GetData(hashObj);
            }

            result.IsSuccess = true;
            result.Data = dataResult;
        } 

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        public override void Delete(ProductionTemplateModel model, ref IResultData result)
        {
            // The DAL's result replaces the caller's object through the ref parameter.
            result = DAL.Delete(model);
        }

        /// <summary>
        /// 获取模板数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable[] GetTemplateData(IHashObject param)
        {
            // Stays null if the delegate assigns nothing.
            DataTable[] dt = null;
            CreateDbHelper(delegate(Task db) { dt = DAL.GetTemplateData(param); });
            return dt;
        }

        /// <summary>
        /// 获取存货资料
        /// </summary>
        /// <param name="model"></param>
        /// <param name="flag">true 表示添加其他属性值</param>
        /// <returns></returns>
        public DataTable GetInventoryData(ProductionTemplateModel model, bool flag)
        {
            DataTable dt = null;
            CreateDbHelper(delegate(Task db) { dt = DAL.GetInventoryData(model, flag); });
            return dt;
        }

        /// <summary>
        /// 调用存储过程，产生其他字段
        /// </summary>
        /// <param name="model"></param>
        /// <param name="type">1表示领料草稿单，2表示生产入库草稿单</param>
        /// <returns></returns>
        internal DataTable[] initDraftData(ProductionTemplateModel model, int type)
        {
            // The two-slot array is replaced wholesale by the DAL's array; until then both of its
            // slots are null.
            DataTable[] dt = new DataTable[2];
            CreateDbHelper(delegate(Task db) { dt = DAL.initDraftData(model, type); });
            return dt;
        }

        internal bool hasName(string ModelName)
        {
            // retValue starts true, so if the delegate never assigns it, the name counts as taken.
            bool retValue=true;
            // Only ModelName is set on the probe model passed to CheckData.
            ProductionTemplateModel model = new ProductionTemplateModel();
            model.ModelName = ModelName;

            CreateDbHelper(delegate(Task db)
            {
                retValue=DAL.CheckData(model);
            });

            return retValue;
        }
    }
}
