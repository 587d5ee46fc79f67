/*
 * Holds one row-level change for logging: what kind of action it was, which table it touched, the
 * record data, and the name and value of its key field. `LogItemCollection` is a plain list type
 * for grouping several such items.
 */
using System.Collections.Generic;
using Galbenia.Web.Script;

namespace Galbenia.Web.ORM.Internal {
    internal class LogItem {
        private LogActionKind actionKind;
        private TableMetadata table;
        private IHashObject record;
        private string keyField;
        private object keyValue;

        public LogActionKind ActionKind {
            get { return this.actionKind; }
            set { this.actionKind = value; }
        }

        public TableMetadata Table {
            get { return this.table; }
            set { this.table = value; }
        }

        public IHashObject Record {
            get { return this.record; }
            set { this.record = value; }
        }

        public string KeyField {
            get { return this.keyField; }
            set { this.keyField = value; }
        }

        public object KeyValue {
            get { return this.keyValue; }
            set { this.keyValue = value; }
        }
    }

    /// <summary>
    /// Adds no members to `List&lt;LogItem&gt;`; it only gives the list a named type.
    /// </summary>
    internal sealed class LogItemCollection : List<LogItem> { }
}
