/*
 * Manages Btype records through BtypeDAL and adds a transactional save and delete that also
 * maintain custom data. Add and Delete open a transaction on DAL.Db and run the main DAL call.
 * They then run the inherited SaveCustomData or DeleteCustomData only if that call succeeded, and
 * commit or roll back on the combined outcome. Both require DAL.Db to be set beforehand. GetData
 * and InsertLogistBType instead point DAL.Db at the connection that CreateDbHelper supplies.
 * QueryData adds the session user to the filter.
 */
using System;
using D9.DAL.BaseInfo;
using StructureMap;
using D9.Model.BaseInfo;
using D9.Interface.Model;
using Galbenia.Web.Script;
using D9.DAL;
using D9.Interface;
using Galbenia.Task;
using System.Data;
using Galbenia.Web;
using System.Web;



namespace D9.BLL.BaseInfo.BtypeInfo
{
    [PluggableAttribute("BtypeInfo"), AutoCreateDALAttribute]
    public class BtypeInfo : BaseInfoParent<BtypeDAL, BtypeModel>
    {

        #region 业务方法
        /// <summary>
        /// /增加所有业务类别信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="resultData"></param>
        public override void Add(BtypeModel model, ref IResultData resultData)
        {
            #region 提交事务
            DAL.Db.BeginTransaction();
            resultData = DAL.SaveData(model, SessionManager.UserID);

            // SaveCustomData runs only after the main save succeeds. Because it receives
            // resultData by ref, it can set IsSuccess to false and so force the rollback below.
            if (resultData.IsSuccess)
            {
                SaveCustomData(model, ref resultData);
            }

            if (resultData.IsSuccess)
            {
                // Guarded by HasBegunTransaction, so a commit is attempted only while a
                // transaction is open.
                if (DAL.Db.HasBegunTransaction)
                {
                    DAL.Db.CommitTransaction();
                }
                resultData.IsSuccess = true;
            }
            else
            {
                if (DAL.Db.HasBegunTransaction)
                {
                    DAL.Db.RollbackTransaction();
                }
                resultData.IsSuccess = false;

            }
            #endregion
        }

        /// <summary>
        /// 获得单条信息
        /// </summary>
        /// <param name="BTypeID"></param>
        public IHashObject GetData(int BTypeID)
        {
            IHashObject data = new HashObject();
            CreateDbHelper(db =>
            {
                // Points the DAL at the helper's connection so that GetData runs on it rather than
                // on any earlier DAL.Db.
                DAL.Db = db;
                data = DAL.GetData(BTypeID);
            });
            return data;

        }

        public override void QueryData<T>(T queryFilter, ref IResultData resultData)
        {

            HashObject ht = queryFilter as HashObject;
            // ht is null if the filter is not a HashObject, and this indexer assignment would then
            // throw NullReferenceException.
            ht["UserID"] = SessionManager.UserID;
            resultData.Data = DAL.GetData(ht);
        }

        public override void IsOperability<T>(int isEnable, T OperaData, ref IResultData resultData)
        {
            int dataid = Convert.ToInt32(OperaData);
            resultData.IsSuccess = DAL.ChangeState(isEnable, dataid);
            if (!resultData.IsSuccess)
            {
                resultData.CustomData = "操作失败，请重试";
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model"></param>
        /// <param name="resultData"></param>
        public override void Delete(BtypeModel model, ref IResultData resultData)
        {
            #region 提交事务
            DAL.Db.BeginTransaction();
            resultData = DAL.Delete(model);

            if (resultData.IsSuccess)
            {
                // Custom data is removed by BTypeID only after the main delete succeeds; a failure
                // at this step rolls back both.
                DeleteCustomData(model.BTypeID, ref resultData);
            }

            if (resultData.IsSuccess)
            {
                if (DAL.Db.HasBegunTransaction)
                {
                    DAL.Db.CommitTransaction();
                }
                resultData.IsSuccess = true;
            }
            else
            {
                if (DAL.Db.HasBegunTransaction)
                {
                    DAL.Db.RollbackTransaction();
                }
                resultData.IsSuccess = false;

            }
            #endregion
        }
        /// <summary>
        /// Unlike the classes that cast, as gives a null filter instead of an exception when
        /// _params is not an IHashObject.
        /// </summary>
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            // The caller's parameters are handed to the paging source as the query filter.
            return new TypeSpPagerSource(_params as IHashObject, QueryData<IHashObject>);
        }

        /// <summary>
        /// 将物流承运商、商家业务类别信息插入业务类别表
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public bool InsertLogistBType(IHashObject Data)
        {
            // Defaults to false, so an unassigned callback reports failure.
            bool result = false;
            CreateDbHelper(db =>
            {
                DAL.Db = db;
                result = DAL.InsertBType(Data);
            });
            return result;
        }
        #endregion



    }
}
