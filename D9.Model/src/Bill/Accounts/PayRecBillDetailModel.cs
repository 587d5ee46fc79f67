/*
 * Is the detail type for PayRecBillModel: a FinanceID with its number and name, a Total and a
 * Remark. Strings start empty and numbers start at zero.
 */
namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：收付款单结算方式明细
    /// 创建时间：2014-01-05
    /// </summary>
    public class PayRecBillDetailModel : MoneyBillDetail
    {
        public int FinanceID = default(int);

        public string FinanceNO = string.Empty;

        public string FinanceName = string.Empty;

        public decimal Total = default(decimal);

        public string Remark = string.Empty;
    }
}
