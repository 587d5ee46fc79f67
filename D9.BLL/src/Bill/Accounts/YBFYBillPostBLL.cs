/*
 * Fills in the BillPost steps for general expense bills. A private YBFYBillPostDAL writes the
 * index, the details and, when IsAccounts is 1, the account split rows on the base class's Db. The
 * checks add a trading-unit check, a per-detail expense-item check and a paying-account check.
 */
using D9.DAL.Bill.Accounts;
using D9.Model.Bill.Accounts;

namespace D9.BLL.Bill.Accounts
{
    /// <summary>
    /// 一般费用单的保存过账（过账管理按单据类型名 GeneralBill 取得）
    /// </summary>
    [StructureMap.Pluggable("GeneralBill")]
    public class YBFYBillPostBLL : BillPost<YBFYBillModel, YBFYBillDetail>
    {
        private YBFYBillPostDAL dal = new YBFYBillPostDAL();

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
            // Account split rows are saved only when IsAccounts is 1.
            if (bill.IsAccounts == 1)
            {
                dal.BillMulAccountSave(bill);
            }
        }

        protected override string AutoCreateComment()
        {
            // Named after the first detail only: FinanceName X and ElyName Y give 一般费用【X】等：Y.
            return string.Format("一般费用【{0}】等：{1}", bill.Details[0].FinanceName, bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            if (!base.CheckBillIndex())
                return false;
            // Runs only after the base index check passes; this class passes 0 here, where
            // ARAPBill and PayRecBill pass 1.
            CheckBtype(bill.BTypeID, 0);
            return true;
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            foreach (YBFYBillDetail item in bill.Details)
            {
                CheckBillFinance(item.FinanceID, "费用项目", item.FinanceName);
            }
            return true;
        }

        protected override bool CheckBillEnd()
        {
            if (!base.CheckBillEnd())
                return false;
            CheckBillEndFinance(bill.FinanceID, "付款账户");
            return true;
        }
    }
}
