/*
 * Hook given a DbHelper, SqlPagerParams and the loaded DataTable.
 */
using System.Data;

namespace Galbenia.Web.Script {
    public interface ISqlPagerDataAfterLoad {
        void AfterLoad(DbHelper dbHelper, SqlPagerParams pagerParams, DataTable table);
    }
}
