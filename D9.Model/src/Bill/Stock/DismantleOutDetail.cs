/*
 * Is the row type that DismantleBillModel passes to BillModel<T>. It has the same placement, cost
 * and GroupID fields as DismantleInDetail but no user-defined slots and no AssemblyCost.
 */
namespace D9.Model.Bill.Stock
{
        /// <summary>
        /// 描述：部件拆分单子表
        /// 创建时间：2014-01-07
        /// </summary>
    public class DismantleOutDetail : GoodsBillDetail
    {
        public int WhsID = default(int);

        public int WhsPtID = default(int);
        public string WhsPtName = "";

        public int Ppt1ID = default(int);

        public int Ppt2ID = default(int);

        public decimal Price = default(decimal);

        public decimal GoodsCostPrice = default(decimal);

        public decimal GoodsCostTotal = default(decimal);

        public int GroupID = default(int);
        /// <summary>
        /// Starts at 2, not the 1 that DismantleInDetail uses.
        /// </summary>
        public int DetailType = 2;
        public bool IsSelectBatch = false;
        public int InPutPrice = 1;
    }
}
