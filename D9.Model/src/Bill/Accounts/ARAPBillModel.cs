/*
 * Adds a BTypeID, a BTypeName and a Total to what BillModel<T> supplies, and uses
 * ARAPBillDetailModel as the detail type.
 */
namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：应收应付单
    /// 创建时间：2014-01-04
    /// </summary>
    public class ARAPBillModel : BillModel<ARAPBillDetailModel>
    {
        public int BTypeID = default(int);

        public string BTypeName = string.Empty;

        public decimal Total = default(decimal);
    }
}
