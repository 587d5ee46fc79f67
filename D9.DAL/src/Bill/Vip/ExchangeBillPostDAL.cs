/*
 * Saves a points exchange bill using the other-out bill model but its own Exchange procedures. The
 * order is header, then details, then serials per row with its DID and WhsID.
 */
using D9.Model.Bill.Stock;

namespace D9.DAL.Bill.Vip
{
    /// <summary>
    /// 积分兑换单（会员卡积分兑换商品出库，模型为其它出库单的）的保存：表头、明细、序列号
    /// </summary>
    public class ExchangeBillPostDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(OtherOutBillModel bill)
        {
            // This takes the same model that InOutWhsBillDAL accepts for other-out bills; only the
            // procedure names differ.
            SaveBillIndex("UP_PD_SaveExchangeBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(OtherOutBillModel bill)
        {
            SaveBillDetails("UP_PD_SaveExchangeDetail", bill);
        }

        /// <summary>
        /// 保存明细行上的序列号（明细已取得 DID）
        /// </summary>
        public void SerialSave(OtherOutBillModel bill)
        {
            foreach (OtherOutBillDetail detail in bill.Details)
            {
                SaveSerials("UP_PD_SaveExchangeSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
            }
        }
    }
}
