using System.Collections;
using System.Data;
using D9.Interface.Model;
using D9.Model.SysSet;
using Galbenia.Web.Script;

namespace D9.DAL.SysSet
{
    /// <summary>
    /// 角色: the roles themselves are kept by the UP_SS_*Role procedures (the code names no role
    /// table); an operator's role is its SS_Oper_Role row (one role per operator), a role's rights
    /// its SS_Role_Jur and SS_Role_Jur_Ext rows.
    /// </summary>
    public class RoleDAL : DALParent
    {
        /// <summary>
        /// 角色列表; param's type is "Role" (all roles) or "Copy" (the roles other than RoleID).
        /// </summary>
        public DataTable GetList(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_SS_QueryRoleList", param);
        }

        /// <summary>
        /// 保存角色 (a new one when RoleID is 0) and make the operators of EList (ElyID) its
        /// members, each leaving its former role.
        /// </summary>
        public IResultData Save(RoleModel model)
        {
            IResultData result = SaveTransaction.Run(Db, delegate
            {
                IHashObject output;
                Db.AddParameter("@RoleName", model.RoleName);
                Db.AddParameter("@DESCRIBE", model.DESCRIBE ?? string.Empty);
                Db.AddParameter("@Stt", model.Stt);
                Db.AddOutputParameter("@RoleID", model.RoleID);
                Db.ExecuteProcedureAndOutputParameter("UP_SS_SaveRole", out output);
                model.RoleID = System.Convert.ToInt32(output["@RoleID"]);
                SaveMembers(model.RoleID, model.EList);
            }, "角色保存失败，请重试！");
            if (result.IsSuccess)
            {
                result.Data = model.RoleID;
            }
            return result;
        }

