/*
 * Builds a query over SS_MonthProc, adds a bound name filter only when a search text is given, and
 * returns the periods newest first.
 */
using Galbenia.Web.Script;
using System.Data;
using System.Text;

namespace D9.DAL.BaseInfo.TCSelector
{
    /// <summary>
    /// 月结期间选择
    /// </summary>
    public class MonthProcSelectDAL : DALParent
    {
        /// <summary>
        /// 月结期间 (SS_MonthProc), newest first; SearchStr, when given, filters on the name.
        /// </summary>
        public DataTable GetMonthProcData(IHashObject param)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT Period, Name, StartDate, EndDate, [State] FROM SS_MonthProc");
            // A null param, a missing SearchStr or an empty SearchStr all leave the query
            // unfiltered.
            string search = param == null ? string.Empty : param.GetValue<string>("SearchStr", string.Empty);
            if (!string.IsNullOrEmpty(search))
            {
                sql.Append(" WHERE Name LIKE @SearchStr");
                Db.AddLikeParameter("@SearchStr", search);
            }
            // The ORDER BY is appended after the optional WHERE, so the clauses stay in valid
            // order whether or not the filter was added.
            sql.Append(" ORDER BY Period DESC");
            return Db.ExecuteSQL(sql.ToString());
        }
    }
}
