/*
 * Extends ICustomView with row-level add, modify, delete, command and render operations on
 * IHashObject row data, plus paged updates.
 */
using System;

namespace Galbenia.Web.Script.Content {
    public interface IListView: ICustomView {
        void AddRow(IHashObject rowData);
        void ModifyRow(IHashObject rowData);
        void DeleteRow(Object keyValue, IHashObject otherParams);
        /// <summary>
        /// Writes list rows and pager to separate writers and hands back a pager summary through
        /// the out parameter.
        /// </summary>
        void UpdatePage(HtmlTextWriter listViewWriter, HtmlTextWriter pagerWriter, IHashObject queryParams, int pageIndex, out object pagerDataSummary);
        void ExecuteRowCommand(object keyValue, string command, IHashObject rowData);
        void RenderRow(HtmlTextWriter writer, IHashObject rowData);
        bool HasPager {
            get;
        }
    }
}
