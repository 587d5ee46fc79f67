/*
 * Is the row type for SaleBillModel. It extends GoodsBillDetail with warehouse placement, property
 * ids and values, price, discount and tax fields, cost fields, batch strings and gift data.
 */
namespace D9.Model.Bill
{
    public class SaleBillDetail : GoodsBillDetail
    {
        public bool Gift = false;

        public int OrdDID = default(int);

        public int Ppt1ID = default(int);

        public int Ppt2ID = default(int);

        public int WhsID = default(int);

        public int WhsPtID = default(int);
        public string WhsPtName = "";

        public decimal Price = default(decimal);

        public decimal Total = default(decimal);

        public decimal DiscPrice = default(decimal);

        public decimal TaxPrice = default(decimal);

        public decimal DiscTotal = default(decimal);

        public decimal TaxTotal = default(decimal);

        /// <summary>
        /// Starts at 0 on this type, while InPutPrice further down starts at 1.
        /// </summary>
        public decimal Discount = default(decimal);

        public decimal TaxRate = default(decimal);

        public decimal Tax = default(decimal);

        public int PriceID = default(int);

        /// <summary>
        /// The cost fields start at 0; nothing in this class derives them from Price or Total.
        /// </summary>
        public decimal GoodsCostPrice = default(decimal);

        public decimal GoodsCostTotal = default(decimal);

        public decimal VerifyQty = default(decimal);

        public string Ppt1Value = string.Empty;

        public string Ppt2Value = string.Empty;

        public bool IsSelectBatch = false;

        public string BatchNumber = string.Empty;

        public string ProductDate = string.Empty;

        public string EndDate = string.Empty;

        public int InPutPrice = 1;

        public string CentDesc = string.Empty;

        /// <summary>
        /// Is a string beside the bool Gift; the class does not keep the two in agreement.
        /// </summary>
        public string GiftStr = string.Empty;
        
        public string BtypeGoodsNo = string.Empty;
    }
}
