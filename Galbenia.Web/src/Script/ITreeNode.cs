/*
 * Tree node contract exposing child nodes and its data for script output.
 */
namespace Galbenia.Web.Script {
    public interface ITreeNode {
        TreeNodeCollection ChildNodes {
            get;
        }
        object GetScriptData();
    }
}
