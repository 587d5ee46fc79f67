/*
 * Hook given a DbHelper and a loaded DataTable, returning the DataTable to use.
 */
using System.Data;

namespace Galbenia.Web.Script {
    public interface IPagerDataAfterLoad {
        DataTable AfterLoad(DbHelper dbHelper, DataTable table);
    }
}
