/*
 * Adds the chosen employees as operators on one connection. Along with the list, the DAL receives
 * the current user count and the DogVerification.DogTryOut flag, and its result is returned
 * unchanged.
 */
using System.Collections;
using D9.DAL.BaseInfo.TCSelector;
using D9.Interface.Model;

namespace D9.BLL.BaseInfo.TCSelector
{
    /// <summary>
    /// 业务员（操作员）选择
    /// </summary>
    [AutoCreateDAL]
    public class TCOperatorBLL : BLLParent<TCOperatorDAL, IModel>
    {
        /// <summary>
        /// 把选中的职员加为操作员，操作员总数不能超过账套授权的用户数（试用版的提示不同）
        /// </summary>
        public IResultData AddList(IList objList)
        {
            IResultData result = null;
            CreateDbHelper(db =>
            {
                result = DAL.AddList(objList, DAL.GetUserCount(), DogVerification.DogTryOut);
            });
            return result;
        }
    }
}
