/*
 * Holds the saved layout of one grid column for an ElyID. Equality and hashing use only ElyID,
 * GridID and ColumnField, so two records for the same column compare equal whatever their order,
 * width or visibility.
 */
using D9.Interface.Model;

namespace D9.Model.GridConfig
{
    public class OT_GridColumnConfigModel:IModel
    {
        public int  ElyID { get; set; }
        public string GridID { get; set; }
        public string ColumnField { get; set; }
        public int ORDER { get; set; }
        public byte LockedCount { get; set; }
        public int ColumnVisible { get; set; }
        public decimal ColumnsWidth { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is OT_GridColumnConfigModel))
                return false ;

            OT_GridColumnConfigModel tmp = obj as OT_GridColumnConfigModel;

            return tmp.GridID == this.GridID && this.ColumnField == tmp.ColumnField && this.ElyID==tmp.ElyID;
        }
        public override int GetHashCode()
        {
            // Combines the same three keys as Equals, using multiplier 31. A null string adds 0,
            // and unchecked lets the product wrap on overflow instead of throwing.
            unchecked
            {
                int hash = ElyID;
                hash = hash * 31 + (GridID == null ? 0 : GridID.GetHashCode());
                hash = hash * 31 + (ColumnField == null ? 0 : ColumnField.GetHashCode());
                return hash;
            }
        }
    
    }
}
