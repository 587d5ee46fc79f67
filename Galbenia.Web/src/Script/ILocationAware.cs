/*
 * Contract for objects that accept a Location through SetLocation.
 */
namespace Galbenia.Web.Script {
	public interface ILocationAware {
        void SetLocation(Location location);
	}
}
