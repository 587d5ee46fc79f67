/*
 * Supplies the transfer-request hooks of BillPost. Header and detail saves go to one
 * AllotApplyBillDAL, whose Db SetDbHelper sets. The checks add the out and in warehouses to the
 * base header check, and goods, both locations and properties for each line. There is no serial or
 * account save override.
 */
using D9.DAL.Bill.Stock;
using D9.Model.Bill.Stock;

namespace D9.BLL.Bill.Stock
{
    /// <summary>
    /// 调拨申请单的保存（过账管理按单据类型名 AllotReqBill 取得）：草稿保存，IsDraft 0 为生效；
    /// 页面的取消生效把它改回草稿
    /// </summary>
    [StructureMap.Pluggable("AllotReqBill")]
    public class AllotApplyBillBLL : BillPost<AllotApplyBillModel, AllotApplyBillDetail>
    {
        private AllotApplyBillDAL dal = new AllotApplyBillDAL();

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

        /// <summary>
        /// Reads Details[0], so at least one line is needed; the target named is the in-warehouse,
        /// not a counterparty.
        /// </summary>
        protected override string AutoCreateComment()
        {
            return string.Format("调拨申请【{0}】等到【{1}】：{2}",
                bill.Details[0].GoodsName, bill.InWhsName, bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            if (!base.CheckBillIndex())
                return false;
            // Both warehouses are checked with the same flag, and nothing here requires them to
            // differ.
            CheckKtype(bill.OutWhsID, 1);
            CheckKtype(bill.InWhsID, 1);
            return true;
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            // Each line is checked against its own out and in warehouse IDs, giving two location
            // checks per line.
            foreach (AllotApplyBillDetail item in bill.Details)
            {
                CheckPtype(item.GoodsID, item.GoodsName);
                CheckWhsPt(item.OutWhsPtID, item.OutWhsID, item.OutWhsPtName, 0);
                CheckWhsPt(item.InWhsPtID, item.InWhsID, item.InWhsPtName, 0);
                CheckPPt(item.Ppt1ID, item.Ppt2ID, item.GoodsID, item.GoodsName);
            }
            return true;
        }
    }
}
