/*
 * Business-layer wrapper for attribute group records that forwards each operation to
 * AttributeGroupDAL through the DAL property from its BaseInfoParent base. Add, Update, Delete and
 * QueryData call DAL directly. The lookup methods run their DAL call inside a CreateDbHelper
 * callback, and four of the six first point DAL.Db at that callback's db. PageDataSource passes
 * QueryData to the pager as the routine it loads rows with, so paging and plain queries use the
 * same DAL path.
 */
using Galbenia.Web.Script;
using D9.DAL.BaseInfo.ProduceInfo;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using StructureMap;
using System.Data;

namespace D9.BLL.BaseInfo
{
    /// <summary>
    /// 商品属性组基本类
    /// </summary>
    [Pluggable("AttributeGroupBLL")]
    [AutoCreateDAL]
    public class AttributeGroupBLL : BaseInfoParent<AttributeGroupDAL, AttributeGroupModel>
    {
        public AttributeGroupBLL()
        {
        }

        /// <summary>
        /// 增加方法
        /// </summary>
        /// <param name="model">数据类</param>
        /// <param name="result">返回类</param>
        public override void Add(AttributeGroupModel model, ref IResultData result)
        {
            // Only IsSuccess and CustomData are copied onto the caller's result object, so any
            // other fields the DAL result sets are not passed on.
            IResultData data= DAL.SaveData(model);
            result.IsSuccess = data.IsSuccess;
            result.CustomData = data.CustomData;
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model">数据类</param>
        /// <param name="result">返回类</param>
        public override void Update(AttributeGroupModel model, ref IResultData result)
        {
            // Uses the same copy pattern as Add: the caller keeps its own result instance and gets
            // just the flag and custom data from UpDateData.
            IResultData data = DAL.UpDateData(model);
            result.IsSuccess = data.IsSuccess;
            result.CustomData = data.CustomData;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <typeparam name="T">数据类</typeparam>
        /// <param name="queryFilter">查询条件数据类</param>
        /// <param name="result">返回数据类</param>
        public override void QueryData<T>(T queryFilter, ref IResultData result)
        {
            // The as cast gives null instead of throwing when queryFilter is not a HashObject, and
            // that null is what reaches GetData.
            HashObject pars = queryFilter as HashObject;
            result.Data = DAL.GetData(pars);
        }

        /// <summary>
        /// 获取分页数据源
        /// </summary>
        /// <typeparam name="T">参数类</typeparam>
        /// <param name="_params">参数类</param>
        /// <returns>关于分页数据</returns>
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            // The double cast through object converts the generic T to IHashObject and throws if
            // _params is not one.
            return new TypeSpPagerSource((IHashObject)(object)_params, QueryData<IHashObject>);
        }

        /// <summary>
        /// 删除方法
        /// </summary>
        /// <param name="model">要删除记录默认数据类</param>
        /// <param name="result">返回值实体类</param>
        public override void Delete(AttributeGroupModel model, ref IResultData result)
        {
            // The bool from DeleteData is the whole outcome, and CustomData is left as the caller
            // set it.
            result.IsSuccess = DAL.DeleteData(model);
        }

        /// <summary>
        /// 获取指定属性组
        /// </summary>
        /// <param name="pptGroupID">属性组ID</param>
        /// <param name="type">S2K表示创建商品资料属性组数据 R表示修改商品资料数据</param>
        /// <returns>属性组数据</returns>
        public IHashObject GetFormData(int pptGroupID,string type)
        {
            // ld starts as an empty HashObject, and the lambda captures it, so the value assigned
            // inside the callback is the one returned.
            IHashObject ld = new HashObject();
            CreateDbHelper(db =>
            {
                ld = DAL.GetFormData(pptGroupID, type);
            });
            return ld;
        }

        /// <summary>
        /// 根据客户端输入查询条件获取符合条件的颜色数据
        /// </summary>
        /// <param name="queryInfo">客户端输入的查询条件数据</param>
        /// <returns>符合要求的颜色数据</returns>
        public DataTable FindColorData(string queryInfo)
        {
            DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                // Db must be set before the query so that FindColorData runs on the db this helper
                // supplies.
                DAL.Db = db;
                dt = DAL.FindColorData(queryInfo);
            });
            return dt;
        }

        /// <summary>
        /// 根据客户端输入查询条件获取符合条件的尺码数据
        /// </summary>
        /// <param name="queryInfo">客户端输入的查询条件数据</param>
        /// <returns>符合要求的尺码数据</returns>
        public DataTable FindSizeData(string queryInfo)
        {
            DataTable dt = new DataTable();
            CreateDbHelper(db =>
            {
                // As in FindColorData, the DAL is bound to this helper's db before the size query
                // runs, and queryInfo is passed through unchanged.
                DAL.Db = db;
                dt = DAL.FindSizeData(queryInfo);
            });
            return dt;
        }

        /// <summary>
        /// 属性组是否能够删除
        /// </summary>
        /// <param name="model">属性组数据</param>
        /// <returns>是否能够删除</returns>
        public bool CheckDeleteData(AttributeGroupModel model)
        {
            // Starts false and becomes true only when DAL.CheckDeleteData returns true inside the
            // callback.
            bool deletable = false;
            
            CreateDbHelper(db =>
            {
                var productDAL = new PtypeAttributeDAL(db);
                deletable = DAL.CheckDeleteData( model);
            });
            
            return deletable;
        }

        /// <summary>
        /// 获取组合信息
        /// </summary>
        /// <param name="pptGroupID">属性组ID</param>
        /// <returns>组合关系</returns>
        public DataTable getGoodsDetail(int pptGroupID)
        {
            DataTable dt=new DataTable();
            CreateDbHelper(db => {
                DAL.Db = db;
                dt=DAL.getGoodsDetail(pptGroupID);
            });
            return dt;
        }

        /// <summary>
        /// 保存组合关系
        /// </summary>
        /// <param name="pptGroupID">属性组ID</param>
        public void SaveGoodsRelationship(int pptGroupID)
        {
            CreateDbHelper(db =>
            {
                // Nothing is returned or reported, so the DAL call is the whole operation.
                DAL.Db = db;
                DAL.SaveGoodsRelationship(pptGroupID);
            });
        }
    }
}
