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
    }
}
