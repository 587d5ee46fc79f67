/*
 * Business layer for MultPtypeCode records that passes update, delete, query and paging to
 * MultPtypeCodeDAL and adds CopyCode. Update and Delete copy only the success flag and custom data
 * from the DAL result, and PageDataSource reuses QueryData to load page rows.
 */
using Galbenia.Web.Script;
using D9.DAL.BaseInfo.ProduceInfo;
using D9.Interface.Model;
using D9.Model.BaseInfo;
using StructureMap;

namespace D9.BLL.BaseInfo
{
    /// <summary>
    /// 多品牌编码基本类
    /// </summary>
    [Pluggable("MultPtypeCodeBLL")]
    [AutoCreateDAL]
    public class MultPtypeCodeBLL : BaseInfoParent<MultPtypeCodeDAL, MultPtypeCodeModel>
    {
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model">数据类</param>
        /// <param name="result">返回类</param>
        public override void Update(MultPtypeCodeModel model, ref IResultData result)
        {
            // Only IsSuccess and CustomData are taken from SetData's result, so the caller keeps
            // its own result instance.
            IResultData data = DAL.SetData(model);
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
            // A filter that is not a HashObject becomes null through the as cast and is passed to
            // GetData as null.
            HashObject pars = queryFilter as HashObject;
            result.Data = DAL.GetData(pars);
        }

        /// <summary>
        /// 删除方法
        /// </summary>
        /// <param name="model">要删除记录默认数据类</param>
        /// <param name="result">返回值实体类</param>
        public override void Delete(MultPtypeCodeModel model, ref IResultData result)
        {
            IResultData data = DAL.ClearData(model);
            result.IsSuccess = data.IsSuccess;
            result.CustomData = data.CustomData;
        }

        /// <summary>
        /// 获取分页数据源
        /// </summary>
        /// <typeparam name="T">参数类</typeparam>
        /// <param name="_params">参数类</param>
        /// <returns>关于分页数据</returns>
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            // The cast through object throws unless _params is an IHashObject.
            return new TypeSpPagerSource((IHashObject)(object)_params, QueryData<IHashObject>);
        }

        /// <summary>
        /// 复制多编码
        /// </summary>
        /// <param name="btypeID">复制目标ID</param>
        /// <param name="mBtypeID">被复制ID</param>
        /// <returns>是否成功</returns>
        public IResultData CopyCode(int btypeID,string mBtypeID)
        {
            // The lambda captures this container-made instance and replaces it with the DAL's
            // result inside the callback.
            IResultData result = ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper(db =>
            {
                // btypeID and mBtypeID go to the DAL in the order given, one as an int and the
                // other as a string, with no conversion here.
                result = DAL.CopyCode(btypeID,mBtypeID);
            });
            return result;
        }
    }
}
