using D9.DAL.SysSet;
using D9.Interface.BLL;
using D9.Interface.Model;
using D9.Model.SysSet;
using Galbenia.Web.Script;

namespace D9.BLL.SysSet
{
    /// <summary>
    /// 角色管理 (registered for IRole&lt;RoleModel&gt; by RegistryBLL)
    /// </summary>
    [AutoCreateDAL]
    public class RoleBLL : BLLParent<RoleDAL, RoleModel>, IRole<RoleModel>
    {
        /// <summary>
        /// 分页参数源 of the role list (type "Role", or "Copy" for the roles other than RoleID)
        /// </summary>
        public SpPagerDataSource PageDataSource<T>(T _params)
        {
            return new TypeSpPagerSource(_params, new QueryTypeFun<IResultData>(QueryList));
        }

        private IResultData QueryList(IHashObject _params)
        {
            return ResultOf.Data(this, () => DAL.GetList(_params));
        }

        /// <summary>
        /// 增加
        /// </summary>
        public IResultData Add(RoleModel model)
        {
            model.RoleID = 0;
            return ResultOf.Run(this, () => DAL.Save(model));
        }

        /// <summary>
        /// 修改
        /// </summary>
        public IResultData Update(RoleModel model)
        {
            return ResultOf.Run(this, () => DAL.Save(model));
        }

        /// <summary>
        /// 删除
        /// </summary>
        public IResultData Delete(RoleModel model)
        {
            return ResultOf.Run(this, () => DAL.Delete(model));
        }

        /// <summary>
        /// 复制
        /// </summary>
        public IResultData Copy(RoleModel model)
        {
            return ResultOf.Run(this, () => DAL.Copy(model));
        }

        /// <summary>
        /// 角色的成员（修改角色时的表格）
        /// </summary>
        public System.Data.DataTable GetFormData(int roleID)
        {
            System.Data.DataTable members = null;
            CreateDbHelper(db => { members = DAL.GetMembers(roleID); });
            return members;
        }
    }
}
