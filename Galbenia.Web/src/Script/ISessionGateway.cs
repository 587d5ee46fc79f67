/*
 * Session-like contract with a string-keyed read/write indexer and an Abandon method.
 */
namespace Galbenia.Web.Script {
    public interface ISessionGateway {
        object this[string name] {set; get;}
        void Abandon();
    }
}
