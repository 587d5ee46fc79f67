/*
 * Is the row type for BuyBillModel. It extends GoodsBillDetail with warehouse placement, two
 * property ids with their values, price, discount and tax figures, freight, batch data and gift
 * fields. Nothing here computes the money fields; they hold only what callers set.
 */
namespace D9.Model.Bill.Buy
{
    /// <summary>
    /// 描述：采购单明细
    /// 创建时间：2014-01-09
    /// </summary>
    public class BuyBillDetail : GoodsBillDetail
    {
        public int OrdDID = default(int);

        public int WhsID = default(int);

        public int WhsPtID = default(int);
        public string WhsPtName = "";

        public int Ppt1ID = default(int);

        public int Ppt2ID = default(int);

        public decimal Price = default(decimal);

        public decimal Total = default(decimal);

        public decimal TaxRate = default(decimal);

        public decimal DiscPrice = default(decimal);

        public decimal TaxPrice = default(decimal);

        public decimal DiscTotal = default(decimal);

        public decimal TaxTotal = default(decimal);

        /// <summary>
        /// Starts at 1 rather than 0, so a row that nobody edits keeps a Discount of 1.
        /// </summary>
        public decimal Discount = 1;

        public decimal Tax = default(decimal);

        public bool Gift = false;

        public decimal Freight = default(decimal);

        public decimal InPrice = default(decimal);

        public decimal InTotal = default(decimal);

        public int PriceID = default(int);

        public decimal VerifyQty = default(decimal);

        /// <summary>
        /// BatchNumber, ProductDate and EndDate are strings that start empty, so no date is parsed
        /// or checked in this class.
        /// </summary>
        public string BatchNumber = string.Empty;

        public string ProductDate = string.Empty;

        public string EndDate = string.Empty;

        public string Ppt1Value = string.Empty;

        public string Ppt2Value = string.Empty;

        /// <summary>
        /// Is a string beside the bool Gift; the class does not keep the two in agreement.
        /// </summary>
        public string GiftStr = string.Empty;

        public string BtypeGoodsNo = string.Empty;
    }
}
