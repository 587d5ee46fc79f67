/*
 * Is a header with BTypeID, FinanceID, PayRecTotal and Total, all zero by default, plus an
 * IsAccounts int. Its MulAccount list is created empty with each object, so it is never null on a
 * fresh instance.
 */
using System.Collections.Generic;

namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：其它费用单
    /// 创建时间：2014-01-05
    /// </summary>
    public class OtherMoneyBillModel : BillModel<OtherMoneyBillDetail>
    {
        public int BTypeID = default(int);

        public int FinanceID = default(int);

        public decimal PayRecTotal = default(decimal);

        public decimal Total = default(decimal);

        public List<BillAccount> MulAccount = new List<BillAccount>();

        public int IsAccounts = default(int);
    }
}
