/*
 * Saves purchase return bills by binding their procedure names to the save helpers in
 * BillParentDAL. BillIndexSave must run first, because the other methods use bill.BillNo.
 * SerialSave also needs the DIDs that BillDetailSave stores on each line.
 */
using D9.Model.Bill;

namespace D9.DAL.Bill.Buy
{
    /// <summary>
    /// 采购退货单（PD_PchRetBill / PD_PchRetDetail）的保存：表头、明细、序列号、多账户
    /// </summary>
    public class BuyBackBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(BuyBackBillModel bill)
        {
            SaveBillIndex("UP_PD_SavePchRetBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(BuyBackBillModel bill)
        {
            SaveBillDetails("UP_PD_SavePchRetDetail", bill);
        }

        /// <summary>
        /// 保存明细行上的序列号（明细已取得 DID）
        /// </summary>
        public void SerialSave(BuyBackBillModel bill)
        {
            foreach (BuyBackBillDetail detail in bill.Details)
            {
                // Each detail's serials are saved with that line's DID, goods and warehouse. The
                // DID is valid only after BillDetailSave has run.
                SaveSerials("UP_PD_SavePchRetSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
            }
        }

        /// <summary>
        /// 保存多账户收款
        /// </summary>
        public void BillMulAccountSave(BuyBackBillModel bill)
        {
            // The bill's existing account lines are replaced by bill.MulAccount.
            SaveMulAccounts(bill.BillType, bill.BillNo, bill.MulAccount);
        }
    }
}
