/*
 * Contract that adds cell-merge items to a CellMergeItemCollection passed in.
 */
namespace Galbenia.Web.Script {
    public interface IPagerDataCellMerge {
        void AddCellMergeItems(CellMergeItemCollection items);
    }
}
