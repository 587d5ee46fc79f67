/*
 * Is the detail type for YBFYBillModel: a FinanceID with its name, a Total and a Remark. Strings
 * start empty and numbers start at zero.
 */
namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：日常费用报销单结算方式明细
    /// 创建时间：2014-01-05
    /// </summary>
    public class YBFYBillDetail : MoneyBillDetail
    {
        public int FinanceID = default(int);

        public string FinanceName = "";

        public decimal Total = default(decimal);

        public string Remark = string.Empty;
    }
}