        /// <summary>
        /// 角色的成员 (ElyID, ElyCode, ElyName), the operators that SaveMembers made members of it.
        /// </summary>
        public DataTable GetMembers(int roleID)
        {
            Db.AddParameter("@RoleID", roleID);
            return Db.ExecuteSQL(@"SELECT e.ElyID, e.ElyCode, e.ElyName FROM SS_Oper_Role r
                                   INNER JOIN dbo.BD_Employee e ON e.ElyID = r.OperID
                                   WHERE r.RoleID = @RoleID ORDER BY e.ElyCode");
        }

        private void SaveMembers(int roleID, IList members)
        {
            if (members == null)
            {
                return;
            }
            foreach (object item in members)
            {
                IHashObject member = item as IHashObject;
                if (member == null)
                {
                    continue;
                }
                Db.AddParameter("@OperID", member.GetValue<int>("ElyID", 0));
                Db.AddParameter("@RoleID", roleID);
                Db.ExecuteNonQuerySQL("DELETE FROM SS_Oper_Role WHERE OperID = @OperID INSERT INTO SS_Oper_Role(OperID, RoleID) VALUES(@OperID, @RoleID)");
            }
        }

        /// <summary>
        /// 删除角色 with its rights; a role that operators still hold is refused.
        /// </summary>
        public IResultData Delete(RoleModel model)
        {
            Db.AddParameter("@RoleID", model.RoleID);
            if (Db.SelectFirstRow("SELECT TOP 1 1 AS Flag FROM SS_Oper_Role WHERE RoleID = @RoleID") != null)
            {
                IResultData refused = new ResultData();
                refused.IsSuccess = false;
                refused.CustomData = "该角色下还有操作员，不能删除";
                return refused;
            }
            return SaveTransaction.Run(Db, delegate
            {
                Db.AddParameter("@RoleID", model.RoleID);
                Db.ExecuteNonQuerySQL("DELETE FROM SS_Role_Jur WHERE RoleID = @RoleID DELETE FROM SS_Role_Jur_Ext WHERE RoleID = @RoleID");
                Db.AddParameter("@RoleID", model.RoleID);
                Db.ExecuteNonQueryProcedure("UP_SS_DeleteRole");
            }, "角色删除失败，请重试！");
        }

        /// <summary>
        /// 复制角色权限, with the chosen role's values as the procedure's parameters.
        /// </summary>
        public IResultData Copy(RoleModel model)
        {
            return SaveTransaction.Run(Db, delegate
            {
                Db.AddParameter("@RoleID", model.RoleID);
                Db.AddParameter("@RoleName", model.RoleName ?? string.Empty);
                Db.AddParameter("@type", model.type ?? string.Empty);
                Db.ExecuteNonQueryProcedure("UP_SS_CopyRole");
            }, "角色权限复制失败，请重试！");
        }

        /// <summary>
        /// 角色的数据权限 (type 1 仓库, 2 往来单位): all of them (UP_SS_SaveRoleAllDataLimit).
        /// </summary>
        public IResultData SaveAllDataLimit(int roleID, int type)
        {
            return SaveTransaction.Run(Db, delegate
            {
                Db.AddParameter("@RoleID", roleID);
                Db.AddParameter("@Type", type);
                Db.ExecuteNonQueryProcedure("UP_SS_SaveRoleAllDataLimit");
            }, "权限保存失败，请重试！");
        }

        /// <summary>
        /// 角色的数据权限: each chosen row of model.EList is given to (procedureName
        /// UP_SS_SaveRoleDataLimit) or taken from (UP_SS_DeleteRoleDataLimit) the role, with the
        /// row's own values, the role and the type; in one transaction.
        /// </summary>
        public IResultData SaveDataLimit(string procedureName, RoleModel model, int type)
        {
            return SaveTransaction.Run(Db, delegate
            {
                SaveRows(procedureName, model, model.RoleID, type);
            }, "权限保存失败，请重试！");
        }

        private void SaveRows(string procedureName, RoleModel model, int roleID, int type)
        {
            if (model == null || model.EList == null)
            {
                return;
            }
            foreach (object item in model.EList)
            {
                IHashObject row = item as IHashObject;
                if (row == null)
                {
                    continue;
                }
                row["RoleID"] = roleID;
                row["Type"] = type;
                Db.ExecuteProcedure(procedureName, row);
            }
        }

        /// <summary>
        /// 角色的数据权限类型 (RightType_KT 仓库, RightType_BT 往来单位, RightType_F 财务项目:
        /// 0 无, 1 部分, 2 全部)
        /// </summary>
        public DataTable GetRightType(int roleID)
        {
            Db.AddParameter("@RoleID", roleID);
            return Db.ExecuteProcedure("UP_SS_QueryRoleRightType");
        }

        /// <summary>
        /// 操作员（他的角色）的数据权限类型，列与 GetRightType 相同
        /// </summary>
        public DataTable GetOperatorRightType(int userID)
        {
            Db.AddParameter("@OperatorID", userID);
            return Db.ExecuteProcedure("UP_SS_QueryOperatorRightType");
        }

        /// <summary>
        /// 保存角色一类数据 (type 1 仓库, 2 往来单位, 3 财务项目) 的权限类型
        /// </summary>
        public IResultData SaveRightType(int rightType, int roleID, int type)
        {
            return SaveTransaction.Run(Db, delegate
            {
                SaveRightTypeRow(rightType, roleID, type);
            }, "权限保存失败，请重试！");
        }

        private void SaveRightTypeRow(int rightType, int roleID, int type)
        {
            Db.AddParameter("@RoleID", roleID);
            Db.AddParameter("@Type", type);
            Db.AddParameter("@RightType", rightType);
            Db.ExecuteNonQueryProcedure("UP_SS_SaveRoleRightType");
        }

        /// <summary>
        /// 部分权限：保存权限类型，清除角色该类数据原有的选择，再保存半选的分类 (halfChecked)、
        /// 全选的分类 (checkedTypes) 和所选的行 (items)，在一个事务中
        /// </summary>
        public IResultData SavePartDataLimit(RoleModel halfChecked, RoleModel checkedTypes, RoleModel items, int rightType, int roleID, int type)
        {
            return SaveTransaction.Run(Db, delegate
            {
                SaveRightTypeRow(rightType, roleID, type);
                Db.AddParameter("@RoleID", roleID);
                Db.AddParameter("@Type", type);
                Db.ExecuteNonQueryProcedure("UP_SS_ClearRoleDataLimit");
                SaveRows("UP_SS_SaveRoleHalfCheck", halfChecked, roleID, type);
                SaveRows("UP_SS_SaveRoleTypeLimit", checkedTypes, roleID, type);
                SaveRows("UP_SS_SaveRoleDataLimit", items, roleID, type);
            }, "权限保存失败，请重试！");
        }

        /// <summary>
        /// 角色一类数据已选的行
        /// </summary>
        public DataTable GetDataLimit(int roleID, int type)
        {
            return RoleTypeQuery("UP_SS_QueryRoleDataLimit", roleID, type);
        }

        /// <summary>
        /// 角色一类数据权限树中半选的分类
        /// </summary>
        public DataTable GetHalfCheck(int roleID, int type)
        {
            return RoleTypeQuery("UP_SS_QueryRoleHalfCheck", roleID, type);
        }

        private DataTable RoleTypeQuery(string procedureName, int roleID, int type)
        {
            Db.AddParameter("@RoleID", roleID);
            Db.AddParameter("@Type", type);
            return Db.ExecuteProcedure(procedureName);
        }

        /// <summary>
        /// 分类 typeID 下操作员可授予的行，标出角色已选的
        /// </summary>
        public DataTable GetDataLimitByType(long typeID, int roleID, int type, int userID)
        {
            Db.AddParameter("@TypeID", typeID);
            Db.AddParameter("@OperatorID", userID);
            return RoleTypeQuery("UP_SS_QueryRoleDataLimitByType", roleID, type);
        }

        /// <summary>
        /// 操作员的扩展权限 (add-on rights of his active roles, SS_Role_Jur_Ext with opp 1)
        /// </summary>
        public IHashObjectList GetUserExtLimit(int userID)
        {
            Db.AddParameter("@UserID", userID);
            return Db.Select(@"SELECT DISTINCT rj.JurID AS jurID FROM dbo.SS_Role_Jur_Ext rj
                               INNER JOIN dbo.SS_Oper_Role so ON rj.RoleID = so.RoleID
                               WHERE so.OperID = @UserID AND so.Stt = 1 AND rj.opp = 1");
        }

        /// <summary>
        /// 角色的一组权限 (a grid of the user limit page): procedureName (UP_SS_QueryRole*Grid)
        /// with the role and the grid's right group (the first three digits of its JurIDs; empty
        /// for the add-on grids).
        /// </summary>
        public DataTable GetLimitGrid(string procedureName, int roleID, string grid)
        {
            Db.AddParameter("@RoleID", roleID);
            if (grid != null)
            {
                Db.AddParameter("@GridID", grid);
            }
            return Db.ExecuteProcedure(procedureName);
        }

        /// <summary>
        /// 角色的查询配置权限 (CfgID 4001 业务草稿, 4002 经营历程 with their CfgValue)
        /// </summary>
        public DataTable GetCfgLimit(int roleID)
        {
            Db.AddParameter("@RoleID", roleID);
            return Db.ExecuteProcedure("UP_SS_QueryRoleCfgLimit");
        }

        /// <summary>
        /// 保存角色权限: the page's values go to UP_SS_SaveRoleLimit (it takes the ones it declares).
        /// </summary>
        public IResultData SaveLimit(IHashObject data)
        {
            return SaveTransaction.Run(Db, delegate
            {
                Db.ExecuteProcedure("UP_SS_SaveRoleLimit", data);
            }, "权限保存失败，请重试！");
        }
    }
}
