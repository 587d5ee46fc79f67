/*
 * Is the row type for OtherOutBillModel: placement, two property ids, a Price, and a cost price
 * and total. IsSelectBatch starts false and InPutPrice starts at 1.
 */
namespace D9.Model.Bill.Stock
{
        /// <summary>
        /// 描述：其它出库单子表
        /// 创建时间：2014-01-09
        /// </summary>
    public class OtherOutBillDetail : GoodsBillDetail
    {
        public int Ppt1ID = default(int);

        public int Ppt2ID = default(int);

        public int WhsID = default(int);

        public int WhsPtID = default(int);
        public string WhsPtName = "";

        public decimal Price = default(decimal);

        public decimal GoodsCostPrice = default(decimal);

        public decimal GoodsCostTotal = default(decimal);

        public bool IsSelectBatch = false;
        public int InPutPrice = 1;

    }
}
