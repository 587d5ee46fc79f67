/*
 * Saves and posts a price-change transfer bill. The base BillPost drives the sequence and calls
 * these overrides: first the header and detail checks, then writing the header, detail and serial
 * rows. Every write goes through one DAL that works on the base class's database helper.
 */
using D9.DAL.Bill.Stock;
using D9.Model.Bill.Stock;

namespace D9.BLL.Bill.Stock
{
    /// <summary>
    /// 变价调拨单的保存过账（过账管理按单据类型名 AllotDifBill 取得）
    /// </summary>
    [StructureMap.Pluggable("AllotDifBill")]
    public class PriceAllotBillBLL : BillPost<PriceAllotBillModel, PriceAllotBillDetail>
    {
        private PriceAllotBillDAL dal = new PriceAllotBillDAL();

        protected override void SetDbHelper()
        {
            // The DAL gets the base's Db, so its writes go through the same database helper as the
            // rest of the posting steps.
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
            // Only the first detail's goods is named, and 等 stands for the rest. The receiving
            // warehouse name and ElyName follow it.
            return string.Format("变价调拨【{0}】等到【{1}】：{2}",
                bill.Details[0].GoodsName, bill.InWhsName, bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            if (!base.CheckBillIndex())
                return false;
            // These run only after the base header check passes, and the source warehouse is
            // checked before the destination.
            CheckKtype(bill.OutWhsID, 1);
            CheckKtype(bill.InWhsID, 1);
            return true;
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            foreach (PriceAllotBillDetail item in bill.Details)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
                // For each row the goods is checked first, then the outgoing and incoming
                // warehouse positions, then the Ppt1/Ppt2 pair.
                CheckWhsPt(item.OutWhsPtID, item.OutWhsID, item.OutWhsPtName, 0);
                CheckWhsPt(item.InWhsPtID, item.InWhsID, item.InWhsPtName, 0);
                CheckPPt(item.Ppt1ID, item.Ppt2ID, item.GoodsID, item.GoodsName);
            }
            return true;
        }
    }
}
