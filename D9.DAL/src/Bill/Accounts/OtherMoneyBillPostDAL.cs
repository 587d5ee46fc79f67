/*
 * Saves an other-income bill (header, detail rows and multi-account receipts) through the shared
 * bill saving methods. It also returns the settlement list of payment or receipt bills from a
 * procedure.
 */
using System.Data;
using Galbenia.Web.Script;
using D9.Model.Bill.Accounts;

namespace D9.DAL.Bill.Accounts
{
    /// <summary>
    /// 其它收入单的保存；收付款单的结算列表（MF_PayRecList）的查询
    /// </summary>
    public class OtherMoneyBillPostDAL : BillParentDAL
    {
        /// <summary>
        /// 保存表头，新单据取得 BillNo
        /// </summary>
        public void BillIndexSave(OtherMoneyBillModel bill)
        {
            SaveBillIndex("UP_PD_SaveOtherMoneyBill", bill);
        }

        /// <summary>
        /// 保存明细（逐行，取得 DID）
        /// </summary>
        public void BillDetailSave(OtherMoneyBillModel bill)
        {
            SaveBillDetails("UP_PD_SaveOtherMoneyDetail", bill);
        }

        /// <summary>
        /// 保存多账户收款
        /// </summary>
        public void BillMulAccountSave(OtherMoneyBillModel bill)
        {
            // This uses bill.BillNo, so it must follow BillIndexSave when the bill is new.
            SaveMulAccounts(bill.BillType, bill.BillNo, bill.MulAccount);
        }

        /// <summary>
        /// 收款单或付款单的结算列表：页面的参数（isPay、JurID 等）作过程的参数
        /// </summary>
        public DataTable QueryPayRecList(IHashObject param)
        {
            // Every entry of param is handed to the procedure as its parameter set.
            return Db.ExecuteProcedure("UP_PD_QueryPayRecList", param);
        }
    }
}
