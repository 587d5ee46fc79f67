/*
 * Saves other-in and other-out bills with the same header, detail and serial procedures; the bill
 * type passed with each call tells them apart. Header and detail saves are generic over any
 * BillModel. Serial saving has one overload per model, and both call the same procedure with each
 * row's WhsID and DID, so details must be saved first.
 */
using D9.Model.Bill;
using D9.Model.Bill.Stock;

namespace D9.DAL.Bill.Stock
{
    /// <summary>
    /// 其它入库单、其它出库单（PD_InOutWhsBill / PD_InOutWhsDetail，单据类型分开两种）的保存：表头、明细、序列号
    /// </summary>
    public class InOutWhsBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave<Tdetail>(BillModel<Tdetail> bill) where Tdetail : BillDetail
        {
            SaveBillIndex("UP_PD_SaveInOutWhsBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave<Tdetail>(BillModel<Tdetail> bill) where Tdetail : BillDetail
        {
            SaveBillDetails("UP_PD_SaveInOutWhsDetail", bill);
        }

        /// <summary>
        /// 保存其它入库单明细行上的序列号（明细已取得 DID）
        /// </summary>
        public void SerialSave(OtherInBillModel bill)
        {
            foreach (OtherInBillDetail detail in bill.Details)
            {
                SaveSerials("UP_PD_SaveInOutWhsSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
            }
        }

        /// <summary>
        /// 保存其它出库单明细行上的序列号（明细已取得 DID）
        /// </summary>
        public void SerialSave(OtherOutBillModel bill)
        {
            foreach (OtherOutBillDetail detail in bill.Details)
            {
                // This uses the same procedure as the in-bill overload; only the detail type being
                // iterated differs.
                SaveSerials("UP_PD_SaveInOutWhsSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
            }
        }
    }
}
