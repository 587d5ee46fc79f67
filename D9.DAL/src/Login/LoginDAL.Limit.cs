using Galbenia.Web.Script;

namespace D9.DAL.Login
{
    /// <summary>
    /// Roles and rights of an operator. A right is a row of SS_Jurisdiction (JurID, MenuID,
    /// JurTypeID) granted to a role in SS_Role_Jur with opp = 1; the operator holds the rights of
    /// his active roles in SS_Oper_Role. Add-on rights stand in the _Ext tables of the same shape.
    /// </summary>
    public partial class LoginDAL : DALParent
    {
        #region sql
        private const string queryOperRoleSql = @"SELECT RoleID FROM dbo.SS_Oper_Role WHERE OperID = @UserID AND Stt = 1";

        /// <summary>
        /// One row per right, under the column names that OperatorLimit reads (jurID, MenuID,
        /// JurTypeID).
        /// </summary>
        private const string queryOperLimitSql = @"SELECT DISTINCT jur.JurID AS jurID, jur.MenuID, jur.JurTypeID
                                                   FROM dbo.SS_Role_Jur rj INNER JOIN dbo.SS_Oper_Role so ON rj.RoleID = so.RoleID
                                                   INNER JOIN dbo.SS_Jurisdiction jur ON rj.JurID = jur.JurID
                                                   WHERE so.OperID = @UserID AND so.Stt = 1 AND rj.opp = 1";

        private const string queryOperLimitExtSql = @" UNION
                                                   SELECT DISTINCT jur.JurID AS jurID, jur.MenuID, jur.JurTypeID
                                                   FROM dbo.SS_Role_Jur_Ext rj INNER JOIN dbo.SS_Oper_Role so ON rj.RoleID = so.RoleID
                                                   INNER JOIN dbo.SS_Jurisdiction_Ext jur ON rj.JurID = jur.JurID
                                                   WHERE so.OperID = @UserID AND so.Stt = 1 AND rj.opp = 1";
        #endregion

        /// <summary>
        /// 操作员的有效角色
        /// </summary>
        public IHashObjectList GetOperRole(int userId)
        {
            Db.AddParameter("@UserID", userId);
            return Db.Select(queryOperRoleSql);
        }

        /// <summary>
        /// 操作员的权限
        /// </summary>
        public IHashObjectList GetOperLimit(int userId)
        {
            Db.AddParameter("@UserID", userId);
            return Db.Select(queryOperLimitSql);
        }

        /// <summary>
        /// 操作员的权限，含扩展权限
        /// </summary>
        public IHashObjectList GetOperLimitWithExt(int userId)
        {
            Db.AddParameter("@UserID", userId);
            return Db.Select(queryOperLimitSql + queryOperLimitExtSql);
        }

        /// <summary>
        /// 查询配置权限: the CfgValue of the operator's roles for the query page of the menu
        /// (4001 业务草稿, 4002 经营历程); 0 when none is set.
        /// </summary>
        public int GetSearchCfgLimit(int userId, int menuId)
        {
            Db.AddParameter("@OperID", userId);
            Db.AddParameter("@CfgID", menuId);
            IHashObjectList rows = Db.ProcedureSelect("UP_SS_QuerySearchCfgLimit");
            if (rows == null || rows.Count == 0)
            {
                return 0;
            }
            return rows[0].GetValue<int>("CfgValue", 0);
        }
    }
}
