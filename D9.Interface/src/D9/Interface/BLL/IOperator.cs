using System.Collections;
using Galbenia.Web.Script;
using D9.Interface.Model;

namespace D9.Interface.BLL
{
    /// <summary>
    /// 操作员
    /// </summary>
    public interface IOperator
    {
        /// <summary>
        /// 分页参数源
        /// </summary>
        SpPagerDataSource PageDataSource(IHashObject _params);

        /// <summary>
        /// 保存用户
        /// </summary>
        IResultData AddList(IList objList);

        /// <summary>
        /// 重置密码
        /// </summary>
        IResultData ReSetPassWord(int ElyID);

        /// <summary>
        /// 删除操作员
        /// </summary>
        IResultData Delete(int ElyID);

        /// <summary>
        /// 修改密码
        /// </summary>
        IResultData ModifyPassWord(IHashObject data);
    }
}
