using D9.Model.Bill.Stock;

namespace D9.DAL.Bill.Stock
{
    /// <summary>
    /// 调拨申请单（PD_AllotReqBill / PD_AllotReqDetail）的保存：表头、明细
    /// </summary>
    public class AllotApplyBillDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(AllotApplyBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveAllotReqBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(AllotApplyBillModel bill)
        {
            SaveBillDetails("UP_PD_SaveAllotReqDetail", bill);
        }
    }
}
