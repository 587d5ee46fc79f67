/*
 * Is the row type of PayRecBillModel.PayRecDetails. It links a BillTypeID and BillNo with a
 * PaidTotal and a Tag, all starting at zero.
 */
namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：收款单详细把劵
    /// 创建时间：2014-01-25
    /// </summary>
    public class PayRecDetailModel : MoneyBillDetail
    {
        public int BillTypeID = default(int);

        public int BillNo = default(int);

        public decimal PaidTotal = default(decimal);

        public int Tag = default(int);
    }
}
