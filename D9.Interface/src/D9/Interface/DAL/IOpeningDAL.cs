using System.Data;
using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.Interface.DAL
{
    /// <summary>
    /// 开账助手数据访问
    /// </summary>
    /// <typeparam name="Tmodel">数据模型</typeparam>
    public interface IOpeningDAL<Tmodel> : IDataContext
    {
        /// <summary>
        /// 查询
        /// </summary>
        DataTable GetData(IHashObject param);

        /// <summary>
        /// 保存
        /// </summary>
        IResultData SaveData(Tmodel model);

        /// <summary>
        /// 查询统计
        /// </summary>
        IHashObject GetSum(IHashObject param);

        /// <summary>
        /// 是否开账
        /// </summary>
        bool IsOpenAccount();
    }
}
