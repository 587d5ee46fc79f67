/*
 * Manages roles: paged lists, add, edit, delete and copy, the permission grids read by stored
 * procedure name, and data permissions per data type (1 warehouses, 2 counterparties, 3 finance
 * items). Each DAL call runs inside CreateDbHelper's database scope. Writes go through
 * ResultOf.Run, and the bool methods reduce that result to IsSuccess. Data permissions combine a
 * right type per role and data type (0 none, 1 partial, 2 all) with the rows and categories chosen
 * in a tree, so partial rights are saved with SaveData_BI and whole rights with SaveRight_BI.
 */
using System;
using System.Data;
using D9.DAL.BaseInfo.ProduceInfo;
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
            // The pager source calls QueryList back with its own parameter object for each page
            // request.
            return new TypeSpPagerSource(_params, new QueryTypeFun<IResultData>(QueryList));
        }

        private IResultData QueryList(IHashObject _params)
        {
            // ResultOf.Data wraps the list in a successful result; a DAL exception is not caught
            // here.
            return ResultOf.Data(this, () => DAL.GetList(_params));
        }

        /// <summary>
        /// 增加
        /// </summary>
        public IResultData Add(RoleModel model)
        {
            // Add and Update share DAL.Save and differ only in this reset, so any RoleID the
            // caller sent is not passed on when adding.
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
            return CreateDbHelper(() => DAL.GetMembers(roleID));
        }

        /// <summary>
        /// 授予角色全部仓库 (type 1) 或往来单位 (type 2) 的权限
        /// </summary>
        public bool AllData(int roleID, int type)
        {
            // The type chooses the data kind as in the summary; only success or failure reaches
            // the caller.
            return ResultOf.Run(this, () => DAL.SaveAllDataLimit(roleID, type)).IsSuccess;
        }

        /// <summary>
        /// 授予角色所选的仓库或往来单位 (model.EList)
        /// </summary>
        public bool SaveData(RoleModel model, int type)
        {
            // SaveData and DeleteData call the same DAL method, and the stored procedure name
            // alone decides between granting and revoking.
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
            // LoginDAL is built on the same scope's Task, so it shares this BLL's connection.
            CreateDbHelper(db => { data = new LoginDAL(db).GetOperLimit(userID); });
            return data;
        }

        /// <summary>
        /// 当前操作员的扩展权限
        /// </summary>
        public IHashObjectList GetUserExtLimit(int userID)
        {
            return CreateDbHelper(() => DAL.GetUserExtLimit(userID));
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

        /// <summary>
        /// Every permission grid getter funnels through here; the extension grids pass a null grid
        /// name.
        /// </summary>
        private DataTable LimitGrid(string procedureName, int roleID, string grid)
        {
            return CreateDbHelper(() => DAL.GetLimitGrid(procedureName, roleID, grid));
        }

        /// <summary>
        /// 查询配置权限 (业务草稿, 经营历程)
        /// </summary>
        public DataTable GetCfgLimit(int roleID)
        {
            return CreateDbHelper(() => DAL.GetCfgLimit(roleID));
        }

        /// <summary>
        /// 保存角色权限
        /// </summary>
        public bool UpDatalimit(IHashObject obj)
        {
            return ResultOf.Run(this, () => DAL.SaveLimit(obj)).IsSuccess;
        }

        /// <summary>
        /// 角色的数据权限类型 (RightType_KT, RightType_BT, RightType_F)；角色没有时为 null
        /// </summary>
        public DataRow GetRightType(int roleID)
        {
            // Gives null rather than an empty row when the role has no right-type row.
            return FirstRow(() => DAL.GetRightType(roleID));
        }

        /// <summary>
        /// 当前操作员的数据权限类型，列与 GetRightType 相同
        /// </summary>
        public DataRow GetOperatorRightType()
        {
            // Uses the signed-in operator from the session, so it needs an active session.
            return FirstRow(() => DAL.GetOperatorRightType(SessionManager.UserID));
        }

        /// <summary>
        /// 角色一类数据 (type 1 仓库, 2 往来单位, 3 财务项目) 的权限类型：0 无, 1 部分, 2 全部
        /// </summary>
        public int GetRightType_BI(int roleID, int type)
        {
            DataRow row = GetRightType(roleID);
            // The type picks the column: 1 gives RightType_KT, 2 RightType_BT, 3 RightType_F; a
            // type outside 1 to 3 throws IndexOutOfRangeException, and a missing row gives 0.
            return row == null ? 0 : Convert.ToInt32(row[RightTypeColumns[type - 1]]);
        }

        /// <summary>
        /// The order must match the type numbering that GetRightType_BI uses, since the index is
        /// type minus one.
        /// </summary>
        private static readonly string[] RightTypeColumns = { "RightType_KT", "RightType_BT", "RightType_F" };

        /// <summary>
        /// 保存部分权限：半选的分类 (modelHC)、全选的分类 (modelT) 和所选的行 (model)
        /// </summary>
        public bool SaveData_BI(RoleModel modelHC, RoleModel modelT, RoleModel model, int rightType, int roleID, int type)
        {
            return ResultOf.Run(this, () => DAL.SavePartDataLimit(modelHC, modelT, model, rightType, roleID, type)).IsSuccess;
        }

        /// <summary>
        /// 保存权限类型（全部或无权限时不用逐项选择）
        /// </summary>
        public bool SaveRight_BI(int rightType, int roleID, int type)
        {
            return ResultOf.Run(this, () => DAL.SaveRightType(rightType, roleID, type)).IsSuccess;
        }

        /// <summary>
        /// 角色该类数据没有已选的行
        /// </summary>
        public bool IsNULL_0_BI(int roleID, int type)
        {
            // Queries the database through GetInitData_BI and checks only whether any row came
            // back.
            return GetInitData_BI(roleID, type).Rows.Count == 0;
        }

        /// <summary>
        /// 没有选行 (model.EList 为空)
        /// </summary>
        public bool IsNULL_1_BI(RoleModel model, int type)
        {
            // A null model, a null EList and an empty EList all count as nothing chosen.
            return model == null || model.EList == null || model.EList.Count == 0;
        }

        /// <summary>
        /// 既没有选分类也没有选行
        /// </summary>
        public bool IsNULL_2_BI(RoleModel modelT, RoleModel model, int type)
        {
            // True only when neither categories (modelT) nor rows (model) were chosen.
            return IsNULL_1_BI(modelT, type) && IsNULL_1_BI(model, type);
        }

        /// <summary>
        /// 角色该类数据已选的行
        /// </summary>
        public DataTable GetInitData_BI(int roleID, int type)
        {
            return CreateDbHelper(() => DAL.GetDataLimit(roleID, type));
        }

        /// <summary>
        /// 角色该类数据权限树中半选的分类
        /// </summary>
        public DataTable GetHalfCheck_BI(int roleID, int type)
        {
            return CreateDbHelper(() => DAL.GetHalfCheck(roleID, type));
        }

        /// <summary>
        /// 权限树中分类 typeid 的下级分类（带角色的选择状态）
        /// </summary>
        public DataTable GetTreeData_ByID_BI(long typeid, int roleID, int type)
        {
            DataTable data = null;
            CreateDbHelper(db =>
            {
                TreeNodeManageDAL tree = new TreeNodeManageDAL(db);
                int userID = SessionManager.UserID;
                // Type 1 reads the warehouse tree and type 2 the counterparty tree; any other
                // value reads the finance tree. Each call also passes the signed-in operator's id.
                data = type == 1 ? tree.GetData_BI_KT(typeid, roleID, userID)
                    : type == 2 ? tree.GetData_BI_BT(typeid, roleID, userID)
                    : tree.GetData_BI_F(typeid, roleID, userID);
            });
            return data;
        }

        /// <summary>
        /// 分类 typeid 下的行，标出角色已选的
        /// </summary>
        public DataTable GetData_ByID_BI(long typeid, int roleID, int type)
        {
            // The signed-in operator's id goes to the DAL together with the role and type.
            return CreateDbHelper(() => DAL.GetDataLimitByType(typeid, roleID, type, SessionManager.UserID));
        }

        private DataRow FirstRow(Func<DataTable> query)
        {
            DataTable data = CreateDbHelper(query);
            // A null or empty table gives null; otherwise only the first row is used and any later
            // rows are ignored.
            return data == null || data.Rows.Count == 0 ? null : data.Rows[0];
        }
    }
}
