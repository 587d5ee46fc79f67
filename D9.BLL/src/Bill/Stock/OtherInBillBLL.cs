/*
 * Supplies the other-in hooks of BillPost. Saves go to one InOutWhsBillDAL, the same DAL type that
 * OtherOutBillBLL uses, and SetDbHelper sets its Db. The checks add a counterparty and the
 * warehouse to the base header check, and goods, location and properties for each line.
 */
using D9.DAL.Bill.Stock;
using D9.Model.Bill.Stock;

namespace D9.BLL.Bill.Stock
{
    /// <summary>
    /// 其它入库单的保存过账（过账管理按单据类型名 OtherInBill 取得）
    /// </summary>
    [StructureMap.Pluggable("OtherInBill")]
    public class OtherInBillBLL : BillPost<OtherInBillModel, OtherInBillDetail>
    {
        /// <summary>
        /// This instance belongs to this BLL alone; OtherOutBillBLL creates its own.
        /// </summary>
        private InOutWhsBillDAL dal = new InOutWhsBillDAL();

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
            // BTypeName can be blank here when no counterparty was picked. Details[0] needs at
            // least one line.
            return string.Format("其它入库【{0}】等从【{1}】：{2}",
                bill.Details[0].GoodsName, bill.BTypeName, bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            // A failing base check returns false before the counterparty and warehouse checks run.
            if (!base.CheckBillIndex())
                return false;
            // The counterparty is optional; when one is chosen it must exist.
            CheckBtype(bill.BTypeID, 0);
            CheckKtype(bill.WhsID, 1);
            return true;
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            // Three checks per line; their results are not used, so the method returns true after
            // the loop.
            foreach (OtherInBillDetail item in bill.Details)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
                CheckWhsPt(item.WhsPtID, item.WhsID, item.WhsPtName, 0);
                CheckPPt(item.Ppt1ID, item.Ppt2ID, item.GoodsID, item.GoodsName);
            }
            return true;
        }
    }
}
