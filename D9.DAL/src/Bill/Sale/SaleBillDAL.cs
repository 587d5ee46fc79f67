/*
 * Saves a sales delivery bill part by part through the BillParentDAL helpers, using the sell
 * procedures. Call BillIndexSave first, because every later call passes bill.BillNo. Call
 * BillDetailSave before SerialSave, which hands SaveSerials each detail's DID.
 */
using D9.Model.Bill;
using D9.Model.Vip;

namespace D9.DAL.Bill.Sale
{
    /// <summary>
    /// 销售出库单（PD_SellBill / PD_SellDetail）的保存：表头、明细、序列号、多账户、会员积分
    /// </summary>
    public class SaleBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(SaleBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveSellBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(SaleBillModel bill)
        {
            SaveBillDetails("UP_PD_SaveSellDetail", bill);
        }

        /// <summary>
        /// 保存明细行上的序列号（明细已取得 DID）
        /// </summary>
        public void SerialSave(SaleBillModel bill)
        {
            foreach (SaleBillDetail detail in bill.Details)
            {
                SaveSerials("UP_PD_SaveSellSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
            }
        }

        /// <summary>
        /// 保存多账户收款
        /// </summary>
        public void BillMulAccountSave(SaleBillModel bill)
        {
            SaveMulAccounts(bill.BillType, bill.BillNo, bill.MulAccount);
        }

        /// <summary>
        /// 保存单据的会员积分记录
        /// </summary>
        public void SaveBillScore(BillScore score, SaleBillModel bill)
        {
            // The score is written against the bill's type, number and date, so this call belongs
            // after the header save.
            SaveBillScore(score, bill.BillType, bill.BillNo, bill.BillDate);
        }
    }
}
