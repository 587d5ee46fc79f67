/*
 * Contract through which a pager data source receives a state object.
 */
namespace Galbenia.Web.Script {
    public interface IPagerDataState {
        void SetState(object state);
	}
}
