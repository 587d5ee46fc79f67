using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.Interface.BLL
{
    /// <summary>
    /// 开账助手
    /// </summary>
    /// <typeparam name="Tmodel">数据模型</typeparam>
    public interface IOpeningData<Tmodel>
    {
        /// <summary>
        /// 分页参数源
        /// </summary>
        SpPagerDataSource PageDataSource<T>(T _params);

        /// <summary>
        /// 是否开账
        /// </summary>
        /// <returns>true：开账</returns>
        bool IsOpenAccount();

        /// <summary>
        /// 修改
        /// </summary>
        IResultData Modify(Tmodel model);

        /// <summary>
        /// 单据明细
        /// </summary>
        IResultData QueryDetail(IHashObject data);
    }
}
