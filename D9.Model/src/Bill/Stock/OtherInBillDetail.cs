/*
 * Is the row type for OtherInBillModel, with placement, two property ids, a CostPrice, a Price and
 * a GoodsCostTotal. Unlike OtherOutBillDetail, it has no GoodsCostPrice, IsSelectBatch or
 * InPutPrice field.
 */
namespace D9.Model.Bill.Stock
{
        /// <summary>
        /// 描述：其它入库单子表
        /// 创建时间：2014-01-09
        /// </summary>
    public class OtherInBillDetail : GoodsBillDetail
    {
        public int Ppt1ID = default(int);

        public int Ppt2ID = default(int);

        public int WhsID = default(int);

        public int WhsPtID = default(int);
        public string WhsPtName = string.Empty;

        public decimal CostPrice = default(decimal);

        public decimal Price = default(decimal);

        public decimal GoodsCostTotal = default(decimal);

    }
}
