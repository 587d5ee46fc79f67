/*
 * Is the detail type for OtherMoneyBillModel, holding a FinanceID, its name, a Total and a Remark.
 * Both strings start empty.
 */
namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：其它费用单结算方式明细
    /// 创建时间：2014-01-05
    /// </summary>
    public class OtherMoneyBillDetail : MoneyBillDetail
    {
        public int FinanceID = default(int);

        public string FinanceName = string.Empty;

        public decimal Total = default(decimal);

        public string Remark = string.Empty;
    }
}
