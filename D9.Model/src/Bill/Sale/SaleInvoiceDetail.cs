/*
 * Carries the same fields as SaleInvoiceBillDetail and adds SellDID, InvoiceQty and a GoodsMsg
 * string. Numbers start at zero and strings start empty.
 */
namespace D9.Model.Bill.Sale
{
    public class SaleInvoiceDetail : MoneyBillDetail
    {
        public int SellBillNo;
        public int SellDID;
        public decimal InvoiceQty;
        public decimal InvoiceTotal;
        public decimal TaxRate;
        public decimal Tax;
        public string GoodsMsg = string.Empty;
        public string Remark = string.Empty;  
    }
}
