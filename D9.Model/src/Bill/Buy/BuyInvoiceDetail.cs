/*
 * Carries the same fields as BuyInvoiceBillDetail and adds PchDID, InvoiceQty and a GoodsMsg
 * string. Numbers start at zero and strings start empty.
 */
namespace D9.Model.Bill.Buy
{
    public class BuyInvoiceDetail : MoneyBillDetail
    {
        public int PchBillNo;
        public int PchDID;
        public decimal InvoiceQty;
        public decimal InvoiceTotal;
        public decimal TaxRate;
        public decimal Tax;
        public string GoodsMsg = string.Empty;
        public string Remark = string.Empty;  
    }
}
