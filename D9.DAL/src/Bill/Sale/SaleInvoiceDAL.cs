/*
 * Binds the invoice base to the Sell kind and hands SaveDetails the invoice's BillDetails as its
 * source-bill rows.
 */
using D9.Model.Bill.Sale;

namespace D9.DAL.Bill.Sale
{
    /// <summary>
    /// 销售发票（MF_SellInvoiceBill / MF_SellInvoiceDetail / MF_SellInvoiceContent）：保存、引入单据的检查、审核
    /// </summary>
    public class SaleInvoiceDAL : InvoiceDAL
    {
        public SaleInvoiceDAL()
            : base("Sell")
        {
        }

        /// <summary>
        /// 保存明细（按商品开票的行）和按单据开票的单据行
        /// </summary>
        public void SaveDetails(SaleInvoiceModel bill)
        {
            SaveDetails(bill, bill.BillDetails);
        }
    }
}
