/*
 * Is the detail type that ARAPBillModel passes to BillModel<T>. It holds a FinanceID with its
 * number and name, a Total and a Remark; the strings start empty.
 */
namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：应收应付单结算方式明细
    /// 创建时间：2014-01-04
    /// </summary>
    public class ARAPBillDetailModel : MoneyBillDetail
    {
        public int FinanceID = default(int);

        public string FinanceNO = string.Empty;

        public string FinanceName = string.Empty;

        public decimal Total = default(decimal);

        public string Remark = string.Empty;
    }
}
