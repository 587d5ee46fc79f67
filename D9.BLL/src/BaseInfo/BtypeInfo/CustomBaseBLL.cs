/*
 * Adds, queries, pages and deletes custom-base records through CustomBaseDAL. None of the methods
 * here calls CreateDbHelper or starts a transaction.
 */
using StructureMap;
using D9.Interface;
using D9.DAL.BaseInfo;
using D9.DAL;
using D9.Interface.Model;
using Galbenia.Web.Script;
using D9.Model.BaseInfo;


namespace D9.BLL.BaseInfo.BtypeInfo
{
    /// <summary>
    /// 自定义属性BLL
    /// </summary>
    [PluggableAttribute("CustomBaseBLL")]
    [AutoCreateDAL]
    public class CustomBaseBLL : BaseInfoParent<CustomBaseDAL, CustomBaseModel>
    {
        public CustomBaseBLL()
        { }


        #region 业务操作
        /// <summary>
        /// 增加
        /// </summary>
        public override void Add(CustomBaseModel model, ref IResultData result)
        {
            // result is passed by value, so SaveData can change the caller's object but cannot
            // replace it. Delete, by contrast, swaps in the object the DAL returns.
            DAL.SaveData(model, result);
        }



        /// <summary>
        /// 查询
        /// </summary>
        public override void QueryData<T>(T queryFilter, ref IResultData result)
        {
            // A filter that is not a HashObject becomes null before it reaches GetData.
            HashObject ht = queryFilter as HashObject;
            result.Data = DAL.GetData(ht); ;
        }
        /// <summary>
        /// 分页操作
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="_params"></param>
        /// <returns></returns>
        public override SpPagerDataSource PageDataSource<T>(T _params)
        {
            // The double cast throws InvalidCastException for a non-null _params that is not an
            // IHashObject.
            return new TypeSpPagerSource((IHashObject)(object)_params, QueryData<IHashObject>);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="model"></param>
        /// <param name="result"></param>
        public override void Delete(CustomBaseModel model, ref IResultData result)
        {
            result = DAL.Delete(model);
        }
        #endregion
    }
}
