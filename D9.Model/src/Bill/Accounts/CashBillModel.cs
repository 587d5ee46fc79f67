/*
 * Is a header whose FinanceName defaults to the literal 现金. Its MulAccount list starts empty, so
 * callers can add BillAccount entries without creating it first.
 */
using System.Collections.Generic;

namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：现金转账单
    /// 创建时间：2014-01-04
    /// </summary>
    public class CashBillModel : BillModel<CashBillDetail>
    {
        public int FinanceID = default(int);

        public string FinanceName = "现金";

        public decimal Total = default(decimal);

        public List<BillAccount> MulAccount = new List<BillAccount>();

        public int IsAccounts = default(int);
    }
}
