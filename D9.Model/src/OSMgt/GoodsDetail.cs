namespace D9.Model.OSMgt
{
    /// <summary>
    /// 商品库存明细
    /// </summary>
    public class GoodsDetail
    {
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID = 0;
        /// <summary>
        /// 商品ID
        /// </summary>
        public int GoodsID = 0;
        /// <summary>
        /// 商控分类ID
        /// </summary>
        public int Ppt1ID = 0;
        /// <summary>
        /// 商控分类2ID
        /// </summary>
        public int Ppt2ID = 0;
        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal StockQty = 0;
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsMCode = string.Empty;
    }
}
