/*
 * Reads the department tree for display, either only enabled departments or all of them. Both are
 * ordered by Path, so parents come before their children. GetPath builds one department's path
 * through BaseInfoSql.GetTreePath.
 */
namespace D9.DAL.BaseInfo.Dept
{
    using System.Data;

    /// <summary>
    /// 部门树（BD_Dept 的 deptID、parID、deptName）
    /// </summary>
    public class TreeManageDAL : DALParent
    {
        /// <summary>
        /// deptName shows both name and code, for example Sales[01]. The text that callers append
        /// after FROM must start with a space.
        /// </summary>
        private const string TreeSql = "SELECT DeptID AS deptID,ParID AS parID,DeptName+'['+DeptCode+']' AS deptName,Lvl,Path FROM dbo.BD_Dept";

        /// <summary>
        /// 启用的部门
        /// </summary>
        public DataTable GetData()
        {
            return Db.ExecuteSQL(TreeSql + " WHERE Stt=1 ORDER BY Path");
        }

        /// <summary>
        /// 全部部门（含停用的）
        /// </summary>
        public DataTable GetAllData()
        {
            return Db.ExecuteSQL(TreeSql + " ORDER BY Path");
        }

        /// <summary>
        /// 部门的路径
        /// </summary>
        public string GetPath(int deptID)
        {
            return BaseInfoSql.GetTreePath(Db, "BD_Dept", "DeptID", "DeptName", "DeptCode", deptID);
        }
    }
}
