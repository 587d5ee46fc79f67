/*
 * Describes an import table: its name, StoreName, filter, primary key names and its ColumnData
 * entries.
 */
using System.Collections.Generic;

namespace D9.ImportOCX.Model
{
    public class XMLTable
    {
        public string Name { get; set; }

        public string StoreName { get; set; }

        public string Filter { get; set; }

        public List<string> PrimaryKeys { get; set; }

        public List<ColumnData> ColumnsData { get; set; }
    }
}
