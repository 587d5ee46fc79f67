/*
 * Holds one FinanceID and Total pair. Several bill models keep these pairs in a MulAccount list.
 */
namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述:多账户结算
    /// 创建时间：2014-03-06
    /// </summary>
    public class BillAccount
    {
        public int FinanceID = default(int);

        public decimal Total = default(decimal);
    }
}
