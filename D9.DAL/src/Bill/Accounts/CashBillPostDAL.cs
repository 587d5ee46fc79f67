/*
 * Saves a cash expense bill through three calls on the same model: the header first, which gives a
 * new bill its BillNo, and then the detail rows and the multi-account payments, which both use
 * that BillNo.
 */
using D9.Model.Bill.Accounts;

namespace D9.DAL.Bill.Accounts
{
    /// <summary>
    /// 现金费用单的保存：表头、明细（费用项目）、多账户付款
    /// </summary>
    public class CashBillPostDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(CashBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveCashBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(CashBillModel bill)
        {
            SaveBillDetails("UP_PD_SaveCashDetail", bill);
        }

        /// <summary>
        /// 保存多账户付款
        /// </summary>
        public void BillMulAccountSave(CashBillModel bill)
        {
            // This reads bill.BillNo, so for a new bill it must run after BillIndexSave.
            SaveMulAccounts(bill.BillType, bill.BillNo, bill.MulAccount);
        }
    }
}
