/*
 * Builds a config ID string from a controller name and a parameters string.
 */
namespace Galbenia.Web.Script.UI {
    public interface IConfigIdCreator {
        string GetId(string controlerName, string paramsString);
    }
}
