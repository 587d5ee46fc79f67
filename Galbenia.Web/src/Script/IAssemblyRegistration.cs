/*
 * Contract with one parameterless Register method for implementers to perform their registration.
 */
namespace Galbenia.Web.Script {
    public interface IAssemblyRegistration {
        void Register();
    }
}
