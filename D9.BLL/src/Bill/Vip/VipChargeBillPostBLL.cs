/*
 * Posts VIP card charge bills through BillPost, registered under the key "VipChargeBill". One DAL
 * whose Db is set in SetDbHelper saves the header and details. It also saves multi-account rows,
 * but only when IsAccounts is 1. Beyond the base checks, validation adds only a finance-account
 * check at the end.
 */
using D9.Model.Bill.Vip;
using D9.DAL.Bill.Vip;

namespace D9.BLL.Bill.Vip
{
    [StructureMap.Pluggable("VipChargeBill")]
    public class VipChargeBillPostBLL : BillPost<VipChargeBillModel,VipChargeBillDetail>
    {
        private VipChargeBillPostDAL dal = new VipChargeBillPostDAL();

        protected override void SetDbHelper()
        {
            dal.Db = this.Db;
        }

        protected override void BillIndexSave()
        {
            dal.BillIndexSave(bill);
        }

        protected override void BillDetailSave()
        {
            dal.BillDetailSave(bill);
        }

        protected override void BillMulAccountSave()
        {
            // Any IsAccounts value other than 1 skips the multi-account save.
            if (bill.IsAccounts == 1)
            {
                dal.BillMulAccountSave(bill);
            }
        }

        protected override string AutoCreateComment()
        {
            // Assumes Details is non-empty and names only the first card number.
            return string.Format("会员卡【{0}】等充值：{1}", bill.Details[0].VipCardNO, bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            if (!base.CheckBillIndex())
            {
                return false;
            }
            
            return true;
        }

        protected override bool CheckDetails()
        {
           
            // Details are accepted as they are, without calling base.CheckDetails.
            return true;
        }

        protected override bool CheckBillEnd()
        {
            if (!base.CheckBillEnd())
            {
                return false;
            }
            // Its result is ignored, so the method returns true whenever the base end check
            // passes.
            this.CheckBillEndFinance(bill.FinanceID, "收款账户");
            return true;
        }

    }
}
