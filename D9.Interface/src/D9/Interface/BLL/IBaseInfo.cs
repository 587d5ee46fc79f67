using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.Interface.BLL
{
    /// <summary>
    /// 基础资料
    /// </summary>
    /// <typeparam name="Tmodel">数据模型</typeparam>
    public interface IBaseInfo<Tmodel> : IAction<Tmodel>
    {
        /// <summary>
        /// 停用(0)或启用(1)
        /// </summary>
        IResultData IsOperability<T>(int isEnable, T OperaData);

        /// <summary>
        /// 分页参数源
        /// </summary>
        SpPagerDataSource PageDataSource<T>(T _params);

        /// <summary>
        /// 树节点的下级数据，放在 Data
        /// </summary>
        IResultData QueryTypeChildData(IHashObject data);
    }
}
