/*
 * Describes one column in an XML import configuration: field, caption, type, optional length,
 * required and user-defined flags, and an RC string that defaults to empty.
 */
namespace D9.ImportOCX.Model
{
    public class XMLColumn
    {
        public string DataField { get; set; }

        public string Caption { get; set; }

        public string DataType{ get; set; }

        public int? MaxLength{ get; set; }

        public bool IsMustInput { get; set; }

        public bool IsUserDefine { get; set; }

        public string RC { get; set; } = "";
    }
}
