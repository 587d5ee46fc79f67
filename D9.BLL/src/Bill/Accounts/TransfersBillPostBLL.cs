/*
 * Fills in the BillPost steps for transfer bills. A private TransfersBillPostDAL writes the index
 * and details on the base class's Db. The checks add a per-detail account check and, on the bill
 * end, checks of both the main account and the fee account.
 */
using D9.DAL.Bill.Accounts;
using D9.Model.Bill.Accounts;

namespace D9.BLL.Bill.Accounts
{
    /// <summary>
    /// 转款单的保存过账（过账管理按单据类型名 TransfersBill 取得）
    /// </summary>
    [StructureMap.Pluggable("TransfersBill")]
    public class TransfersBillPostBLL : BillPost<TransfersBillModel, TransfersBillDetail>
    {
        private TransfersBillPostDAL dal = new TransfersBillPostDAL();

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

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            foreach (TransfersBillDetail item in bill.Details)
            {
                CheckBillFinance(item.FinanceID, "账户", item.FinanceName);
            }
            return true;
        }

        protected override bool CheckBillEnd()
        {
            if (!base.CheckBillEnd())
                return false;
            CheckBillEndFinance(bill.FinanceID, "账户");
            // The fee account is checked as well as the main account, each under its own caption.
            CheckBillEndFinance(bill.FeeFinanceID, "手续费账户");
            return true;
        }
    }
}
