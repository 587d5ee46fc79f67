/*
 * Holds one column-level change: column name and type, old and new values as text, data type, and
 * the user and time, with LogID linking it to a log entry.
 */
namespace D9.Model.OperationLog
{
    public class OperationLogDetailModel
    {
        public int ID { get; set; }
        public int LogID { get; set; }
        public long BusinessDetailID { get; set; }
        public string ColumnName { get; set; }
        public int ColumnType { get; set; }
        public string ColumnOldValue { get; set; }
        public string ColumnNewValue { get; set; }
        public string ColumnDataType { get; set; }
        public string CreateUser { get; set; }
        public string CreateTime { get; set; }
    }
}
