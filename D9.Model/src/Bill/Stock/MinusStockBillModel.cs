/*
 * Is a header with WhsID, WhsName, BillQty and Total, plus a bool InPutPrice that starts true.
 */
namespace D9.Model.Bill.Stock
{
        /// <summary>
        /// 描述：账面负库存录入单主表
        /// 创建时间：2014-01-28
        /// </summary>
    public class MinusStockBillModel : BillModel<MinusStockBillDetail>
    {
        public int WhsID = default(int);

        public string WhsName = string.Empty;

        public decimal BillQty = default(decimal);

        public decimal Total = default(decimal);

        public bool InPutPrice = true;
    }
}
