/*
 * Saves a stock count bill through the BillParentDAL helpers and reads the book quantity that a
 * count line is compared against. GetStockQty sums stock detail quantities for one goods item,
 * warehouse, location and pair of property ids. It can optionally be narrowed to one batch. The
 * second constructor hands a Task to the base class.
 */
using Galbenia.Task;
using D9.Model.Bill.Stock;

namespace D9.DAL.Bill.Stock
{
    /// <summary>
    /// 商品盘点单的保存（表头、明细、序列号）和盘点商品的账面库存（PD_GoodsStock / PD_GoodsStock_Detail）
    /// </summary>
    public class StockCheckBillDAL : BillParentDAL
    {
        /// <summary>
        /// 一个商品在仓库、货位、属性（选了批次时还有批号）上的账面库存数量：库存明细的数量之和，没有库存时为 0
        /// </summary>
        private const string StockQtySql = @"SELECT ISNULL(SUM(d.Qty), 0) FROM dbo.PD_GoodsStock_Detail d INNER JOIN dbo.PD_GoodsStock s ON s.StockID = d.StockID
            WHERE d.GoodsID = @GoodsID AND s.WhsID = @WhsID AND d.WhsPtID = @WhsPtID AND d.Ppt1ID = @Ppt1ID AND d.Ppt2ID = @Ppt2ID
            AND (@IsSelectBatch = 0 OR d.BatchNumber = @BatchNumber)";

        public StockCheckBillDAL()
        {
        }

        public StockCheckBillDAL(Task db)
            : base(db)
        {
        }

        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(StockCheckBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveStockCheckBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(StockCheckBillModel bill)
        {
            SaveBillDetails("UP_PD_SaveStockCheckDetail", bill);
        }

        /// <summary>
        /// 保存明细行上的序列号（明细已取得 DID）
        /// </summary>
        public void SerialSave(StockCheckBillModel bill)
        {
            foreach (StockCheckBillDetail detail in bill.Details)
            {
                SaveSerials("UP_PD_SaveStockCheckSerial", bill.BillType, bill.BillNo, detail.DID, detail.GoodsID, detail.WhsID, detail.Serials);
            }
        }

        /// <summary>
        /// 账面库存数量
        /// </summary>
        public decimal GetStockQty(int goodsID, int whsID, int whsPtID, int ppt1ID, int ppt2ID, bool isSelectBatch, string batchNumber)
        {
            Db.AddParameter("@GoodsID", goodsID);
            Db.AddParameter("@WhsID", whsID);
            Db.AddParameter("@WhsPtID", whsPtID);
            Db.AddParameter("@Ppt1ID", ppt1ID);
            Db.AddParameter("@Ppt2ID", ppt2ID);
            // When isSelectBatch is false, @IsSelectBatch = 0 makes the batch test true for every
            // row, so all batches are summed.
            Db.AddParameter("@IsSelectBatch", isSelectBatch ? 1 : 0);
            // A null batch number is sent as an empty string, so the parameter always has a value.
            Db.AddParameter("@BatchNumber", batchNumber ?? string.Empty);
            object qty = Db.ExecuteScalerSQL(StockQtySql);
            // ISNULL already yields 0 when no rows match, and a null or DBNull scalar is also
            // mapped to 0. For example, detail rows of 3 and 5 give 8.
            return qty == null || qty is System.DBNull ? 0 : System.Convert.ToDecimal(qty);
        }
    }
}
