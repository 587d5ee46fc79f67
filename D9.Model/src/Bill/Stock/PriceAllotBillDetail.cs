/*
 * Is the row type for PriceAllotBillModel. It has an out warehouse and an in warehouse with their
 * WhsPt ids and names, two property ids, allot and cost figures, a ReqDID, a VerifyQty and flags.
 */
namespace D9.Model.Bill.Stock
{
        /// <summary>
        /// 描述：调价单子表
        /// 创建时间：2014-01-28
        /// </summary>
    public class PriceAllotBillDetail : GoodsBillDetail
    {
        public int OutWhsID = default(int);

        public int InWhsID = default(int);

        public int OutWhsPtID = default(int);

        public int InWhsPtID = default(int);

        public int Ppt1ID = default(int);

        public int Ppt2ID = default(int);

        /// <summary>
        /// AllotPrice and AllotTotal are independent fields; nothing here keeps AllotTotal equal to
        /// a price times a quantity.
        /// </summary>
        public decimal AllotPrice = default(decimal);

        public decimal AllotTotal = default(decimal);

        public decimal GoodsCostPrice = default(decimal);

        public decimal GoodsCostTotal = default(decimal);

        public int ReqDID = default(int);

        public decimal VerifyQty = default(decimal);

        public bool IsSelectBatch = false;

        public string OutWhsPtName = "";

        public string InWhsPtName = "";

        public int InPutPrice = 1;
    }
}
