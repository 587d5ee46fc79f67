/*
 * Is a header typed on BuyInvoiceDetail rows that also keeps a BillDetails list of
 * BuyInvoiceBillDetail, created empty. InvoiceCode and BTypeName start empty.
 */
using System.Collections.Generic;

namespace D9.Model.Bill.Buy
{
    public class BuyInvoiceModel : BillModel<BuyInvoiceDetail>
    {
        public int BTypeID;
        public string BTypeName = string.Empty;
        public int InvoiceType;
        public int InvoiceMode;
        public string InvoiceCode = string.Empty;
        public decimal InvoiceTotal;
        public decimal TaxTotal;
        public List<BuyInvoiceBillDetail> BillDetails = new List<BuyInvoiceBillDetail>();
    }
}
