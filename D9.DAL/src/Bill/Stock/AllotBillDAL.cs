/*
 * Saves a same-price transfer bill in three steps: header, then details, then serials. Each step
 * passes what the step before filled in on the bill, namely BillNo and then each row's DID.
 */
using D9.Model.Bill.Stock;

namespace D9.DAL.Bill.Stock
{
    /// <summary>
    /// 同价调拨单（PD_AllotBill / PD_AllotDetail）的保存：表头、明细、序列号
    /// </summary>
    public class AllotBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(AllotBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveAllotBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(AllotBillModel bill)
        {
            SaveBillDetails("UP_PD_SaveAllotDetail", bill);
        }

        /// <summary>
        /// 保存明细行上的序列号（明细已取得 DID）：序列号随商品从调出仓库调出
        /// </summary>
        public void SerialSave(AllotBillModel bill)
        {
            foreach (AllotBillDetail detail in bill.Details)
            {
                // The serials are recorded against the row's OutWhsID, the warehouse the goods
                // leave, rather than a single WhsID.
                SaveSerials("UP_PD_SaveAllotSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.OutWhsID, detail.Serials);
            }
        }
    }
}
