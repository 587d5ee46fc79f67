/*
 * Contract that expands one column described by a ColumnExpandInfo.
 */
namespace Galbenia.Web.Script {
    public interface IPagerDataColumnExpand {
        void ExpandColumn(ColumnExpandInfo info);
    }
}
