using D9.Model.Bill.Accounts;

namespace D9.DAL.Bill.Accounts
{
    /// <summary>
    /// 一般费用单（MF_FeeRecBill 中 BillTypeID 为 404 的单据）的保存：表头、明细（费用项目）、多账户付款
    /// </summary>
    public class YBFYBillPostDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(YBFYBillModel bill)
        {
            SaveBillIndex("UP_MF_SaveFeeRecBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(YBFYBillModel bill)
        {
            SaveBillDetails("UP_MF_SaveFeeRecDetail", bill);
        }

        /// <summary>
        /// 保存多账户付款
        /// </summary>
        public void BillMulAccountSave(YBFYBillModel bill)
        {
            SaveMulAccounts(bill.BillType, bill.BillNo, bill.MulAccount);
        }
    }
}
