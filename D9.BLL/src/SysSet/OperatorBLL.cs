using System.Collections;
using Galbenia.Web.Script;
using D9.BLL.BaseInfo.TCSelector;
using D9.Interface.Model;
using D9.Interface.BLL;
using D9.DAL.SysSet;

namespace D9.BLL.SysSet
{
    /// <summary>
    /// 操作员 (registered for IOperator by RegistryBLL)
    /// </summary>
    [AutoCreateDAL]
    public class OperatorBLL : BLLParent<OperatorDAL, IModel>, IOperator
    {
        /// <summary>
        /// 分页参数源 of the operator list
        /// </summary>
        public SpPagerDataSource PageDataSource(IHashObject _params)
        {
            return new TypeSpPagerSource(_params, new QueryTypeFun<IResultData>(QueryList));
        }

        private IResultData QueryList(IHashObject _params)
        {
            return ResultOf.Data(this, () => DAL.GetList());
        }

        /// <summary>
        /// 保存用户: the chosen employees become operators within the account's licensed user count.
        /// </summary>
        public IResultData AddList(IList objList)
        {
            return new TCOperatorBLL().AddList(objList);
        }

        /// <summary>
        /// 重置密码 to the empty password
        /// </summary>
        public IResultData ReSetPassWord(int ElyID)
        {
            return ResultOf.Run(this, () => DAL.ResetPassword(ElyID));
        }

        /// <summary>
        /// 删除操作员
        /// </summary>
        public IResultData Delete(int ElyID)
        {
            return ResultOf.Run(this, () => DAL.Delete(ElyID));
        }

        /// <summary>
        /// 修改密码 of data's ElyID (the logged-in user when none is given) from OldPassWord to
        /// NewPassWord.
        /// </summary>
        public IResultData ModifyPassWord(IHashObject data)
        {
            int elyID = data.GetValue<int>("ElyID", SessionManager.UserID);
            string oldPassword = data.GetValue<string>("OldPassWord", string.Empty);
            string newPassword = data.GetValue<string>("NewPassWord", string.Empty);
            return ResultOf.Run(this, () => DAL.ModifyPassword(elyID, oldPassword, newPassword));
        }
    }
}
