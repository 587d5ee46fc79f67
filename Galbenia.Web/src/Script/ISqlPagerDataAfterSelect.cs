/*
 * Hook given a DbHelper, SqlPagerParams and the selected IHashObjectList.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Script {
    public interface ISqlPagerDataAfterSelect {
        void AfterSelect(DbHelper dbHelper, SqlPagerParams pagerParams, IHashObjectList list);
    }
}
