/*
 * Holds one Dept row as auto-properties. Unlike the field-based models, its strings have no
 * initializer and so start null, while DeptID, ParID, Lvl and SonNum start at zero.
 */
namespace D9.Model.BaseInfo
{
    public class DeptModel : Interface.Model.IModel
    {
        public int DeptID { get; set; }
        public string DeptCode { get; set; }
        public string DeptName { get; set; }
        public string DeptAbbName { get; set; }
        public string Spell { get; set; }
        public string Remark { get; set; }
        public string Path { get; set; }
        public int ParID { get; set; }
        public int Lvl { get; set; }
        public int SonNum { get; set; }
    }
}
