/*
 * Pairs a table name with its list of XMLColumn definitions.
 */
using System.Collections.Generic;

namespace D9.ImportOCX.Model
{
    public class XMLConfig
    {
        public string TableName{ get; set; }

        public List<XMLColumn> TableColumn { get; set; }
    }
}
