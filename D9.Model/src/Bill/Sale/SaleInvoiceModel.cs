/*
 * Is a header typed on SaleInvoiceDetail rows that also keeps a BillDetails list of
 * SaleInvoiceBillDetail, created empty. InvoiceCode and BTypeName start empty.
 */
using System.Collections.Generic;

namespace D9.Model.Bill.Sale
{
    public class SaleInvoiceModel : BillModel<SaleInvoiceDetail>
    {
        public int BTypeID;
        public string BTypeName = string.Empty;
        public int InvoiceType;
        public int InvoiceMode;
        public string InvoiceCode = string.Empty;
        public decimal InvoiceTotal;
        public decimal TaxTotal;
        public List<SaleInvoiceBillDetail> BillDetails = new List<SaleInvoiceBillDetail>();
    }
}
