/*
 * Lists the keys of system settings. Each member's EnumDescription names a table (BD_Ppt_Name,
 * SS_Company or SS_SysCfg), a caption and a number. For SS_SysCfg the number equals the member's
 * value in every entry, while SS_Company numbers its nine entries 1 to 9 under values 10 to 18, so
 * only table and number together are unique. Several captions repeat under different values, and
 * declaration order does not follow value order, so a key is picked by member, not by caption or
 * position.
 */
namespace D9.Model
{
    /// <summary>
    /// Value bands are 1–2 property values, 10–18 company details, 101–122 general switches,
    /// 201–229 bill pricing, printing, discount and tracking, and 301–313 bill reference rules and
    /// extras. Then come 401–534 for options named for their pages, 700–702 for report options and
    /// 800–803 for home page display; 218 and the gaps between bands are left free.
    /// </summary>
    public enum ConfigKey
    {
        /// <summary>
        /// The only member without an EnumDescription, and the value that default(ConfigKey)
        /// yields, so an uninitialised key field reads as None.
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
         /// From here on most members have only the attribute, so its caption is their description.
         /// For each of them the third argument repeats the member's value, and both must change
         /// together if a value moves.
         /// </summary>
         [EnumDescription("SS_SysCfg", "允许负库存", 102)]
        IsNegative = 102,
         [EnumDescription("SS_SysCfg", "属性管理", 103)]
        PropertyM = 103,
         [EnumDescription("SS_SysCfg", "启用货位", 104)]
        HasWhsPt = 104,
         [EnumDescription("SS_SysCfg", "自动日结", 105)]
        AutoDayPaid = 105,
         /// <summary>
         /// Holds the time for the automatic day-end switched by AutoDayPaid (105); the enum keeps
         /// the two as separate keys with nothing linking them.
         /// </summary>
         [EnumDescription("SS_SysCfg", "自动日结时间", 106)]
        DayPaidTime = 106,
         [EnumDescription("SS_SysCfg", "库存金额不允许为负", 107)]
        NotAllowNegativeTotal = 107,
         [EnumDescription("SS_SysCfg", "单据上经手人和部门严格对应", 108)]
        ElyDeptStrictMatch = 108,
         /// <summary>
         /// The caption 启用序列号管理 is used again by SNManager (511); the values differ, so each is its
         /// own setting.
         /// </summary>
         [EnumDescription("SS_SysCfg", "启用序列号管理", 109)]
        SerialNoMgt = 109,
         [EnumDescription("SS_SysCfg", "自动生成商品名称", 110)]
        AutoGoodsName = 110,
         [EnumDescription("SS_SysCfg", "报表统计合计值", 111)]
        ReportSum = 111,
         /// <summary>
         /// Shares only its name with the D9.Model.SysSet.CostMethod enum, which lists the costing
         /// methods themselves; this member is the setting's key.
         /// </summary>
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
         /// <summary>
         /// DefaultTax (120) is the default rate by caption. The bill-side tax switches are
         /// UseBuyTax and UseSaleTax (228–229), captioned again at 439 and 438.
         /// </summary>
         [EnumDescription("SS_SysCfg", "默认税率", 120)]
        DefaultTax = 120,
         [EnumDescription("SS_SysCfg", "启用服务/劳务商品", 121)]
        UseServiceGoods = 121,
         [EnumDescription("SS_SysCfg", "允许到期商品销售", 122)]
        SaleExpiredGoods = 122,
         /// <summary>
         /// Values jump from 122 to 201 here. The 2xx run covers preset prices, summaries,
         /// printing, discounts, price tracking and the account-period limits, with 218 left free
         /// and 219 declared later, after 311.
         /// </summary>
         [EnumDescription("SS_SysCfg", "采购读取预设价", 201)]
        BuyDefault = 201,
         [EnumDescription("SS_SysCfg", "销售读取预设价", 202)]
        SaleDefault = 202,
         [EnumDescription("SS_SysCfg", "自动生成摘要", 203)]
        AutoRemark = 203,
         /// <summary>
         /// 204–207 form two pairs by bill state: printing is allowed after posting or after saving
         /// (204, 205), and a print prompt follows posting or saving (206, 207).
         /// </summary>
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
         /// <summary>
         /// 216 and 217 split one condition by step: saving a sales draft versus posting a sales
         /// bill past the account period.
         /// </summary>
         [EnumDescription("SS_SysCfg", "超过对账期允许保存销售草稿", 216)]
        OverAllowSaveSale = 216,
         [EnumDescription("SS_SysCfg", "超过对账期允许销售单据过账", 217)]
        OverAllowPostSale = 217,
         /// <summary>
         /// 220 follows 217 directly in the declarations; 218 is left free and 219 (newbillprint)
         /// is declared after 311.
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
         /// <summary>
         /// 226 and 227 allow negative quantities on purchase and sales bills. 434 and 433 carry
         /// near-identical captions under other values, so the two pairs are separate settings.
         /// </summary>
         [EnumDescription("SS_SysCfg", "允许采购类单据数量录入负数", 226)]
        AllowBuyBillQtyNegative = 226,
         [EnumDescription("SS_SysCfg", "允许销售类单据数量录入负数", 227)]
        AllowSalesBillQtyNegative = 227,
         [EnumDescription("SS_SysCfg", "启用采购税率", 228)]
        UseBuyTax = 228,
         [EnumDescription("SS_SysCfg", "启用销售税率", 229)]
        UseSaleTax = 229,
         /// <summary>
         /// Each of 301–311 ties a bill to its source: the bill must reference its order, request
         /// or original bill, or must not exceed that source's quantity.
         /// </summary>
         [EnumDescription("SS_SysCfg", "采购入库必须引用采购订单", 301)]
        BuyMustImportOrd = 301,
         [EnumDescription("SS_SysCfg", "采购入库不允许超出订单数量", 302)]
        BuyNotOverOrdQty = 302,
         [EnumDescription("SS_SysCfg", "销售出库必须引用销售订单", 303)]
        SaleMustImportOrd = 303,
         [EnumDescription("SS_SysCfg", "销售出库不允许超出订单数量", 304)]
        SaleNotOverOrdQty = 304,
         /// <summary>
         /// 305 and 306 tie the same-price and changed-price allot bills (BillType 301 and 309) to
         /// the allot request (308).
         /// </summary>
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
        /// 往来单位资料的收付款结算方式. From 401 on, the options that the base information, bill,
        /// opening data and settings pages read under their own names.
        /// </summary>
        [EnumDescription("SS_SysCfg", "往来单位结算方式", 401)]
        SYS10004 = 401,
        /// <summary>
        /// 402 and 403, 407 and 408, 417 and 418, 421 and 422, 435 and 436, and 523 and 524 all
        /// hold the names of property one and two. Only the value says which page's setting is
        /// meant.
        /// </summary>
        [EnumDescription("SS_SysCfg", "属性名称1", 402)]
        BypptName1 = 402,
        [EnumDescription("SS_SysCfg", "属性名称2", 403)]
        BypptName2 = 403,
        [EnumDescription("SS_SysCfg", "颜色名称", 404)]
        颜色名称 = 404,
        [EnumDescription("SS_SysCfg", "尺码名称", 405)]
        尺码名称 = 405,
        [EnumDescription("SS_SysCfg", "尺码模板属性", 406)]
        尺码模板属性 = 406,
        [EnumDescription("SS_SysCfg", "属性一名称", 407)]
        Ppt1Name = 407,
        [EnumDescription("SS_SysCfg", "属性二名称", 408)]
        Ppt2Name = 408,
        /// <summary>
        /// The caption 启用货位 is shared with HasWhsPt (104), Base_IsUseWhsPt (416) and WhsPtStatus
        /// (521), and 启用货位管理 sits at 530.
        /// </summary>
        [EnumDescription("SS_SysCfg", "启用货位", 409)]
        IsWhsPt = 409,
        [EnumDescription("SS_SysCfg", "自动生成商品名称", 410)]
        IsAutoWritePtype = 410,
        [EnumDescription("SS_SysCfg", "启用序列号", 411)]
        OpenSerialNo = 411,
        [EnumDescription("SS_SysCfg", "启用服务商品", 412)]
        OpenServer = 412,
        /// <summary>
        /// 413 and 414 concern precision: the decimal places of unit conversion rates, and whether
        /// price precision is enabled.
        /// </summary>
        [EnumDescription("SS_SysCfg", "单位换算率小数位数", 413)]
        ConvfactorScale = 413,
        [EnumDescription("SS_SysCfg", "启用价格精度", 414)]
        IsPricePrecision = 414,
        [EnumDescription("SS_SysCfg", "序列号显示属性", 415)]
        Sys_IsSnShowPpt = 415,
        [EnumDescription("SS_SysCfg", "启用货位", 416)]
        Base_IsUseWhsPt = 416,
        [EnumDescription("SS_SysCfg", "属性一名称", 417)]
        PptName_Id1 = 417,
        [EnumDescription("SS_SysCfg", "属性二名称", 418)]
        PptName_Id2 = 418,
        /// <summary>
        /// 419 repeats the caption 允许负库存 of IsNegative (102); the long identifier is used exactly
        /// as written.
        /// </summary>
        [EnumDescription("SS_SysCfg", "允许负库存", 419)]
        K_2220_1_BD_BASESET001_ALLOW_STOCK_MINUS = 419,
        [EnumDescription("SS_SysCfg", "选批号时显示货位", 420)]
        K_2220_1_WHS001_PPT_SHOW_ON_SEARCH = 420,
        [EnumDescription("SS_SysCfg", "属性一名称", 421)]
        CP17_PPT1NAME = 421,
        [EnumDescription("SS_SysCfg", "属性二名称", 422)]
        CP17_PPT2NAME = 422,
        [EnumDescription("SS_SysCfg", "选批号时显示属性", 423)]
        K_2220_1_BD_BASESET001_PPT_SHOW_ON_SEARCH = 423,
        [EnumDescription("SS_SysCfg", "库存管理", 424)]
        库存管理 = 424,
        [EnumDescription("SS_SysCfg", "商品属性", 425)]
        商品属性 = 425,
        [EnumDescription("SS_SysCfg", "销售单上常用标准进货单价", 426)]
        销售单上常用标准进货单价 = 426,
        [EnumDescription("SS_SysCfg", "进货单上常用最近一次进货单", 427)]
        进货单上常用最近一次进货单 = 427,
        [EnumDescription("SS_SysCfg", "使用商品检索模式隐藏商品基本信息", 428)]
        使用商品检索模式隐藏商品基本信息 = 428,
        [EnumDescription("SS_SysCfg", "报价单上是否显示折扣率", 429)]
        报价单上是否显示折扣率 = 429,
        [EnumDescription("SS_SysCfg", "进货报价单上显示商品折扣", 430)]
        进货报价单上显示商品折扣 = 430,
        /// <summary>
        /// 431 limits receipts and payments to cash and bank accounts by its caption, while
        /// AccountType (101) holds the settlement method.
        /// </summary>
        [EnumDescription("SS_SysCfg", "收付款只用现金银行账户", 431)]
        CashAndBank = 431,
        [EnumDescription("SS_SysCfg", "启用录入单据密码权限控制", 432)]
        启用录入单据密码权限控制 = 432,
        [EnumDescription("SS_SysCfg", "销售单据数量允许负数", 433)]
        AllowSaleNegativeNum = 433,
        [EnumDescription("SS_SysCfg", "采购单据数量允许负数", 434)]
        AllowBuyNegativeNum = 434,
        [EnumDescription("SS_SysCfg", "属性一名称", 435)]
        PropertyOneName = 435,
        [EnumDescription("SS_SysCfg", "属性二名称", 436)]
        PropertyTwoName = 436,
        [EnumDescription("SS_SysCfg", "无标识时不显示格式", 437)]
        NoLogoNotShowFormat = 437,
        [EnumDescription("SS_SysCfg", "启用销售税率", 438)]
        UseTax_SaleNew = 438,
        [EnumDescription("SS_SysCfg", "启用采购税率", 439)]
        UseTax_BuyNew = 439,
        /// <summary>
        /// Its caption 对账期 names the period that the captions of 216 and 217 refer to.
        /// </summary>
        [EnumDescription("SS_SysCfg", "对账期", 440)]
        VerifyMonth = 440,
        [EnumDescription("SS_SysCfg", "单据编号长度", 441)]
        BillCodeAllowLen = 441,
        [EnumDescription("SS_SysCfg", "追加未提交商品", 442)]
        AppendUnsubmittedGoods = 442,
        [EnumDescription("SS_SysCfg", "追加待审核采购单", 443)]
        AppendWaitVerifyBuyBill = 443,
        [EnumDescription("SS_SysCfg", "允许一品多码", 444)]
        AllowMultipleBarCode = 444,
        [EnumDescription("SS_SysCfg", "无库存允许保存单据", 445)]
        AllowSaveBillNoStock = 445,
        [EnumDescription("SS_SysCfg", "销售单价默认为0", 446)]
        SalePriceUseZero = 446,
        [EnumDescription("SS_SysCfg", "销售单价取商品默认价", 447)]
        SalePriceUseGoodsDefault = 447,
        [EnumDescription("SS_SysCfg", "追加待审核销售单", 448)]
        AppendWaitVerifySaleBill = 448,
        [EnumDescription("SS_SysCfg", "追加盘点商品", 449)]
        AppendCheckStockGoods = 449,
        /// <summary>
        /// 450 falls back to the preset price when the latest price is zero; the preset prices
        /// themselves are listed in the PricePreset enum.
        /// </summary>
        [EnumDescription("SS_SysCfg", "最近价格为0时取预设价", 450)]
        LastPriceEqulZero = 450,
        [EnumDescription("SS_SysCfg", "保存时检查打印", 451)]
        AllowSavePrintCheck = 451,
        [EnumDescription("SS_SysCfg", "自动过账并生成红冲单", 452)]
        AutoPostBillAndCreateRedBill = 452,
        [EnumDescription("SS_SysCfg", "自动新增商品", 453)]
        AutoAddNewGoods = 453,
        [EnumDescription("SS_SysCfg", "保存打印后新开单据", 454)]
        AllowSavePrintNewBill = 454,
        [EnumDescription("SS_SysCfg", "使用基础表", 455)]
        UseBaseTable = 455,
        [EnumDescription("SS_SysCfg", "自动填写税额", 456)]
        AutoWriteTax = 456,
        [EnumDescription("SS_SysCfg", "七位条码关键字长度", 457)]
        SevenBarcodeKeyLength = 457,
        [EnumDescription("SS_SysCfg", "单据必录项", 458)]
        BillMust = 458,
        [EnumDescription("SS_SysCfg", "必须收付款", 459)]
        MustReceAndPay = 459,
        [EnumDescription("SS_SysCfg", "销售单扫码累加数量", 460)]
        SaleAddQty = 460,
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量", 461)]
        BuyAddQty = 461,
        /// <summary>
        /// 462–472 reuse the caption of BuyAddQty (461) with a suffix of 1 to 11. Each is a
        /// separate key whose suffix steps with its value (462 for 1, 472 for 11).
        /// </summary>
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量1", 462)]
        BuyAddQty1 = 462,
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量2", 463)]
        BuyAddQty2 = 463,
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量3", 464)]
        BuyAddQty3 = 464,
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量4", 465)]
        BuyAddQty4 = 465,
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量5", 466)]
        BuyAddQty5 = 466,
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量6", 467)]
        BuyAddQty6 = 467,
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量7", 468)]
        BuyAddQty7 = 468,
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量8", 469)]
        BuyAddQty8 = 469,
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量9", 470)]
        BuyAddQty9 = 470,
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量10", 471)]
        BuyAddQty10 = 471,
        [EnumDescription("SS_SysCfg", "采购单扫码累加数量11", 472)]
        BuyAddQty11 = 472,
        [EnumDescription("SS_SysCfg", "草稿单显示成本价", 473)]
        IsDraftBillShowCost = 473,
        [EnumDescription("SS_SysCfg", "记录原币等价信息", 474)]
        AfuAble = 474,
        [EnumDescription("SS_SysCfg", "核算点", 475)]
        Point = 475,
        [EnumDescription("SS_SysCfg", "启用商品序列号", 476)]
        UseGoodsSerialNo = 476,
        [EnumDescription("SS_SysCfg", "启用往来单位商品编号", 477)]
        AllowBTypeCode = 477,
        [EnumDescription("SS_SysCfg", "默认商品模糊查询", 478)]
        DafaultPTypeQuery = 478,
        /// <summary>
        /// By caption, 479 takes the bill date from the server date, and 480 makes the server date
        /// take the processing day.
        /// </summary>
        [EnumDescription("SS_SysCfg", "单据日期取服务器日期", 479)]
        BillDateUseServerDate = 479,
        [EnumDescription("SS_SysCfg", "服务器日期取处理日", 480)]
        ServerDateOfProcessDay = 480,
        [EnumDescription("SS_SysCfg", "销售序列号数量控制", 481)]
        SalSet_EnableSaleSerialsQtyCtrl = 481,
        [EnumDescription("SS_SysCfg", "采购结算日期不得早于当天", 482)]
        PurSet_SettleDateLessToday = 482,
        [EnumDescription("SS_SysCfg", "采购单检查重复商品", 483)]
        PurSet_AddUpCheckGoodsRepeat = 483,
        [EnumDescription("SS_SysCfg", "采购单显示序列号", 484)]
        BUY_SHOWSERI = 484,
        /// <summary>
        /// BD003, BD005, GB112, GB124 and GB117 are identified only by their captions. These are
        /// locking materials to a supplier, picking goods when characters are typed, and the
        /// purchase receipt, invoice and order settings.
        /// </summary>
        [EnumDescription("SS_SysCfg", "供应商锁定物料", 485)]
        BD003 = 485,
        [EnumDescription("SS_SysCfg", "商品任意列输入字符时选择商品", 486)]
        BD005 = 486,
        [EnumDescription("SS_SysCfg", "采购入库单设置", 487)]
        GB112 = 487,
        [EnumDescription("SS_SysCfg", "采购发票设置", 488)]
        GB124 = 488,
        [EnumDescription("SS_SysCfg", "采购订单设置", 489)]
        GB117 = 489,
        [EnumDescription("SS_SysCfg", "批量调价预案", 490)]
        批量调价预案 = 490,
        /// <summary>
        /// 491–495 hold the workflow: 492 switches it on, and 491, 493, 494 and 495 hold the
        /// sales-return workflow, its details, its condition and its roles.
        /// </summary>
        [EnumDescription("SS_SysCfg", "销售退货单工作流", 491)]
        WorkFlow_Sale_Back = 491,
        [EnumDescription("SS_SysCfg", "启用工作流", 492)]
        WorkFlow_Enable = 492,
        [EnumDescription("SS_SysCfg", "销售退货单工作流明细", 493)]
        WorkFlow_Sale_Back_Audit = 493,
        [EnumDescription("SS_SysCfg", "销售退货单工作流条件", 494)]
        WorkFlow_Sale_Back_Judge = 494,
        [EnumDescription("SS_SysCfg", "销售退货单工作流角色", 495)]
        WorkFlow_Sale_Back_Role = 495,
        /// <summary>
        /// 496 and 497 hold the WeChat signature and its signing mode.
        /// </summary>
        [EnumDescription("SS_SysCfg", "微信签名", 496)]
        WX_Sign = 496,
        [EnumDescription("SS_SysCfg", "微信签名方式", 497)]
        WX_SignMode = 497,
        [EnumDescription("SS_SysCfg", "启用序列号", 498)]
        OpenSerNum = 498,
        /// <summary>
        /// 499–508 are sales and sales-order options. They cover settlement type and date limit,
        /// automatic and priced printing of sales bills and tickets, and the order
        /// outbound-quantity control.
        /// </summary>
        [EnumDescription("SS_SysCfg", "销售结算方式", 499)]
        SalSet_AccountingType = 499,
        [EnumDescription("SS_SysCfg", "销售结算日期不得早于当天", 500)]
        SalSet_SettleDateLessToday = 500,
        [EnumDescription("SS_SysCfg", "自动打印销售单", 501)]
        SalSet_AutoPrintSaleInvoice = 501,
        [EnumDescription("SS_SysCfg", "自动打印销售小票", 502)]
        SalSet_AutoPrintSaleTicket = 502,
        [EnumDescription("SS_SysCfg", "销售单打印价格", 503)]
        SalSet_PrintPriceToInvoice = 503,
        [EnumDescription("SS_SysCfg", "订单销售单打印价格", 504)]
        SalSet_OSPrintPriceToInvoice = 504,
        [EnumDescription("SS_SysCfg", "订单销售单自动打印", 505)]
        SalSet_OSAutoPrintInvoice = 505,
        [EnumDescription("SS_SysCfg", "打印销售单", 506)]
        SalSet_PrintInvoice = 506,
        [EnumDescription("SS_SysCfg", "订单销售单保存后打印", 507)]
        SalSet_OSSaveAfterPrint = 507,
        [EnumDescription("SS_SysCfg", "出库数量超订单数量控制", 508)]
        SalOrdSet_OutQtyOverOrderQtyCtrl = 508,
        [EnumDescription("SS_SysCfg", "只允许提取有调价权限的员工的单据", 509)]
        只允许提取有调价权限的员工的单据 = 509,
        /// <summary>
        /// HasBatch (510) opens 510–513: batches, serial number management, allot inspection and
        /// allot settings.
        /// </summary>
        [EnumDescription("SS_SysCfg", "启用批号", 510)]
        HasBatch = 510,
        [EnumDescription("SS_SysCfg", "启用序列号管理", 511)]
        SNManager = 511,
        [EnumDescription("SS_SysCfg", "调拨单验货", 512)]
        AllotInspect = 512,
        [EnumDescription("SS_SysCfg", "调拨单设置", 513)]
        AllotBillSet = 513,
        /// <summary>
        /// 514–516 use lower-case identifiers; reference them exactly as spelled.
        /// </summary>
        [EnumDescription("SS_SysCfg", "单据强制显示序列号", 514)]
        d9_stk_enforce_sn_bill_show = 514,
        [EnumDescription("SS_SysCfg", "变价调拨单验货", 515)]
        d9_allot_price_inspect = 515,
        [EnumDescription("SS_SysCfg", "变价调拨单申请单号", 516)]
        d9_stk_price_differ_req_no = 516,
        [EnumDescription("SS_SysCfg", "商品例外情况警示数值", 517)]
        商品例外情况警示数值 = 517,
        [EnumDescription("SS_SysCfg", "启用单据明细序列号", 518)]
        EnableDetailSerial = 518,
        [EnumDescription("SS_SysCfg", "显示序列号信息", 519)]
        ShowSerialInfo = 519,
        /// <summary>
        /// 520 switches properties on and 521 switches warehouse positions on; PropertyM (103) and
        /// HasWhsPt (104) are separate keys with related captions.
        /// </summary>
        [EnumDescription("SS_SysCfg", "启用属性", 520)]
        Ppt1Status = 520,
        [EnumDescription("SS_SysCfg", "启用货位", 521)]
        WhsPtStatus = 521,
        [EnumDescription("SS_SysCfg", "商品单位必录", 522)]
        MustRecordedSubUnit = 522,
        [EnumDescription("SS_SysCfg", "属性一名称", 523)]
        Ppt1Caption = 523,
        [EnumDescription("SS_SysCfg", "属性二名称", 524)]
        Ppt2Caption = 524,
        /// <summary>
        /// 525 and 526 hold display names for delivery numbers 2 and 3 of bill details, and 527
        /// switches delivery numbers on. BarcodeRuleSetField has matching fields 配送单号2 and 配送单号3.
        /// </summary>
        [EnumDescription("SS_SysCfg", "单据明细配送单号2显示名称", 525)]
        单据明细配送单号2显示名称 = 525,
        [EnumDescription("SS_SysCfg", "单据明细配送单号3显示名称", 526)]
        单据明细配送单号3显示名称 = 526,
        [EnumDescription("SS_SysCfg", "启用单据配送单号", 527)]
        启用单据配送单号 = 527,
        /// <summary>
        /// 528 switches tracing on, matching the 溯源码 field of BarcodeRuleSetField.
        /// </summary>
        [EnumDescription("SS_SysCfg", "启用溯源功能", 528)]
        启用溯源功能 = 528,
        [EnumDescription("SS_SysCfg", "启用属性出入库", 529)]
        启用属性出入库 = 529,
        [EnumDescription("SS_SysCfg", "启用货位管理", 530)]
        启用货位管理 = 530,
        [EnumDescription("SS_SysCfg", "开启文件材料管理", 531)]
        开启文件材料管理 = 531,
        [EnumDescription("SS_SysCfg", "启用物流详细进销存", 532)]
        启用物流详细进销存 = 532,
        [EnumDescription("SS_SysCfg", "成本查档", 533)]
        IsCostBase = 533,
        /// <summary>
        /// 534 is the last of the 4xx–5xx run; values jump to 700 next.
        /// </summary>
        [EnumDescription("SS_SysCfg", "启用串号", 534)]
        IsOpenIMEI = 534,
        /// <summary>
        /// 报表允许查询历史数据（已结存到 _His 表的单据）. From 700 on, the options that only the
        /// report pages read.
        /// </summary>
        [EnumDescription("SS_SysCfg", "允许查询历史数据", 700)]
        AllowQueryHisData = 700,
        /// <summary>
        /// 调拨申请单启用审核
        /// </summary>
        [EnumDescription("SS_SysCfg", "调拨申请单启用审核", 701)]
        DocumentAuditStatus = 701,
        /// <summary>
        /// 价格跟踪按仓库过滤
        /// </summary>
        [EnumDescription("SS_SysCfg", "价格跟踪按仓库过滤", 702)]
        TerminalFilterByWhs = 702,
        /// <summary>
        /// 800–803 choose what the home page shows: the registered name, the expiry date, the
        /// current account-set name and the cloud expiry date.
        /// </summary>
        [EnumDescription("SS_SysCfg", "主页显示注册名称", 800)]
        PANY_SHOW_REGISTERNAME = 800,
        [EnumDescription("SS_SysCfg", "主页显示到期日期", 801)]
        PANY_SHOW_EXPIRINGDATE = 801,
        [EnumDescription("SS_SysCfg", "主页显示当前账套名称", 802)]
        PANY_SHOW_CURRZTNAME = 802,
        /// <summary>
        /// 803 is the highest value. A new key needs a free value and, for SS_SysCfg, a matching
        /// third attribute argument.
        /// </summary>
        [EnumDescription("SS_SysCfg", "主页显示云到期日期", 803)]
        PANY_SHOW_CLOUDDATE = 803
    }
}
