/*
 * Saves purchase bills by binding their procedure names to the save helpers in BillParentDAL.
 * BillIndexSave must run first to set bill.BillNo, and BillDetailSave must run before SerialSave
 * so each line has its DID.
 */
using D9.Model.Bill.Buy;

namespace D9.DAL.Bill.Buy
{
    /// <summary>
    /// 采购入库单（PD_PchBill / PD_PchDetail）的保存：表头、明细、序列号、多账户
    /// </summary>
    public class BuyBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(BuyBillModel bill)
        {
            SaveBillIndex("UP_PD_SavePchBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(BuyBillModel bill)
        {
            SaveBillDetails("UP_PD_SavePchDetail", bill);
        }

        /// <summary>
        /// 保存明细行上的序列号（明细已取得 DID）
        /// </summary>
        public void SerialSave(BuyBillModel bill)
        {
            foreach (BuyBillDetail detail in bill.Details)
            {
                // Serials go to the line's DID, GoodsID and WhsID, so they can be saved only after
                // the details.
                SaveSerials("UP_PD_SavePchSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
            }
        }

        /// <summary>
        /// 保存多账户付款
        /// </summary>
        public void BillMulAccountSave(BuyBillModel bill)
        {
            SaveMulAccounts(bill.BillType, bill.BillNo, bill.MulAccount);
        }
    }
}
