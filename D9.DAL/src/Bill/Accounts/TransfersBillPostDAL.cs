/*
 * Saves a transfer bill: the header first, which gives a new bill its BillNo, and then its account
 * detail rows.
 */
using D9.Model.Bill.Accounts;

namespace D9.DAL.Bill.Accounts
{
    /// <summary>
    /// 转款单的保存：表头（账户、手续费）、账户明细
    /// </summary>
    public class TransfersBillPostDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(TransfersBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveTransfersBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(TransfersBillModel bill)
        {
            // Detail rows depend on the BillNo set by BillIndexSave, so this runs second.
            SaveBillDetails("UP_PD_SaveTransfersDetail", bill);
        }
    }
}
