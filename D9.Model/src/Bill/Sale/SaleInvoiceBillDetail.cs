/*
 * Is a money detail row naming a SellBillNo with its InvoiceTotal, TaxRate and Tax; Remark starts
 * empty.
 */
namespace D9.Model.Bill.Sale
{
    public class SaleInvoiceBillDetail : MoneyBillDetail
    {
        public int SellBillNo;
        public decimal InvoiceTotal;
        public decimal TaxRate;
        public decimal Tax;
        public string Remark = string.Empty;  
    }
}
