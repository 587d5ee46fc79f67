/*
 * Is a header that ties a BTypeID and a FinanceID to PayRecTotal and Total. FinanceName starts as
 * the literal 现金 while BTypeName starts empty, and MulAccount starts as an empty list.
 */
using System.Collections.Generic;

namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：日常费用报销单
    /// 创建时间：2014-01-05
    /// </summary>
    public class YBFYBillModel : BillModel<YBFYBillDetail>
    {
        public int BTypeID = default(int);

        public string BTypeName = "";

        public int FinanceID = default(int);

        public string FinanceName = "现金";

        public decimal PayRecTotal = default(decimal);

        public decimal Total = default(decimal);
        public List<BillAccount> MulAccount = new List<BillAccount>();

        public int IsAccounts = default(int);
    }
}
