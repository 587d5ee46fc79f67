/*
 * Names the ID and parent-ID fields used to expand a tree grid, plus the value marking its root.
 */
namespace Galbenia.Web.Script {
    public interface ITreeGridPagerDataSource {
        string ExpandIDField {
            get;
            set;
        }

        string ExpandParentIDField {
            get;
            set;
        }

        object ExpandRootValue {
            get;
            set;
        }
    }
}
