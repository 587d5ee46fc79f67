/*
 * Saves a member card charge bill's header, details and multi-account receipt, with no serials.
 * BillIndexSave comes first, because the detail and account calls pass bill.BillNo.
 */
using D9.Model.Bill.Vip;

namespace D9.DAL.Bill.Vip
{
    /// <summary>
    /// 会员卡充值单（VS_VipChargeBill / VS_VipChargeDetail）的保存
    /// </summary>
    public class VipChargeBillPostDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(VipChargeBillModel bill)
        {
            SaveBillIndex("UP_VS_SaveVipChargeBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(VipChargeBillModel bill)
        {
            SaveBillDetails("UP_VS_SaveVipChargeDetail", bill);
        }

        /// <summary>
        /// 保存多账户收款
        /// </summary>
        public void BillMulAccountSave(VipChargeBillModel bill)
        {
            // The account rows are keyed by the bill's type and number.
            SaveMulAccounts(bill.BillType, bill.BillNo, bill.MulAccount);
        }
    }
}
