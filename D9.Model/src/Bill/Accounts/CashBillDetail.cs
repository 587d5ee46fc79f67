/*
 * Is the detail type for CashBillModel: a FinanceID with its name, a Total and a Remark. Both
 * strings start empty.
 */
namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：现金转账单结算方式明细
    /// 创建时间：2014-01-04
    /// </summary>
    public class CashBillDetail:MoneyBillDetail
    {
        public int FinanceID = default(int);

        public string FinanceName = "";

        public decimal Total = default(decimal);

        public string Remark = "";
    }
}
