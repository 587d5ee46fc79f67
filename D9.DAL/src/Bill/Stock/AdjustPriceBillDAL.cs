/*
 * Saves a price adjustment bill's header, details and serials through the BillParentDAL helpers,
 * and reads one warehouse's abnormal stock through a procedure. Serials follow details because
 * SerialSave passes each row's DID. GetAbnormalStock does not depend on any saved bill.
 */
using System.Data;
using D9.Model.Bill;

namespace D9.DAL.Bill.Stock
{
    /// <summary>
    /// 调价单（AdjustPriceBill）的保存：表头、明细、序列号，过程按它的加载过程 UP_PD_AdjustPriceBill 命名；
    /// 仓库的异常库存
    /// </summary>
    public class AdjustPriceBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(AdjustPriceBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveAdjustPriceBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(AdjustPriceBillModel bill)
        {
            SaveBillDetails("UP_PD_SaveAdjustPriceDetail", bill);
        }

        /// <summary>
        /// 保存明细行上的序列号（明细已取得 DID）
        /// </summary>
        public void SerialSave(AdjustPriceBillModel bill)
        {
            foreach (AdjustPriceBillDetail detail in bill.Details)
            {
                // Serials are tied to the row's WhsID and the DID it got from the detail save.
                SaveSerials("UP_PD_SaveAdjustPriceSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
            }
        }

        /// <summary>
        /// 仓库 whsID 的异常库存（异常调价单的商品行）：每行带商品的三个单位（Unit1-3、Convfactor1-3）和计价数量 BSQty
        /// </summary>
        public DataTable GetAbnormalStock(int whsID)
        {
            Db.AddParameter("@WhsID", whsID);
            // The @WhsID added above is the only parameter this method gives the procedure.
            return Db.ExecuteProcedure("UP_PD_QueryAbnormalStock");
        }
    }
}
