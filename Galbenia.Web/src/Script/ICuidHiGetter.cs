/*
 * Contract that returns an unsigned 64-bit value for a given site ID string.
 */
namespace Galbenia.Web.Script {
	public interface ICuidHiGetter {
        ulong GetHi(string siteId);
	}
}
