/*
 * Supplies the loss-report hooks of BillPost. Header, detail and serial saves go to one
 * MinusStockBillDAL, whose Db SetDbHelper sets. The checks add the single warehouse to the base
 * header check, and goods, location and properties for each line. PlusStockBillBLL inherits all of
 * this and replaces only the comment text.
 */
using D9.DAL.Bill.Stock;
using D9.Model.Bill.Stock;

namespace D9.BLL.Bill.Stock
{
    /// <summary>
    /// 报损单的保存过账（过账管理按单据类型名 MinusStockBill 取得）；盘点处理以 PostForOS 在它的事务中过账
    /// 盘点差异生成的报损单。报溢单（PlusStockBillBLL）是同一种保存。
    /// </summary>
    [StructureMap.Pluggable("MinusStockBill")]
    public class MinusStockBillBLL : BillPost<MinusStockBillModel, MinusStockBillDetail>
    {
        /// <summary>
        /// Private, yet the inherited save hooks use it for PlusStockBillBLL as well, so changes
        /// here affect both bill types.
        /// </summary>
        private MinusStockBillDAL dal = new MinusStockBillDAL();

        protected override void SetDbHelper()
        {
            dal.Db = Db;
        }

        protected override void BillIndexSave()
        {
            dal.BillIndexSave(bill);
        }

        protected override void BillDetailSave()
        {
            dal.BillDetailSave(bill);
        }

        protected override void BillSerialSave()
        {
            dal.SerialSave(bill);
        }

        protected override string AutoCreateComment()
        {
            // Needs at least one line. Goods A entered by clerk C gives 报损【A】等：C.
            return string.Format("报损【{0}】等：{1}", bill.Details[0].GoodsName, bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            if (!base.CheckBillIndex())
                return false;
            CheckKtype(bill.WhsID, 1);
            return true;
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            // Each line's location is checked against the line's own WhsID, which this loop does
            // not compare with the header WhsID.
            foreach (MinusStockBillDetail item in bill.Details)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
                CheckWhsPt(item.WhsPtID, item.WhsID, item.WhsPtName, 0);
                CheckPPt(item.Ppt1ID, item.Ppt2ID, item.GoodsID, item.GoodsName);
            }
            return true;
        }
    }
}
