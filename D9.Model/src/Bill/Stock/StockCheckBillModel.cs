/*
 * Is a header for StockCheckBillDetail rows with a BTypeID, a WhsID, a BillQty and a Total, each
 * starting at zero.
 */
namespace D9.Model.Bill.Stock
{
    public class StockCheckBillModel : BillModel<StockCheckBillDetail>
    {
        public int BTypeID { get; set; }
        public int WhsID { get; set; }
        public decimal BillQty { get; set; }
        public decimal Total { get; set; }
    }
}
