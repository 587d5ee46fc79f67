/*
 * Fetches import grid column settings. Each access to the static property builds a new DAL from
 * the session's connection string and database name, and the query runs on the helper the caller
 * passes in.
 */
using Galbenia.Web.Script;
using D9.DAL.GridConfig;
using System.Data;

namespace D9.BLL.GridConfig
{
    public class ImportGridColumnBLL
    {
        static D9.DAL.GridConfig.ImportGridColumnDAL importGridColumnDAL
        {
            get { return new ImportGridColumnDAL(SessionManager.ConnectionString, SessionManager.DBName); }
        }


        /// <summary>
        /// 获取表格配置DataTable
        /// </summary>
        /// <returns></returns>
        public static DataTable GetGridColumnTable(int importtype, DbHelper db)
        {
            return importGridColumnDAL.GetGridColumnTable(importtype, db);

        }
    }
}
