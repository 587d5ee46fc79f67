namespace D9.Model.Bill
{
    /// <summary>
    /// 调价单
    /// </summary>
    public class AdjustPriceBillModel : BillModel<AdjustPriceBillDetail>//一张单子会根据不同的货位加到这个表格中
    {
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID = 0;
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal BillQty = 0;
        /// <summary>
        /// 调价总额
        /// </summary>
        public decimal Total = 0;
        /// <summary>
        /// 负库存单据标记
        /// </summary>
        public int AbnormalStockFlag = 0;
    }
    /// <summary>
    /// 调价单明细
    /// </summary>
    public class AdjustPriceBillDetail : GoodsBillDetail
    {
        /// <summary>
        /// 商品一级类别ID
        /// </summary>
        public int Ppt1ID = 0;
        /// <summary>
        /// 商品二级类别ID
        /// </summary>
        public int Ppt2ID = 0;
        /// <summary>
        /// 商品成本价
        /// </summary>
        public decimal GoodsCostPrice = 0;
        /// <summary>
        /// 调整价
        /// </summary>
        public decimal AdjPrice = 0;
        /// <summary>
        /// 商品成本金额
        /// </summary>
        public decimal GoodsCostTotal = 0;
        /// <summary>
        /// 调整最
        /// </summary>
        public decimal AdjTotal = 0;
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int WhsID = 0;
        /// <summary>
        /// 货位ID
        /// </summary>
        public int WhsPtID = 0;
        /// <summary>
        /// 是否选择批次标
        /// </summary>
        public bool IsSelectBatch = false;
        /// <summary>
        /// 货位名称
        /// </summary>
        public string WhsPtName = "";
        /// <summary>
        /// 1-输入不含税售价，2-输入含税售价
        /// </summary>
        public int InPutPrice = 1;

    }
}
