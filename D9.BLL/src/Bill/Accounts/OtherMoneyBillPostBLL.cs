/*
 * Fills in the BillPost steps for other-income bills and also serves a settlement-list query. A
 * private OtherMoneyBillPostDAL writes the index, the details and the optional account split rows
 * on the base class's Db. The checks add a trading-unit check, a per-detail income-item check and
 * a receiving-account check, each after the base check passes.
 */
using System.Data;
using Galbenia.Web.Script;
using D9.DAL.Bill.Accounts;
using D9.Interface.Model;
using D9.Model.Bill.Accounts;

namespace D9.BLL.Bill.Accounts
{
    /// <summary>
    /// 其它收入单的保存过账（过账管理按单据类型名 OtherMoneyBill 取得）
    /// </summary>
    [StructureMap.Pluggable("OtherMoneyBill")]
    public class OtherMoneyBillPostBLL : BillPost<OtherMoneyBillModel, OtherMoneyBillDetail>
    {
        private OtherMoneyBillPostDAL dal = new OtherMoneyBillPostDAL();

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
            // Built from the first detail only: FinanceName X and ElyName Y give 其它收入【X】等：Y.
            return string.Format("其它收入【{0}】等：{1}", bill.Details[0].FinanceName, bill.ElyName);
        }

        protected override bool CheckBillIndex()
        {
            if (!base.CheckBillIndex())
                return false;
            CheckBtype(bill.BTypeID, 0);
            return true;
        }

        protected override bool CheckDetails()
        {
            if (!base.CheckDetails())
                return false;
            foreach (OtherMoneyBillDetail item in bill.Details)
            {
                CheckBillFinance(item.FinanceID, "收入项目", item.FinanceName);
            }
            return true;
        }

        protected override bool CheckBillEnd()
        {
            if (!base.CheckBillEnd())
                return false;
            CheckBillEndFinance(bill.FinanceID, "收款账户");
            return true;
        }

        /// <summary>
        /// 收款单或付款单的结算列表，Data 为列表的行
        /// </summary>
        public IResultData QueryPayRecList(IHashObject param)
        {
            DataTable table = null;
            CreateDbHelper(db =>
            {
                // The shared dal is re-pointed at this call's connection, because outside a save
                // its Db is whatever SetDbHelper last set, if anything.
                dal.Db = db;
                table = dal.QueryPayRecList(param);
            });
            // Always reports success; this method does not catch an exception from the query.
            return new ResultData { Data = table, IsSuccess = true };
        }
    }
}
