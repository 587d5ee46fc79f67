using System.Data;
using Galbenia.Task;

namespace D9.DAL.Menu
{
    /// <summary>
    /// 菜单数据: the rows of dbo.SS_WebMenu that an operator may open.
    /// </summary>
    public class MenuDAL : DALParent
    {
        public MenuDAL(Task db)
            : base(db)
        {
        }

        #region sql
        /// <summary>
        /// The eleven columns of the menu table in its order; ExtBLL adds add-on rows by position
        /// and adds PageType and ExtName itself.
        /// </summary>
        private const string menuColumns = "MenuID, MenuName, Caption, ParID, Lvl, OrderID, IsRoot, HotKey, Stt, WebURL, IsGroup";

        private const string queryMenuForAdminSql = "SELECT " + menuColumns + " FROM dbo.SS_WebMenu WHERE Stt = 1 ORDER BY MenuID, OrderID";

        /// <summary>
        /// Leaves whose view right (a JurID ending in 10) one of the user's active roles holds,
        /// with their active ancestors, so that no root stands without a leaf under it.
        /// </summary>
        private const string queryMenuForUserSql = @";WITH data AS (SELECT sj.JurID FROM dbo.SS_Role_Jur sj INNER JOIN dbo.SS_Oper_Role so ON sj.RoleID = so.RoleID
                                                                  WHERE so.OperID = @UserID AND so.Stt = 1 AND sj.opp = 1 GROUP BY sj.JurID),
                                                       Leaves AS (SELECT DISTINCT menu.MenuID, menu.ParID FROM dbo.SS_WebMenu menu
                                                                  INNER JOIN dbo.SS_Jurisdiction jur ON menu.MenuID = jur.MenuID
                                                                  INNER JOIN data d ON d.JurID = jur.JurID
                                                                  WHERE d.JurID LIKE '%10' AND menu.Stt = 1 AND menu.IsRoot = 0),
                                                       Tree AS (SELECT MenuID, ParID FROM Leaves
                                                                UNION ALL
                                                                SELECT par.MenuID, par.ParID FROM dbo.SS_WebMenu par INNER JOIN Tree t ON par.MenuID = t.ParID
                                                                WHERE par.Stt = 1 AND par.IsRoot = 1)
                                                  SELECT " + menuColumns + @" FROM dbo.SS_WebMenu WHERE MenuID IN (SELECT MenuID FROM Tree) ORDER BY MenuID, OrderID";
        #endregion

        /// <summary>
        /// 获取用户的菜单: every active menu for the administrator (user 1), else the menus the
        /// user's roles may view.
        /// </summary>
        public DataTable GetData(int userId)
        {
            if (userId == 1)
            {
                return Db.ExecuteSQL(queryMenuForAdminSql);
            }
            Db.AddParameter("@UserID", userId);
            return Db.ExecuteSQL(queryMenuForUserSql);
        }
    }
}
