/*
 * Provides the shared business layer for opening-data screens. Each data method makes one DAL call
 * inside the callback it passes to CreateDbHelper, stores the result in a captured local and
 * returns that local. PageDataSource adds the session user ID to the parameters and then hands
 * QueryAll and QuerySum to a TypeSpPagerSource, which uses them as the page query and the summary
 * query. Subclasses pick the DAL and the model through the generic arguments and may override any
 * virtual member.
 */
using Galbenia.Task;
using Galbenia.Web.Script;
using D9.Interface.BLL;
using D9.Interface.DAL;
using D9.Interface.Model;

namespace D9.BLL.OpeningData
{
    /// <summary>
    /// 参数查询
    /// </summary>
    public abstract class OpeningDataParent<Tdal, Tmodel> : BLLParent<Tdal, Tmodel>, D9.Interface.BLL.IOpeningData<Tmodel>
        where Tdal : IOpeningDAL<Tmodel>
        where Tmodel : D9.Interface.Model.IModel
    {
        /// <summary>
        /// 查询
        /// </summary>
        public virtual IResultData QueryAll(IHashObject param)
        {
            IResultData result = StructureMap.ObjectFactory.GetInstance<IResultData>();
            // The DAL result is stored in Data of the object the factory created. If the callback
            // never runs, that object is returned with Data untouched.
            CreateDbHelper((db) =>
             {
                 result.Data = DAL.GetData(param);
             });

            return result;
        }

        /// <summary>
        /// 单据明细
        /// </summary>
        public virtual IResultData QueryDetail(IHashObject data)
        {
            // Writes the session user ID into the caller's hash and returns null. OpeningStockBLL
            // overrides this method to return detail rows.
            data["UserID"] = SessionManager.UserID;

            return null;
        }


        /// <summary>
        /// 分页参数源
        /// </summary>
        public virtual SpPagerDataSource PageDataSource<T>(T _params)
        {
            // The cast targets the concrete HashObject, so a null argument or any other type gives
            // a fresh empty hash. That hash still receives UserID below.
            IHashObject param = _params as HashObject;
            if (param == null) param = new HashObject();

            param["UserID"] = SessionManager.UserID;

            return new TypeSpPagerSource(param, new QueryTypeFun<IResultData>(QueryAll), new QueryTypeFun<IHashObject>(QuerySum));
        }

        /// <summary>
        /// 修改
        /// </summary>
        public virtual IResultData Modify(Tmodel model)
        {
            IResultData result = StructureMap.ObjectFactory.GetInstance<IResultData>();
            CreateDbHelper((db) =>
            {
                // The DAL's result object replaces the one from the factory. The factory instance
                // is returned only when the callback does not assign.
                result = DAL.SaveData(model);
            });
            return result;
        }

        /// <summary>
        /// 查询统计
        /// </summary>
        public virtual IHashObject QuerySum(IHashObject param)
        {
            IHashObject data = new HashObject();
            CreateDbHelper((db) =>
            {
                data = DAL.GetSum(param);
            });
            return data;
        }

        /// <summary>
        /// 是否开账
        /// </summary>
        /// <returns>true：开账</returns>
        public bool IsOpenAccount()
        {
            bool IsOpen = false;
            CreateDbHelper((db) =>
            {
                // Stays false unless the DAL call inside the callback reports the account as open.
                IsOpen = DAL.IsOpenAccount();
            });
            return IsOpen;
        }
    }
}
