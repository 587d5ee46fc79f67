using System.Data;
using D9.DAL.Login;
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

        /// <summary>
        /// 当前操作员的权限 (what he may grant)
        /// </summary>
        public IHashObjectList GetUserLimit(int userID)
        {
            IHashObjectList data = null;
            CreateDbHelper(db => { data = new LoginDAL(db).GetOperLimit(userID); });
            return data;
        }

        /// <summary>
        /// 当前操作员的扩展权限
        /// </summary>
        public IHashObjectList GetUserExtLimit(int userID)
        {
            IHashObjectList data = null;
            CreateDbHelper(db => { data = DAL.GetUserExtLimit(userID); });
            return data;
        }

        /// <summary>
        /// 其他功能权限
        /// </summary>
        public DataTable GetOtherGrid(int roleID, string grid) => LimitGrid("UP_SS_QueryRoleOtherGrid", roleID, grid);

        /// <summary>
        /// 基础资料其他功能权限
        /// </summary>
        public DataTable GetBaseGrid(int roleID, string grid) => LimitGrid("UP_SS_QueryRoleBaseGrid", roleID, grid);

        /// <summary>
        /// 基础档案权限
        /// </summary>
        public DataTable GetBaseInfoGrid(int roleID, string grid) => LimitGrid("UP_SS_QueryRoleBaseInfoGrid", roleID, grid);

        /// <summary>
        /// 分类档案权限
        /// </summary>
        public DataTable GetBaseClaseGrid(int roleID, string grid) => LimitGrid("UP_SS_QueryRoleBaseClassGrid", roleID, grid);

        /// <summary>
        /// 业务单据权限
        /// </summary>
        public DataTable GetBillGrid(int roleID, string grid) => LimitGrid("UP_SS_QueryRoleBillGrid", roleID, grid);

        /// <summary>
        /// 报表权限
        /// </summary>
        public DataTable GetReportGrid(int roleID, string grid) => LimitGrid("UP_SS_QueryRoleReportGrid", roleID, grid);

        /// <summary>
        /// 扩展单据权限
        /// </summary>
        public DataTable GetExtBillGrid(int roleID) => LimitGrid("UP_SS_QueryRoleExtBillGrid", roleID, null);

        /// <summary>
        /// 扩展报表权限
        /// </summary>
        public DataTable GetExtReportGrid(int roleID) => LimitGrid("UP_SS_QueryRoleExtReportGrid", roleID, null);

        /// <summary>
        /// 扩展其他功能权限
        /// </summary>
        public DataTable GetExtOtherGrid(int roleID) => LimitGrid("UP_SS_QueryRoleExtOtherGrid", roleID, null);

        private DataTable LimitGrid(string procedureName, int roleID, string grid)
        {
            DataTable data = null;
            CreateDbHelper(db => { data = DAL.GetLimitGrid(procedureName, roleID, grid); });
            return data;
        }

        /// <summary>
        /// 查询配置权限 (业务草稿, 经营历程)
        /// </summary>
        public DataTable GetCfgLimit(int roleID)
        {
            DataTable data = null;
            CreateDbHelper(db => { data = DAL.GetCfgLimit(roleID); });
            return data;
        }

        /// <summary>
        /// 保存角色权限
        /// </summary>
        public bool UpDatalimit(IHashObject obj)
        {
            return ResultOf.Run(this, () => DAL.SaveLimit(obj)).IsSuccess;
        }
    }
}
