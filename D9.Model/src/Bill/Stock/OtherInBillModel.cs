/*
 * Is a header over OtherInBillDetail rows that gives a Btype, a WhsID and the bill's quantity and
 * total. All of these start at zero or empty.
 */
namespace D9.Model.Bill.Stock
{
        /// <summary>
        /// 描述：其它入库单主表
        /// 创建时间：2014-01-09
        /// </summary>
    public class OtherInBillModel : BillModel<OtherInBillDetail>
    {
        public int BTypeID = default(int);
        public string BTypeName = string.Empty;

        public int WhsID = default(int);

        public decimal BillQty = default(decimal);

        public decimal Total = default(decimal);
    }

}
