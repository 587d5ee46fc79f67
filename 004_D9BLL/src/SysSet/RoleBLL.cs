using System.Data;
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
        /// 角色的操作员 (the grid of the role edit page)
        /// </summary>
        public DataTable GetFormData(int roleID)
        {
            DataTable data = null;
            CreateDbHelper(db => { data = DAL.GetMembers(roleID); });
            return data;
        }

        /// <summary>
        /// 授予角色全部仓库 (type 1) 或往来单位 (type 2) 的权限
        /// </summary>
        public bool AllData(int roleID, int type)
        {
            return ResultOf.Run(this, () => DAL.SaveAllDataLimit(roleID, type)).IsSuccess;
        }

        /// <summary>
        /// 授予角色所选的仓库或往来单位 (model.EList)
        /// </summary>
        public bool SaveData(RoleModel model, int type)
        {
            return ResultOf.Run(this, () => DAL.SaveDataLimit("UP_SS_SaveRoleDataLimit", model, type)).IsSuccess;
        }

        /// <summary>
        /// 取消角色所选的仓库或往来单位 (model.EList)
        /// </summary>
        public bool DeleteData(RoleModel model, int type)
        {
            return ResultOf.Run(this, () => DAL.SaveDataLimit("UP_SS_DeleteRoleDataLimit", model, type)).IsSuccess;
        }
    }
}
