namespace D9.Model.SysSet
{
    /// <summary>
    /// 条码规则设置中可设置的域
    /// </summary>
    public enum BarcodeRuleSetField
    {
        /// <summary>
        /// 条码规则设置中可设置的域
        /// </summary>
        [EnumDescription("商品条码")]
        GoodsBarcode=1,
        /// <summary>
        /// 条码规则设置中可设置的域
        /// </summary>
        [EnumDescription("商品编码")]
        GoodsCode=2,
        /// <summary>
        /// 条码规则设置中可设置的域
        /// </summary>
        [EnumDescription("属性一条码")]
        Ppt1Barcode=3,
        /// <summary>
        /// 条码规则设置中可设置的域
        /// </summary>
        [EnumDescription("属性二条码")]
        Ppt2Barcode=4,
        /// <summary>
        /// 条码规则设置中可设置的域
        /// </summary>
        [EnumDescription("货位编码")]
        WhsPtCode=5,
        /// <summary>
        /// 条码规则设置中可设置的域
        /// </summary>
        [EnumDescription("数量（整数部分）")]
        QtyInt=6,
        /// <summary>
        /// 条码规则设置中可设置的域
        /// </summary>
        [EnumDescription("数量（小数部分）")]
        QtyDecimal=7,
        /// <summary>
        /// 条码规则设置中可设置的域
        /// </summary>
        [EnumDescription("售价（整数部分）")]
        PriceInt=8,
        /// <summary>
        /// 条码规则设置中可设置的域
        /// </summary>
        [EnumDescription("售价（小数部分）")]
        PriceDeciaml=9,
        /// <summary>
        /// 单据明细的配送单号2 (shown when delivery numbers are on and it has a display name)
        /// </summary>
        [EnumDescription("配送单号2")]
        配送单号2=10,
        /// <summary>
        /// 单据明细的配送单号3 (shown when delivery numbers are on and it has a display name)
        /// </summary>
        [EnumDescription("配送单号3")]
        配送单号3=11,
        /// <summary>
        /// 溯源码 (shown when tracing is on)
        /// </summary>
        [EnumDescription("溯源码")]
        溯源码=12
    }
}
