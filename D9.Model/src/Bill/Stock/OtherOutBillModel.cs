/*
 * Has the same header fields as OtherInBillModel plus ExchangeCent, which starts at zero.
 * BTypeName starts empty and the other numbers start at zero.
 */
namespace D9.Model.Bill.Stock
{
    /// <summary>
    /// 描述：其它出库单主表
    /// 创建时间：2014-01-09
    /// </summary>
    public class OtherOutBillModel : BillModel<OtherOutBillDetail>
    {
        public int BTypeID = default(int);
        public string BTypeName = string.Empty;

        public int WhsID = default(int);

        public decimal BillQty = default(decimal);

        public decimal Total = default(decimal);

        public decimal ExchangeCent = default(decimal);
    }
}
