/*
 * Saves loss and overflow bills, which share one model, through the LossSpill procedures. The
 * order is header, then details, then serials keyed by each row's DID and WhsID.
 */
using D9.Model.Bill.Stock;

namespace D9.DAL.Bill.Stock
{
    /// <summary>
    /// 报损单、报溢单（PD_LossSpillBill，单据类型分开两种）的保存：表头、明细、序列号
    /// </summary>
    public class MinusStockBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(MinusStockBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveLossSpillBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(MinusStockBillModel bill)
        {
            SaveBillDetails("UP_PD_SaveLossSpillDetail", bill);
        }

        /// <summary>
        /// 保存明细行上的序列号（明细已取得 DID）
        /// </summary>
        public void SerialSave(MinusStockBillModel bill)
        {
            foreach (MinusStockBillDetail detail in bill.Details)
            {
                // The bill's BillType goes with every row's serials, so both kinds share this one
                // procedure.
                SaveSerials("UP_PD_SaveLossSpillSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
            }
        }
    }
}
