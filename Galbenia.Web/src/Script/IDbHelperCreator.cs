/*
 * Factory contract with a single method that returns a DbHelper.
 */
namespace Galbenia.Web.Script {
    public interface IDbHelperCreator {
        DbHelper CreateDbHelper();
    }
}
