/*
 * Contract that expands several columns given together as a ColumnExpandInfoList.
 */
namespace Galbenia.Web.Script {
    public interface IPagerDataColumnExpands {
        void ExpandColumns(ColumnExpandInfoList list);
    }
}
