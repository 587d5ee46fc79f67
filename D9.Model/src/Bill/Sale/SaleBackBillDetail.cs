/*
 * Is the row type for SaleBackBillModel. It extends GoodsBillDetail with warehouse placement,
 * property ids, price, discount and tax fields, batch strings and a SellDID link.
 */
namespace D9.Model.Bill.Sale
{
    public  class SaleBackBillDetail:GoodsBillDetail
    {
        public int Ppt1ID = default(int);

        public int Ppt2ID = default(int);

        public int WhsID = default(int);

        public int WhsPtID = default(int);
        public string WhsPtName = "";

        public decimal TaxTotal = default(decimal);

        public decimal Price = default(decimal);

        public bool Gift = false;

        public decimal DiscPrice = default(decimal);

        public decimal TaxPrice = default(decimal);
        
        public decimal Total = default(decimal);

        public decimal DiscTotal = default(decimal);

        /// <summary>
        /// Starts at 1, as InPutPrice does, so both are nonzero on a fresh row.
        /// </summary>
        public decimal Discount = 1;

        public decimal TaxRate = default(decimal);

        public decimal Tax = default(decimal);

        public int PriceID = default(int);

        public int InPutPrice = 1;

        public string BatchNumber = string.Empty;

        public string ProductDate = string.Empty;

        public string EndDate = string.Empty;

        /// <summary>
        /// GoodsCostPrice and GoodsCostTotal start at -1 rather than 0. A fresh row can therefore
        /// be told apart from one that was given a zero cost.
        /// </summary>
        public decimal GoodsCostPrice = (decimal)-1;

        public decimal GoodsCostTotal = (decimal)-1;

        public int SellDID = default(int);

        public string CentDesc = string.Empty;

        public bool IsSelectBatch = false;
        
        public string BtypeGoodsNo = string.Empty;
    }
}
