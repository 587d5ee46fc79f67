/*
 * Is the row type for MinusStockBillModel: a warehouse and WhsPt placement, two property ids, and
 * a cost price and total. IsSelectBatch starts false and InPutPrice starts at 1 on a fresh row.
 */
namespace D9.Model.Bill.Stock
{
        /// <summary>
        /// 描述：账面负库存录入单子表
        /// 创建时间：2014-01-28
        /// </summary>
    public class MinusStockBillDetail : GoodsBillDetail
    {
        public int WhsID = default(int);

        public int WhsPtID = default(int);
        public string WhsPtName = "";

        public int Ppt1ID = default(int);

        public int Ppt2ID = default(int);

        public decimal GoodsCostPrice = default(decimal);

        public decimal GoodsCostTotal = default(decimal);

        public bool IsSelectBatch = false;
        public int InPutPrice = 1;
    }
}
