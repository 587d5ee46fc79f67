/*
 * Saves a price-difference transfer bill through the AllotDif procedures: header, then details,
 * then serials keyed by the DID each detail received.
 */
using D9.Model.Bill.Stock;

namespace D9.DAL.Bill.Stock
{
    /// <summary>
    /// 变价调拨单（调拨差异单，AllotDifBill）的保存：表头、明细、序列号
    /// </summary>
    public class PriceAllotBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(PriceAllotBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveAllotDifBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(PriceAllotBillModel bill)
        {
            SaveBillDetails("UP_PD_SaveAllotDifDetail", bill);
        }

        /// <summary>
        /// 保存明细行上的序列号（明细已取得 DID）：序列号随商品从调出仓库调出
        /// </summary>
        public void SerialSave(PriceAllotBillModel bill)
        {
            foreach (PriceAllotBillDetail detail in bill.Details)
            {
                // As with the same-price transfer, serials are recorded against OutWhsID, the
                // warehouse the goods leave.
                SaveSerials("UP_PD_SaveAllotDifSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.OutWhsID, detail.Serials);
            }
        }
    }
}
