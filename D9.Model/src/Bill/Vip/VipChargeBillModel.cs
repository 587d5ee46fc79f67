/*
 * Is a header over VipChargeBillDetail rows with Privilege, Total, PayRecTotal, a FinanceID and an
 * IsAccounts int. Its MulAccount list starts empty.
 */
using System.Collections.Generic;
using D9.Model.Bill.Accounts;

namespace D9.Model.Bill.Vip
{
    public class VipChargeBillModel : BillModel<VipChargeBillDetail>
    {
        public decimal Privilege = default(decimal);

        public decimal Total = default(decimal);

        public decimal PayRecTotal = default(decimal);

        public int FinanceID = default(int);

        public List<BillAccount> MulAccount = new List<BillAccount>();

        public int IsAccounts = default(int);
    }
}
