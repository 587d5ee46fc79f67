/*
 * Pages over a DataTable taken from ImportDataCache rather than from the database: DoQuery looks
 * up the cached table by the ImportCacheId of the query parameters.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using D9.BLL;
using D9.ImportOCX.Model;

namespace D9.ImportOCX.ExcelService
{
    [Serializable]
    public class ImportPagerDataSource : DbPagerDataSource<ImportDataPageParams>
    {
        public ImportPagerDataSource(ImportDataPageParams queryParams)
            : base(SessionManager.ConnectionString)
        {

        }

        protected override DataTable DoQuery(DbHelper dbHelper)
        {
            var dt = ImportDataCache.GetData(queryParams.ImportCacheId);
            // A table with no rows, whether cached or missing, is returned as a new empty
            // DataTable.
            if (dt.Rows.Count == 0)
            {
                return new DataTable();
            }
            var header = dt.Clone();
            return dt;
        }
    }
}
