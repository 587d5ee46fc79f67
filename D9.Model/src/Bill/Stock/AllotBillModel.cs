/*
 * Is a header over AllotBillDetail rows; only InWhsName has an initializer, and the rest start at
 * zero or false.
 */
namespace D9.Model.Bill.Stock
{
    public class AllotBillModel:BillModel<AllotBillDetail>
    {
        public int OutWhsID;
        public int InWhsID;
        public decimal BillQty;
        public decimal Total;
        public bool AllotInspect;
        public string InWhsName = string.Empty;
    }
}
