/*
 * Contract for a tag that exposes a parameterless Compile step.
 */
namespace Galbenia.Web.Script {
    public interface ICompilableTag {
        void Compile();
    }
}
