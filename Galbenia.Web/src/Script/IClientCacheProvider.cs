/*
 * Contract with one parameterless method that returns data typed as object.
 */
namespace Galbenia.Web.Script {
    public interface IClientCacheProvider {
        object GetData();
	}
}
