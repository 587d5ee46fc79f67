using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.Interface
{
    /// <summary>
    /// 系统参数配制
    /// </summary>
    public interface ISysCfg
    {
        /// <summary>
        /// 查询，参数放在 Data
        /// </summary>
        IResultData Query<T>(T model);

        /// <summary>
        /// 保存
        /// </summary>
        IResultData Update(IHashObject hashObj);

        /// <summary>
        /// 查询省市区
        /// </summary>
        IResultData QueryArea(IHashObject obj);
    }
}
