/*
 * Business layer for KtypePtModel records through KtypePtDAL, including a tree of them for
 * display. Add and Delete let the DAL produce the outcome. QueryData adds the logged-in user's id
 * as OperatorID before reading, and since PageDataSource routes paged fetches through QueryData,
 * the same stamp applies there. GetTree reads the current user's rows inside CreateDbHelper and
 * turns the returned table into an ITreeNode using the WhsName, WhsID and ParID columns. The
 * DealStatus overloads and GetUpdateData are thin CreateDbHelper wrappers.
 */
using System;
using StructureMap;
using D9.Model.BaseInfo;
using D9.BLL.BaseInfo;
using D9.DAL.BaseInfo;
using D9.Interface.Model;
using D9.Common;
using Galbenia.Web.Script;
using Galbenia.Web;
using System.Data;

namespace D9.BLL.BaseInfo.KtypeInfo
{
    [Pluggable("KtypePt")]
    [AutoCreateDAL]
    public class KtypePtBLL : BaseInfoParent<KtypePtDAL, KtypePtModel>
    {
        /// <summary>
        /// 新增区域信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="resultData"></param>
        public override void Add(KtypePtModel model, ref IResultData resultData)
        {
            // resultData is passed straight to SaveData; this method sets nothing on it.
            DAL.SaveData(model, resultData);
        }

        /// <summary>
        /// 打印区域信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="resultData"></param>
        public override void Print(IHashObject model, ref IResultData resultData)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 查询所有的区域资料
        /// </summary>
        /// <returns>数据集</returns>
        public override void QueryData<T>(T queryFilter, ref IResultData resultData)
        {
            var filer = queryFilter as HashObject;
            // queryFilter must be a HashObject instance; otherwise filer is null and this write
            // throws NullReferenceException. Any OperatorID the caller supplied is replaced with
            // the current user's id.
            filer["OperatorID"] = SessionManager.GetLoginUser().UserId;
            // Only Data is assigned; IsSuccess is left as the caller's result already had it.
            resultData.Data = DAL.GetData(filer);
        }

        /// <summary>
        /// 更改状态
        /// </summary>
        /// <param name="isEnable">1启用 或0未启</param>
        /// <param name="OperaData">状态的ID</param>
        /// <param name="resultData"></param>
        public override void IsOperability<T>(int isEnable, T OperaData, ref IResultData resultData)
        {
            // Convert.ToInt32 turns, for example, "7" into 7; null gives 0.
            int dptId = Convert.ToInt32(OperaData);

            resultData.IsSuccess = DAL.ChangeState(isEnable, dptId);

            if (!resultData.IsSuccess)
            {
                resultData.CustomData = "操作失败，请重试";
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
            // The caller's parameters are handed to the paging source as the QueryData filter.
            return new TypeSpPagerSource(_params as IHashObject, QueryData<IHashObject>);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="model"></param>
        /// <param name="resultData"></param>
        public override void Update(KtypePtModel model, ref IResultData resultData)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model"></param>
        public override void Delete(KtypePtModel model, ref IResultData reslutData)
        {
            // The DAL's result object replaces the caller's through the ref parameter.
            reslutData = DAL.Delete(model);
        }
        /// <summary>
        /// 获取树形结构
        /// </summary>
        /// <returns></returns>
        public IResultData GetTree()
        {
            // The result object comes from the StructureMap container, not from the caller.
            IResultData resultData = ObjectFactory.GetInstance<IResultData>();

            DataTable dt = null;
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                // Only the current user's rows are requested, keyed by their user id.
                dt = DAL.GetTree(SessionManager.GetLoginUser().UserId);
            });


            // The three column names are passed as plain strings, so renaming one of these columns
            // in the DAL's query must be matched here. If the delegate assigned nothing, dt is
            // still null at this point.
            ITreeNode treeObj = new DbTreeDataSource(dt, "WhsName", "WhsID", "ParID", 0);

            // IsSuccess is set to true unconditionally; an empty table still counts as success.
            resultData.IsSuccess = true;
            resultData.Data = treeObj;
            return resultData;
        }

        /// <summary>
        /// 处理状态
        /// </summary>
        public void DealStatus()
        {
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                DAL.DealStatus();
            });
        }
        /// <summary>
        /// 处理状态
        /// </summary>
        public void DealStatus(int WhsPtID)
        {
            CreateDbHelper(delegate(Galbenia.Task.Task db)
            {
                DAL.DealStatus(WhsPtID);
            });
        }
        /// <summary>
        /// 获取出仓更新的数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetUpdateData()
        {
            DataTable dt = new DataTable();
            CreateDbHelper(delegate(Galbenia.Task.Task db) { dt = DAL.GetUpdateData(); });
            return dt;
        }
    }
}
