/*
 * Supplies the assembly/disassembly hooks of BillPost, with goods leaving in Details and goods
 * entering in DetailsTwo. Saves pass the whole bill to one DismantleBillDAL, whose Db SetDbHelper
 * sets, so the DAL receives both line lists. The checks add both warehouses to the base header
 * check. The same goods, location and property checks then run over Details and then over
 * DetailsTwo.
 */
using D9.DAL.Bill.Stock;
using D9.Model.Bill.Stock;

namespace D9.BLL.Bill.Stock
{
    /// <summary>
    /// 生产拆装单的保存过账（过账管理按单据类型名 AssemblyBill 取得）：出库的商品（Details）和入库的商品（DetailsTwo）
    /// </summary>
    [StructureMap.Pluggable("AssemblyBill")]
    public class DismantleBillBLL : BillPost<DismantleBillModel, DismantleOutDetail>
    {
        private DismantleBillDAL dal = new DismantleBillDAL();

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
            // Uses only the first outgoing line in Details, never DetailsTwo, so Details needs at
            // least one line.
            return string.Format("拆装【{0}】等：{1}", bill.Details[0].GoodsName, bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            if (!base.CheckBillIndex())
                return false;
            CheckKtype(bill.OutWhsID, 1);
            CheckKtype(bill.InWhsID, 1);
            return true;
        }

        protected override bool CheckDetails()
        {
            // A failing base check returns false before either loop runs.
            if (!base.CheckDetails())
                return false;
            foreach (DismantleOutDetail item in bill.Details)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
                CheckWhsPt(item.WhsPtID, item.WhsID, item.WhsPtName, 0);
                CheckPPt(item.Ppt1ID, item.Ppt2ID, item.GoodsID, item.GoodsName);
            }
            // Entering lines get the same three checks, each against the line's own WhsID.
            foreach (DismantleInDetail item in bill.DetailsTwo)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
                CheckWhsPt(item.WhsPtID, item.WhsID, item.WhsPtName, 0);
                CheckPPt(item.Ppt1ID, item.Ppt2ID, item.GoodsID, item.GoodsName);
            }
            return true;
        }
    }
}
