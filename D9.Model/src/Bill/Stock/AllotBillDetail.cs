/*
 * Is the row type for AllotBillModel. Only OutWhsPtName, InWhsPtName and InPutPrice have
 * initializers, so ReqDID and every other number start at zero and IsSelectBatch starts false.
 */
namespace D9.Model.Bill.Stock
{
    public class AllotBillDetail:GoodsBillDetail
    {
        public int ReqDID;
         public int OutWhsID;
        public int InWhsID;
        public int OutWhsPtID;
        public int InWhsPtID;
        public int Ppt1ID;
        public int Ppt2ID;
        public decimal CostPrice;
        public decimal GoodsCostPrice;
        public decimal GoodsCostTotal;
        public decimal VerifyQty;
        public bool IsSelectBatch;
        public string OutWhsPtName = "";
        public string InWhsPtName = "";
        public int InPutPrice = 1;
    }
}
