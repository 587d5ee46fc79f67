/*
 * Is a header that pairs an InWhsID and an OutWhsID with a BillQty. DlvDate is taken from the
 * local clock when the object is built.
 */
using System;

namespace D9.Model.Bill.Stock
{
    /// <summary>
    /// 描述：调拨申请单
    /// 创建时间：2014-01-23
    /// </summary>
    public class AllotApplyBillModel : BillModel<AllotApplyBillDetail>
    {
        public int InWhsID = default(int);

        public string InWhsName = string.Empty;

        public int OutWhsID = default(int);

        public decimal BillQty = default(decimal);

        public DateTime DlvDate = DateTime.Now;
    }
}
