/*
 * Is an order header over SaleOrderBillDetail rows. DlvDate reads the local clock when the object
 * is constructed, so a fresh order's date is its creation moment.
 */
using System;

namespace D9.Model.Bill
{
    public class SaleOrderBillModel : BillModel<SaleOrderBillDetail>
    {
        public int BTypeID = default(int);

        public string BTypeName = string.Empty;

        public int WhsID = default(int);

        public decimal BillQty = default(decimal);

        public decimal BTDTotal = default(decimal);

        public decimal Total = default(decimal);

        public DateTime DlvDate = DateTime.Now;
    }
}
