/*
 * Describes one column for data import by field, name, caption and maximum length.
 */
namespace D9.Model.BaseInfo
{
    public class ImportColumnModel
    {
        public string DataField{ get; set; }
        public string DataName{ get; set; }
        public string Caption{ get; set; }
        public int MaxLength{ get; set; }
    }
}
