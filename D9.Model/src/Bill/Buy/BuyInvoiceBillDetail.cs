/*
 * Is a money detail row naming a PchBillNo with its InvoiceTotal, TaxRate and Tax; only Remark has
 * an initializer.
 */
namespace D9.Model.Bill.Buy
{
    public class BuyInvoiceBillDetail : MoneyBillDetail
    {
        public int PchBillNo;
        public decimal InvoiceTotal;
        public decimal TaxRate;
        public decimal Tax;
        public string Remark = string.Empty;  
    }
}
