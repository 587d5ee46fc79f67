using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.Interface.BLL
{
    /// <summary>
    /// 系统重建
    /// </summary>
    public interface ISysRebuild
    {
        /// <summary>
        /// 重建
        /// </summary>
        IResultData Rebuild(IHashObject hashObj);
    }
}
