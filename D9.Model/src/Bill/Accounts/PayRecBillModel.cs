/*
 * Is a header with two row types: PayRecBillDetailModel, passed to BillModel<T>, and a separate
 * PayRecDetails list of PayRecDetailModel that is created empty. Privilege and BPTotal sit beside
 * Total and start at zero.
 */
using System.Collections.Generic;

namespace D9.Model.Bill.Accounts
{
    /// <summary>
    /// 描述：收付款单
    /// 创建时间：2014-01-05
    /// </summary>
    public class PayRecBillModel : BillModel<PayRecBillDetailModel>
    {
        public int BTypeID = default(int);

        public string BTypeName = string.Empty;

        public decimal Total = default(decimal);

        public decimal Privilege = default(decimal);

        public decimal BPTotal = default(decimal);

        public List<PayRecDetailModel> PayRecDetails = new List<PayRecDetailModel>();
    }
}
