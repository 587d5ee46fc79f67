/*
 * Handles purchase invoices on top of InvoiceDAL, built with the "Pch" prefix. SaveDetails passes
 * both the goods lines and the bill lines to the base save. The two check methods run one check
 * procedure per line through CheckResult and return the first failing result. When every line
 * passes, including when there are no lines, they return Passed().
 */
using D9.Interface.Model;
using D9.Model.Bill.Buy;

namespace D9.DAL.Bill.Buy
{
    /// <summary>
    /// 进货发票（MF_PchInvoiceBill / MF_PchInvoiceDetail / MF_PchInvoiceContent）：保存、引入单据的检查、审核
    /// </summary>
    public class BuyInvoiceDAL : InvoiceDAL
    {
        public BuyInvoiceDAL()
            : base("Pch")
        {
        }

        /// <summary>
        /// 保存明细（按商品开票的行）和按单据开票的单据行
        /// </summary>
        public void SaveDetails(BuyInvoiceModel bill)
        {
            // This calls the InvoiceDAL overload, which also takes the per-bill lines, so one call
            // saves both kinds of line.
            SaveDetails(bill, bill.BillDetails);
        }

        /// <summary>
        /// 按商品开票：逐行检查开票数量、金额不超过进货明细未开票的部分
        /// </summary>
        public IResultData CheckDetails(BuyInvoiceModel bill)
        {
            foreach (BuyInvoiceDetail detail in bill.Details)
            {
                // The parameters are queued again for each line, because each CheckResult call
                // runs the procedure once with its own parameter set.
                Db.AddParameter("@BillNo", bill.BillNo);
                Db.AddParameter("@PchBillNo", detail.PchBillNo);
                Db.AddParameter("@PchDID", detail.PchDID);
                Db.AddParameter("@InvoiceQty", detail.InvoiceQty);
                Db.AddParameter("@InvoiceTotal", detail.InvoiceTotal);
                IResultData result = CheckResult("UP_MF_CheckPchInvoiceDetail");
                // The first failing line ends the check, and later lines are not checked.
                if (!result.IsSuccess)
                {
                    return result;
                }
            }
            // This is reached only when every line passed, or when Details is empty.
            return Passed();
        }

        /// <summary>
        /// 按单据开票：逐张检查开票金额不超过进货单未开票的金额
        /// </summary>
        public IResultData CheckBillDetails(BuyInvoiceModel bill)
        {
            foreach (BuyInvoiceBillDetail detail in bill.BillDetails)
            {
                Db.AddParameter("@BillNo", bill.BillNo);
                Db.AddParameter("@PchBillNo", detail.PchBillNo);
                Db.AddParameter("@InvoiceTotal", detail.InvoiceTotal);
                // Each source bill is checked against the amount still uninvoiced on it, and the
                // first failure is returned.
                IResultData result = CheckResult("UP_MF_CheckPchInvoiceBillDetail");
                if (!result.IsSuccess)
                {
                    return result;
                }
            }
            return Passed();
        }
    }
}
