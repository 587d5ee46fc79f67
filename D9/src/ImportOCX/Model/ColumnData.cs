/*
 * Holds one column's import settings: field name, caption, length limit, message, data type, regex
 * and several integer flags.
 */
namespace D9.ImportOCX.Model
{
    public class ColumnData
    {
        public string DataField { get; set; }

        public string Caption { get; set; }

        public int MaxLength { get; set; }

        public string Message { get; set; }

        public string DataType { get; set; }

        public int NotEmpty { get; set; }

        public int Negative { get; set; }

        public int Unique { get; set; }

        public string Regex { get; set; }
        public int PrimaryKeys { get; set; }
    }
}
