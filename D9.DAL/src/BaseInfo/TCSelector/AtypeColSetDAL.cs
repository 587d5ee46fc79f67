/*
 * Lists the enabled leaf finance items under the income root or the expense root, ordered by path.
 */
namespace D9.DAL.BaseInfo.TCSelector
{
    using System.Data;

    /// <summary>
    /// 收入、支出栏目的财务项目：BD_Finance 中路径以收入项目（00002）、支出项目（00003）开头的启用的末级项目
    /// </summary>
    public class AtypeColSetDAL : DALParent
    {
        /// <summary>
        /// 收入项目
        /// </summary>
        public DataTable InAtypeList()
        {
            return ItemList("00002");
        }

        /// <summary>
        /// 支出项目
        /// </summary>
        public DataTable OutAtypeList()
        {
            return ItemList("00003");
        }

        private DataTable ItemList(string rootPath)
        {
            // The trailing % turns LIKE into a prefix match, so every item whose path starts with
            // the root's path is included.
            Db.AddParameter("@RootPath", rootPath + "%");
            return Db.ExecuteSQL("SELECT FinanceID,FinanceName,Path,ParID FROM dbo.BD_Finance WHERE Path LIKE @RootPath AND SonNum=0 AND Stt=1 ORDER BY Path");
        }
    }
}
