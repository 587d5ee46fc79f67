/*
 * Exposes a data source and the current row's index and data, all typed as Object.
 */
using System;

namespace Galbenia.Web.Script.Content {
    public interface IRowContainer {
        Object DataSource { get; }
        Object CurRowIndex { get; }
        Object CurRowData { get; }
    }
}
