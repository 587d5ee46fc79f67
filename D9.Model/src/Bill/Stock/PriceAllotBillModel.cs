/*
 * Is a header over PriceAllotBillDetail rows with an out WhsID and an in WhsID, a BillQty, a Total
 * and an AllotInspect bool that starts false. InWhsName starts empty.
 */
namespace D9.Model.Bill.Stock
{
    /// <summary>
    /// 描述：调价单
    /// 创建时间：2014-01-28
    /// </summary>
    public class PriceAllotBillModel : BillModel<PriceAllotBillDetail>
    {
        public int OutWhsID = default(int);

        public int InWhsID = default(int);

        public decimal BillQty = default(decimal);

        public decimal Total = default(decimal);

        public bool AllotInspect = default(bool);

        public string InWhsName = string.Empty;
    }
}
