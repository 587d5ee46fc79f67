/*
 * Is the row type for SaleOrderBillModel, with warehouse placement, property ids, price, discount
 * and tax fields and a gift flag. Unlike SaleBillDetail, it has no batch or cost fields.
 */
namespace D9.Model.Bill
{
    public class SaleOrderBillDetail : GoodsBillDetail
    {
        public int Ppt1ID = default(int);

        public int Ppt2ID = default(int);

        public int WhsID = default(int);

        public int WhsPtID = default(int);

        public decimal DiscPrice = default(decimal);

        public decimal TaxPrice = default(decimal);

        public decimal DiscTotal = default(decimal);

        public decimal TaxTotal = default(decimal);

        /// <summary>
        /// Discount, TaxRate and Tax all start at 0 on a fresh row.
        /// </summary>
        public decimal Discount = default(decimal);

        public decimal TaxRate = default(decimal);

        public decimal Tax = default(decimal);

        public bool Gift = false;

        public decimal Price = default(decimal);

        public decimal Total = default(decimal);

        public decimal PriceID = default(decimal);

        public string BtypeGoodsNo = string.Empty;

    }
}
