/*
 * Fetches the data source by running the stored procedure UP_BD_TCMulAtypeList with the caller's
 * parameters and returns it as a table.
 */
using Galbenia.Web.Script;
using System.Data;

namespace D9.DAL.BaseInfo.TCSelector
{
    public class TCMulAtypeDAL : DALParent
    {
        public TCMulAtypeDAL()
        { }

        /// <summary>
        /// 获取核算项目数据源
        /// </summary>
        public DataTable GetAtypeData(IHashObject param)
        {
            return Db.ExecuteProcedure("UP_BD_TCMulAtypeList", param);
        }
    }
}
