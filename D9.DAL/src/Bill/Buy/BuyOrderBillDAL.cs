using D9.Model.Bill;

namespace D9.DAL.Bill.Buy
{
    /// <summary>
    /// 采购订货单（PD_PchOrdBill / PD_PchOrdDetail）的保存和确认生效
    /// </summary>
    public class BuyOrderBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(BuyOrderBillModel bill)
        {
            SaveBillIndex("UP_PD_SavePchOrdBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(BuyOrderBillModel bill)
        {
            SaveBillDetails("UP_PD_SavePchOrdDetail", bill);
        }

        /// <summary>
        /// 确认生效：按单据编号改写订单的草稿状态
        /// </summary>
        /// <param name="billCode">单据编号</param>
        /// <param name="isDraft">草稿状态，0 为已生效</param>
        public void UpdateConfirmStatus(string billCode, int isDraft)
        {
            Db.AddParameter("@IsDraft", isDraft);
            Db.AddParameter("@BillCode", billCode);
            Db.ExecuteNonQuerySQL("UPDATE PD_PchOrdBill SET IsDraft = @IsDraft WHERE BillCode = @BillCode");
        }
    }
}
