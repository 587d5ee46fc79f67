namespace D9.Model
{
    /// <summary>
    /// Each key carries its settings group, a display label and a sort order within that group
    /// through EnumDescription.
    /// </summary>
    public enum ConfigKey
    {
        /// <summary>
        /// Zero means no key, so a default ConfigKey never matches a stored setting.
        /// </summary>
        None = 0,

        /// <summary>
        /// 商品属性1
        /// </summary>
        [EnumDescription("BD_Ppt_Name", "属性值1", 1)]
        BDPropertyName1 = 1,

        /// <summary>
        /// 商品属性2
        /// </summary>
        [EnumDescription("BD_Ppt_Name", "属性值2", 2)]
        BDPropertyName2 = 2 ,
        #region ------公司信息设置--------
        /// <summary>
        ///公司全称
        /// </summary>
         [EnumDescription("SS_Company", "公司全名", 1)]
        CompanyName = 10,
        /// <summary>
        ///联系人:
        /// </summary>
         [EnumDescription("SS_Company", "联系人", 2)]
        LinkMan = 11,
        /// <summary>
        ///电话号码
        /// </summary>
         [EnumDescription("SS_Company", "电话号码", 3)]
        Tel = 12,
        /// <summary>
        /// 省份
        /// </summary>
         [EnumDescription("SS_Company", "省", 4)]
        Province = 13,
        /// <summary>
        ///城市
        /// </summary>
         [EnumDescription("SS_Company", "市", 5)]
        City = 14,
        /// <summary>
        ///区
        /// </summary>
         [EnumDescription("SS_Company", "区", 6)]
        Area = 15,
        /// <summary>
        ///邮编
        /// </summary>
         [EnumDescription("SS_Company", "邮编", 7)]
        Postcode = 16,
        /// <summary>
        /// 公司地址
        /// </summary>
         [EnumDescription("SS_Company", "公司地址", 8)]
        Address = 17,
        /// <summary>
        /// QQ
        /// </summary>
         [EnumDescription("SS_Company", "QQ", 9)]
        QQ = 18,
        #endregion
        /// <summary>
        /// 收付款结算方式
        /// </summary>
         [EnumDescription("SS_SysCfg", "收付款结算方式", 101)]
        AccountType = 101,
         /// <summary>
         /// The system options below share group SS_SysCfg, and the third argument repeats the enum
         /// value, so a stored row can be matched by either.
         /// </summary>
         [EnumDescription("SS_SysCfg", "允许负库存", 102)]
        IsNegative = 102,
         [EnumDescription("SS_SysCfg", "属性管理", 103)]
        PropertyM = 103,
         [EnumDescription("SS_SysCfg", "启用货位", 104)]
        HasWhsPt = 104,
         [EnumDescription("SS_SysCfg", "自动日结", 105)]
        AutoDayPaid = 105,
         [EnumDescription("SS_SysCfg", "自动日结时间", 106)]
        DayPaidTime = 106,
         [EnumDescription("SS_SysCfg", "库存金额不允许为负", 107)]
        NotAllowNegativeTotal = 107,
         [EnumDescription("SS_SysCfg", "单据上经手人和部门严格对应", 108)]
        ElyDeptStrictMatch = 108,
         [EnumDescription("SS_SysCfg", "启用序列号管理", 109)]
        SerialNoMgt = 109,
         [EnumDescription("SS_SysCfg", "自动生成商品名称", 110)]
        AutoGoodsName = 110,
         [EnumDescription("SS_SysCfg", "报表统计合计值", 111)]
        ReportSum = 111,
         [EnumDescription("SS_SysCfg", "成本算法", 112)]
        CostMethod = 112,
         [EnumDescription("SS_SysCfg", "启用往来单位商品编号", 113)]
        UseBtypeCode = 113,
         [EnumDescription("SS_SysCfg", "启用商品开单模糊查询", 114)]
        UsePtypeQuery = 114,
         [EnumDescription("SS_SysCfg", "显示个人工作台", 115)]
        ShowWorkbench = 115,
         [EnumDescription("SS_SysCfg", "公告栏数据源", 116)]
        NoticeSource = 116,
         [EnumDescription("SS_SysCfg", "公告栏条数", 117)]
        NoticeCount = 117,
         [EnumDescription("SS_SysCfg", "允许商品名称重复", 118)]
        AllowPtypeRepeat = 118,
         [EnumDescription("SS_SysCfg", "允许往来单位名称重复", 119)]
        AllowBtypeRepeat = 119,
         [EnumDescription("SS_SysCfg", "默认税率", 120)]
        DefaultTax = 120,
         [EnumDescription("SS_SysCfg", "启用服务/劳务商品", 121)]
        UseServiceGoods = 121,
         [EnumDescription("SS_SysCfg", "允许到期商品销售", 122)]
        SaleExpiredGoods = 122,
         /// <summary>
         /// Numbering jumps to the 200s for pricing, discount and printing options.
         /// </summary>
         [EnumDescription("SS_SysCfg", "采购读取预设价", 201)]
        BuyDefault = 201,
         [EnumDescription("SS_SysCfg", "销售读取预设价", 202)]
        SaleDefault = 202,
         [EnumDescription("SS_SysCfg", "自动生成摘要", 203)]
        AutoRemark = 203,
         [EnumDescription("SS_SysCfg", "已过账状态允许打印", 204)]
        PostAllowPrint = 204,
         [EnumDescription("SS_SysCfg", "已保存状态允许打印", 205)]
        SaveAllowPrint = 205,
         [EnumDescription("SS_SysCfg", "过账后提示打印", 206)]
        PostTipPrint = 206,
         [EnumDescription("SS_SysCfg", "保存后提示打印", 207)]
        SaveTipPrint = 207,
         [EnumDescription("SS_SysCfg", "启用采购折扣", 208)]
        UseBuyDiscount = 208,
         [EnumDescription("SS_SysCfg", "启用销售折扣", 209)]
        UseSaleDiscount = 209,
         [EnumDescription("SS_SysCfg", "启用采购价格跟踪", 210)]
        UseBuyPrcTrack = 210,
         [EnumDescription("SS_SysCfg", "启用采购折扣跟踪", 211)]
        UseBuyDisTrack = 211,
         [EnumDescription("SS_SysCfg", "启用销售价格跟踪", 212)]
        UseSalePrcTrack = 212,
         [EnumDescription("SS_SysCfg", "启用销售折扣跟踪", 213)]
        UseSaleDisTrack = 213,
         [EnumDescription("SS_SysCfg", "销售允许单价为0", 214)]
        IsSaleZero = 214,
         [EnumDescription("SS_SysCfg", "自动保存价格批量调整方案", 215)]
        AutoSavePricePlan = 215,
         [EnumDescription("SS_SysCfg", "超过对账期允许保存销售草稿", 216)]
        OverAllowSaveSale = 216,
         [EnumDescription("SS_SysCfg", "超过对账期允许销售单据过账", 217)]
        OverAllowPostSale = 217,
         /// <summary>
         /// The values 218 and 219 come out of sequence; 219 is declared at the end of the enum.
         /// </summary>
         [EnumDescription("SS_SysCfg", "允许低于成本价销售", 220)]
        BelowCostSale = 220,
         [EnumDescription("SS_SysCfg", "根据往来单位刷新经手人", 221)]
        RefreshETypeByBtype = 221,
         [EnumDescription("SS_SysCfg", "采购类单据商品选择时显示上次交易信息", 222)]
        PchBillGoodsShowLastInfo = 222,
         [EnumDescription("SS_SysCfg", "销售类单据商品选择时显示上次交易信息", 223)]
        SalesBillGoodsShowLastInfo = 223,
         [EnumDescription("SS_SysCfg", "允许采购类单据自动携带价格跟踪计量单位", 224)]
        PchBillCarryPriceTrackunit = 224,
         [EnumDescription("SS_SysCfg", "允许销售类单据自动携带价格跟踪计量单位", 225)]
        SalesBillCarryPriceTrackunit = 225,
         [EnumDescription("SS_SysCfg", "允许采购类单据数量录入负数", 226)]
        AllowBuyBillQtyNegative = 226,
         [EnumDescription("SS_SysCfg", "允许销售类单据数量录入负数", 227)]
        AllowSalesBillQtyNegative = 227,
         [EnumDescription("SS_SysCfg", "启用采购税率", 228)]
        UseBuyTax = 228,
         [EnumDescription("SS_SysCfg", "启用销售税率", 229)]
        UseSaleTax = 229,
         /// <summary>
         /// The 300s hold rules that tie inbound, outbound, return and transfer bills to a source
         /// document.
         /// </summary>
         [EnumDescription("SS_SysCfg", "采购入库必须引用采购订单", 301)]
        BuyMustImportOrd = 301,
         [EnumDescription("SS_SysCfg", "采购入库不允许超出订单数量", 302)]
        BuyNotOverOrdQty = 302,
         [EnumDescription("SS_SysCfg", "销售出库必须引用销售订单", 303)]
        SaleMustImportOrd = 303,
         [EnumDescription("SS_SysCfg", "销售出库不允许超出订单数量", 304)]
        SaleNotOverOrdQty = 304,
         [EnumDescription("SS_SysCfg", "同价调拨单必须引用调拨申请单", 305)]
        AllotMustImportReq = 305,
         [EnumDescription("SS_SysCfg", "变价调拨单必须引用调拨申请单", 306)]
        AllotPriceMustImprotReq = 306,
         [EnumDescription("SS_SysCfg", "调拨单启用验货流程", 307)]
        AllotWithInspect = 307,
         [EnumDescription("SS_SysCfg", "采购退货必须引用原采购单", 308)]
        BuyBackMustImportBuy = 308,
         [EnumDescription("SS_SysCfg", "采购退货不允许超出原采购数量", 309)]
        BuyBackNotOverBuyQty = 309,
         [EnumDescription("SS_SysCfg", "销售退货必须引用原销售单", 310)]
        SaleBackMustImportSale = 310,
         [EnumDescription("SS_SysCfg", "销售退货不允许超出原销售数量", 311)]
        SaleBackNotOverSaleQty = 311,
        /// <summary>
        /// 录单时允许打印
        /// </summary>
        [EnumDescription("SS_SysCfg", "录单时允许打印", 219)]
         newbillprint=219,
        /// <summary>
        /// 销售退货明细必须对应原销售明细（非0时每行都要有原销售明细）
        /// </summary>
        [EnumDescription("SS_SysCfg", "销售退货明细必须对应原销售明细", 312)]
        C110 = 312,
        /// <summary>
        /// 表格合计行按全部查询结果合计（1 时启用）
        /// </summary>
        [EnumDescription("SS_SysCfg", "表格合计行按全部查询结果合计", 313)]
        SameGraidTotalFooter = 313,
        /// <summary>
        /// 往来单位资料的收付款结算方式. The 400s hold the options that the base information and
        /// bill pages read under their own names.
        /// </summary>
        [EnumDescription("SS_SysCfg", "往来单位结算方式", 401)]
        SYS10004 = 401
    }
}
